/*
 * Holds the combat data of one enemy and builds it from either of two master sources. The
 * character-based factory takes a level and equipment and asks the master for computed force,
 * attack and defence. The enemy-master factory instead multiplies raw enemy values by the job's
 * rate entries. Both tag the result as ACTORTYPE.ENEMY and return null for a default argument.
 * Force, base attack, defence and the active skill ID live inside the CharactorStatus object
 * created by the constructor, while the two targeted attack values are plain fields.
 */
using UnityEngine;
using System;

namespace Lambda
{
    /// <summary>
    /// 敵情報.
    /// </summary>
    [Serializable]
    public class EnemyInfo
    {
        // 敵ID.
        private string m_id;

        // 個人ID.
        private string m_guid;

        // 兵種.
        private ACTORTYPE m_actorType;

        // 敵名.
        [SerializeField]
        private string m_name;

        // 兵種.
        private JOBTYPE m_jobType;
        // 戦力.
        private int m_activateCost;

        // オブジェクトID.
        private string m_objID;

        // ステータス.
        private CharactorStatus m_status;
        // 更新後の攻撃力
        private int m_attackForActor;
        /// <summary>
        /// Second targeted attack value. It comes from structAtkRate in the enemy-master path, or
        /// from GetCharacterStatus_Attack with its fifth argument true in the character path;
        /// m_attackForActor uses atkRate, or that argument false.
        /// </summary>
        private int m_attackForBuild;

        // 出典ID.
        private string m_baseEnemyID;

        // 説明.
        private string m_description;

        // 奥義状態
        private bool _isAwaken;

        /// <summary>
        /// デフォルトコンストラクタ.
        /// </summary>
        public EnemyInfo()
        {
            // m_status must exist before any setter runs, because maxForce, attack and defence
            // write straight into it and the factories' nested initializers fill this same object.
            // Fields not set here keep their type defaults, such as the object ID, job type, cost,
            // targeted attacks and awaken flag.
            m_id = "0";
            m_name = string.Empty;
            m_status = new CharactorStatus();
            m_baseEnemyID = string.Empty;
            m_description = string.Empty;
        }
        #region Create

        /// <summary>
        /// 敵情報を作成.
        /// </summary>
        /// <param name="info">Info.</param>
        /// <returns>The enemy info.</returns>
        public static EnemyInfo createEnemyInfo(MasterCharacterInfo info, bool isAwake, int level, EquipItemInfo[] equips)
        {
            // A default argument yields null rather than an enemy, so callers must check the
            // result.
            if (info == default(MasterCharacterInfo)) { return null; }

            // The constructor runs before this initializer, so the setters and the nested m_status
            // block write into the status it created; the nested block sets only the skill ID and
            // does not replace the object. Base attack is the raw baseATK, while force, defence
            // and both targeted attacks are computed by the master from level and equips. The two
            // attack calls differ only in their fifth argument.
            return new EnemyInfo()
            {
                id = info.characterID,
                actorType = ACTORTYPE.ENEMY,
                name = info.name1,
                objID = info.characterID,
                maxForce = GameManager.getInstance.master.GetCharacterStatus_Force(info, level, equips, true),
                attack = info.baseATK,
                attack_targetForActor = GameManager.getInstance.master.GetCharacterStatus_Attack(info, level, equips, true, false, true),
                attack_targetForBuild = GameManager.getInstance.master.GetCharacterStatus_Attack(info, level, equips, true, true, true),
                defence = GameManager.getInstance.master.GetCharacterStatus_Defence(info, level, equips, true),
                jobType = info.type,
                baseEnemyID = info.characterID,
                description = info.desc,
                activateCost = info.activateCost,
                m_status =
                {
                    m_activeSkillID = info.skillID,
                },
                isAwaken = isAwake,
            };
        }

