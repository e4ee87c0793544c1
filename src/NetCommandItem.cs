/*
 * Defines serializable command records derived from NetWorkCommandBase: an active skill, an
 * attack, and the end of a battle. Each holds plain public fields. Vectors and rotations are
 * stored as separate floats and rebuilt by properties, and AttackCommand exposes its values as
 * strings through GetParam.
 */
using UnityEngine;
using System;

namespace Lambda
{
    // アクティブスキル発動データ
    [System.Serializable]
    public class ActiveSkillCommand : NetWorkCommandBase
    {
        // 呪符ID
        public string guid;

        // ターゲットActorID
        public int targetActorID;

        // スキル使用キャラクターID
        public int skillUsedActor;

        // 呪符位置
        public float posX;
        public float posY;
        public float posZ;

        // 呪符の向き
        public float rotateX;
        public float rotateY;
        public float rotateZ;
        public float rotateW;

        // ターゲットKey
        public int targetKey;

        // 0以外の場合は固定ダメージ
        public int damage;

        // 効果生成までの待ち時間
        public float invokeDelay;

        // 位置
        public UnityEngine.Vector3 position
        {
            // Each read builds a new Vector3 from the three floats, so changing the returned value
            // leaves the fields as they are; assign the whole property to store a change.
            get => new UnityEngine.Vector3(posX, posY, posZ);
            set
            {
                posX = value.x;
                posY = value.y;
                posZ = value.z;
            }
        }

        // 向き
        public Quaternion rotate
        {
            // As with position, reads return a new Quaternion copy and writes split it back into
            // the four floats.
            get => new Quaternion(rotateX, rotateY, rotateZ, rotateW);
            set
            {
                rotateX = value.x;
                rotateY = value.y;
                rotateZ = value.z;
                rotateW = value.w;
            }
        }

        // 発動時間
        public float GetInvokeTime()
        {
            // Adds invokeDelay to the base class's execute time. With an execute time of 12.0 and
            // a delay of 0.5, the effect time is 12.5.
            return GetExecuteTime() + invokeDelay;
        }
    }

    // アタックデータ
    [System.Serializable]
    public class AttackCommand : NetWorkCommandBase
    {
        // ProcType
        public int procType;

        // 攻撃者
        public string attackerID;

        // ターゲットID
        public string[] targetIDs;

        // ダメージ
        public int[]    damages;

        // 攻撃アクターID
        public int attackActorID;

        // 通常攻撃かスキルか
        public int type;

        /// <summary>
        /// Enum.ToObject does no range check, so a procType outside 0 to 2 gives an unnamed
        /// ProcType value rather than an exception.
        /// </summary>
        public ProcType GetProcType() => (ProcType)Enum.ToObject(typeof(ProcType), procType);

        public override string GetParam(int paramIndex)
        {
            // Index 0 is the attacker, 1 and 2 join targetIDs and damages with commas, and 3 is
            // procType as digits. Any other index returns the full type name.
            switch(paramIndex)
            {
                case 0:
                    return attackerID.ToString();

                case 1:
                    return SerializeUtil.GetArrayString(targetIDs, ",");

                case 2:
                    return SerializeUtil.GetArrayString(damages, ",");

                case 3:
                    return procType.ToString();

                default:
                    return GetType().ToString();
            }
        }

        public enum AttackType
        {
            NONE = 0,
            ATTACK,
            SKILL,
            MAX
        }

        public enum ProcType
        {
            // 攻撃とダメージ
            AttackAndDamage = 0,

            // 攻撃のみ
            OnlyAttack,

            // ダメージのみ
            OnlyDamage,

        }
    }

    // バトル終了データ
    [System.Serializable]
    public class BattleEndCommand : NetWorkCommandBase
    {
        // 終了UTCタイム
        public long endUtcTime;
    }
}