        /// <summary>
        /// 敵情報を作成.
        /// </summary>
        /// <param name="info">Info.</param>
        /// <returns>The enemy info.</returns>
        public static EnemyInfo createEnemyInfo(MasterEnemyInfo info)
        {
            // Same guard as the other factory: a default argument gives null.
            if (info == default(MasterEnemyInfo)) { return null; }

            // Each stat is the enemy value times a rate from the job entry, truncated by the int
            // cast. For example, force 1000 with hpRate 1.25 gives 1250, and attack 99 with
            // atkRate 1.1 gives 108.9, cut to 108. info.jobType must be a key of dicJobInfo. objID
            // and baseEnemyID both take the image ID, the skill ID is empty and isAwaken stays
            // false.
            return new EnemyInfo()
            {
                id = info.id,
                actorType = ACTORTYPE.ENEMY,
                name = info.name1,
                objID = info.imageID,
                maxForce = (int)(info.force * GameManager.getInstance.master.dicJobInfo[info.jobType].hpRate),
                attack = info.attack,
                attack_targetForActor = (int)(info.attack * GameManager.getInstance.master.dicJobInfo[info.jobType].atkRate),
                attack_targetForBuild = (int)(info.attack * GameManager.getInstance.master.dicJobInfo[info.jobType].structAtkRate),
                defence = (int)(info.defence * GameManager.getInstance.master.dicJobInfo[info.jobType].defRate),
                jobType = info.jobType,
                baseEnemyID = info.imageID,
                description = info.desc,
                activateCost = info.activateCost,
                m_status =
                {
                    m_activeSkillID = string.Empty,
                },
            };
        }

        /// <summary>
        /// 空の敵用のインスタンスを作成.
        /// </summary>
        /// <returns>The empty enemy info.</returns>
        public static EnemyInfo createEmptyEnemyInfo()
        {
            // The result carries only constructor defaults: ID "0", empty name and description,
            // zero stats and the default actor type.
            EnemyInfo info = new EnemyInfo();
            return info;
        }
        #endregion
        // プロパティ.
        #region Propaty
        /// <summary>
        /// 敵ID.
        /// </summary>
        public string id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// 兵種.
        /// </summary>
        public ACTORTYPE actorType
        {
            get { return m_actorType; }
            set { m_actorType = value; }
        }

        /// <summary>
        /// 敵名.
        /// </summary>
        public string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// オブジェクトID.
        /// </summary>
        public string objID
        {
            get { return m_objID; }
            set { m_objID = value; }
        }

        /// <summary>
        /// 活性コスト.
        /// </summary>
        public int activateCost
        {
            get { return m_activateCost; }
            set { m_activateCost = value; }
        }

        /// <summary>
        /// 最大戦力.
        /// </summary>
        public int maxForce
        {
            // maxForce, attack and defence are views onto m_status rather than fields of their
            // own, so they read and write the shared status object.
            get { return m_status.m_force; }
            set { m_status.m_force = value; }
        }
        /// <summary>
        /// 攻撃力.
        /// </summary>
        public int attack
        {
            get { return m_status.m_attackPower; }
            set { m_status.m_attackPower = value; }
        }
        /// <summary>
        /// 防御力.
        /// </summary>
        public int defence
        {
            get { return m_status.m_defencePower; }
            set { m_status.m_defencePower = value; }
        }

        /// <summary>
        /// 攻撃力．
        /// </summary>
        public int attack_targetForActor
        {
            get { return m_attackForActor; }
            set
            {
                m_attackForActor = value;
            }
        }
        public int attack_targetForBuild
        {
            get { return m_attackForBuild; }
            set
            {
                m_attackForBuild = value;
            }
        }
        public string activeSkillID
        {
            get
            {
                // Read-only here; in this class it is written only by the factories' nested
                // m_status initializers.
                return m_status.m_activeSkillID;
            }
        }

        /// <summary>
        /// 出典ID.
        /// </summary>
        public string baseEnemyID
        {
            get { return m_baseEnemyID; }
            set { m_baseEnemyID = value; }
        }

        /// <summary>
        /// 説明.
        /// </summary>
        public string description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// 兵種.
        /// </summary>
        public JOBTYPE jobType
        {
            get { return m_jobType; }
            set { m_jobType = value; }
        }

        /// <summary>
        /// 奥義の発動状態.
        /// </summary>
        public bool isAwaken
        {
            get { return _isAwaken; }
            set { _isAwaken = value; }
        }
        #endregion

        /// <summary>
        /// デバッグ情報文字列を返す.
        /// </summary>
        /// <returns>The info.</returns>
        public string debugInfo()
        {
            // Builds "-> id : name, ", then appends the status object's own debug text and finally
            // the description with a trailing separator.
            string str = "-> ";
            str += m_id + " : ";
            str += m_name + ", ";
            str += m_status.debugInfo();
            str += m_description + ", ";
            return str;
        }
    }
}
