/*
 * Derives per-job unit parameters from one set of static base values. UpdateBattleActorInfo packs
 * the base values into an UpdateParam, and _UpdateBattleActorInfo scales them by the job's entry
 * in a fixed correction table; a job type without an entry gets its input back unchanged. HP,
 * attack, defence, speeds and the two damage values scale from the passed parameters, while
 * recovery cost, search power, stealth, search range and attack range scale from the static base
 * fields directly, so changing those statics changes every result. Attack speed is divided by its
 * correction rather than multiplied, and the second attack range value depends on whether the
 * job's range shape is FAN or BOX.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
/// <summary>
/// All members are static, so the class is used without an instance.
/// </summary>
public class TestBattleParamUpdate 
{
    /// <summary> 倍率補正値リスト </summary>
    private static readonly Dictionary<JOBTYPE, UnitTypeCorrectValueInfo> UnitTypeCorrectValueList =
        new Dictionary<JOBTYPE, UnitTypeCorrectValueInfo>
        {
            {JOBTYPE.ASHIGARU, new UnitTypeCorrectValueInfo
            {
                Name = "足軽",
                Hp = 1.4f,
                Cost = 1.0f,
                MSpd = 1.3f,
                Atk = 0.8f,
                Def = 0.8f,
                ASpd = 1.25f,
                TUnit = 1.0f,
                TBase = 0.4f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 120, // fan
                ARMax = 200,
                ARMin = 0,
                Search = 500,
                Invisible = 100,
                SearchRange = 300,
            }},
            {JOBTYPE.ASHIGARU_STRONG, new UnitTypeCorrectValueInfo
            {
                Name = "重装兵",
                Hp = 1.5f,
                Cost = 2.0f,
                MSpd = 0.7f,
                Atk = 1.05f,
                Def = 1.2f,
                ASpd = 0.95f,
                TUnit = 1.0f,
                TBase = 0.6f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 120, // fan
                ARMax = 200,
                ARMin = 0,
                Search = 250,
                Invisible = 50,
                SearchRange = 0,
            }},
            {JOBTYPE.ASHIGARU_BREAK, new UnitTypeCorrectValueInfo
            {
                Name = "攻城兵",
                Hp = 1.3f,
                Cost = 3.0f,
                MSpd = 0.8f,
                Atk = 0.95f,
                Def = 1.25f,
                ASpd = 1.1f,
                TUnit = 1.0f,
                TBase = 1.0f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 120, // fan
                ARMax = 200,
                ARMin = 0,
                Search = 0,
                Invisible = 300,
                SearchRange = 0,
            }},

           {JOBTYPE.ARCHER, new UnitTypeCorrectValueInfo
            {
                Name = "弓兵",
                Hp = 0.8f,
                Cost = 1.0f,
                MSpd = 1.0f,
                Atk = 0.95f,
                Def = 1.0f,
                ASpd = 1.0f,
                TUnit = 1.0f,
                TBase = 0.6f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 180, // fan
                ARMax = 400,
                ARMin = 0,
                Search = 150,
                Invisible = 100,
                SearchRange = 400,
            }},
            {JOBTYPE.ARCHER_STRONG, new UnitTypeCorrectValueInfo
            {
                Name = "強弓兵",
                Hp = 0.8f,
                Cost = 2.0f,
                MSpd = 1.0f,
                Atk = 1.1f,
                Def = 1.1f,
                ASpd = 0.85f,
                TUnit = 1.0f,
                TBase = 1.1f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 180, // fan
                ARMax = 600,
                ARMin = 100,
                Search = 150,
                Invisible = 100,
                SearchRange = 800,
            }},

            {JOBTYPE.SPEAR, new UnitTypeCorrectValueInfo
            {
                Name = "槍兵",
                Hp = 1.0f,
                Cost = 1.0f,
                MSpd = 1.1f,
                Atk = 0.9f,
                Def = 0.9f,
                ASpd = 1.15f,
                TUnit = 1.0f,
                TBase = 0.4f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 60, // fan
                ARMax = 300,
                ARMin = 0,
                Search = 300,
                Invisible = 200,
                SearchRange = 400,
            }},
            {JOBTYPE.SPEAR_LONG, new UnitTypeCorrectValueInfo
            {
                Name = "長槍",
                Hp = 1.0f,
                Cost = 2.0f,
                MSpd = 1.0f,
                Atk = 1.0f,
                Def = 0.95f,
                ASpd = 1.15f,
                TUnit = 1.0f,
                TBase = 0.1f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 60, // fan
                ARMax = 300,
                ARMin = 0,
                Search = 400,
                Invisible = 200,
                SearchRange = 400,
            }},
            {JOBTYPE.GUNNER, new UnitTypeCorrectValueInfo
            {
                Name = "鉄砲",
                Hp = 1.2f,
                Cost = 3.0f,
                MSpd = 0.7f,
                Atk = 1.2f,
                Def = 0.9f,
                ASpd = 0.9f,
                TUnit = 1.0f,
                TBase = 0.75f,
                AttackRangeType = RANGETYPE.BOX,
                ARAngle = 50, // fan
                ARMax = 550,
                ARMin = 50,
                Search = 120,
                Invisible = 100,
                SearchRange = 1000,
            }},
            {JOBTYPE.CANNON, new UnitTypeCorrectValueInfo
            {
                Name = "大筒",
                Hp = 1.0f,
                Cost = 4.0f,
                MSpd = 0.6f,
                Atk = 1.25f,
                Def = 1.05f,
                ASpd = 0.8f,
                TUnit = 1.0f,
                TBase = 1.2f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 180, // fan
                ARMax = 600,
                ARMin = 100,
                Search = 400,
                Invisible = 50,
                SearchRange = 1200,
            }},

            {JOBTYPE.RIDER, new UnitTypeCorrectValueInfo
            {
                Name = "騎馬",
                Hp = 0.9f,
                Cost = 2.0f,
                MSpd = 1.3f,
                Atk = 0.85f,
                Def = 1.05f,
                ASpd = 1.05f,
                TUnit = 1.0f,
                TBase = 0.4f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 60, // fan
                ARMax = 200,
                ARMin = 0,
                Search = 150,
                Invisible = 0,
                SearchRange = 400,
            }},
            {JOBTYPE.RIDER_STRONG, new UnitTypeCorrectValueInfo
            {
                Name = "突撃騎馬",
                Hp = 0.7f,
                Cost = 4.0f,
                MSpd = 1.5f,
                Atk = 1.15f,
                Def = 1.0f,
                ASpd = 0.95f,
                TUnit = 1.0f,
                TBase = 1.15f,
                AttackRangeType = RANGETYPE.BOX,
                ARAngle = 80, // fan
                ARMax = 200,
                ARMin = 0,
                Search = 50,
                Invisible = 50,
                SearchRange = 200,
            }},

            {JOBTYPE.NINJA_BREAK, new UnitTypeCorrectValueInfo
            {
                Name = "忍者(破壊)",
                Hp = 0.8f,
                Cost = 5.0f,
                MSpd = 1.3f,
                Atk = 1.2f,
                Def = 0.9f,
                ASpd = 1.0f,
                TUnit = 1.0f,
                TBase = 1.0f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 60, // fan
                ARMax = 100,
                ARMin = 0,
                Search = 0,
                Invisible = 9000,
                SearchRange = 0,
            }},
            {JOBTYPE.NINJA_ASSASSIN, new UnitTypeCorrectValueInfo
            {
                Name = "忍者(暗殺)",
                Hp = 0.7f,
                Cost = 5.0f,
                MSpd = 1.4f,
                Atk = 1.25f,
                Def = 0.9f,
                ASpd = 1.05f,
                TUnit = 1.0f,
                TBase = 0.1f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 60, // fan
                ARMax = 100,
                ARMin = 0,
                Search = 500,
                Invisible = 9000,
                SearchRange = 600,
            }},
            {JOBTYPE.ONMYOU_ATTACK, new UnitTypeCorrectValueInfo
            {
                Name = "陰陽師(攻撃)",
                Hp = 1.1f,
                Cost = 5.0f,
                MSpd = 0.6f,
                Atk = 1.05f,
                Def = 1.05f,
                ASpd = 1.1f,
                TUnit = 1.0f,
                TBase = 0.4f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 60, // fan
                ARMax = 200,
                ARMin = 0,
                Search = 400,
                Invisible = 150,
                SearchRange = 400,
            }},
            {JOBTYPE.ONMYOU_JAMMER, new UnitTypeCorrectValueInfo
            {
                Name = "陰陽師(妨害)",
                Hp = 1.0f,
                Cost = 5.0f,
                MSpd = 0.6f,
                Atk = 0.8f,
                Def = 1.0f,
                ASpd = 1.25f,
                TUnit = 1.0f,
                TBase = 0.1f,
                AttackRangeType = RANGETYPE.FAN,
                ARAngle = 60, // fan
                ARMax = 400,
                ARMin = 0,
                Search = 400,
                Invisible = 150,
                SearchRange = 400,
            }},

        };

    /// <summary> 倍率補正値 </summary>
    private class UnitTypeCorrectValueInfo
    {
        public string Name = "Hoge";
        /// <summary>
        /// Multipliers for the matching UpdateParam fields; these defaults apply to any field that
        /// an entry's initializer leaves out.
        /// </summary>
        public float Hp = 1.0f;
        public float Cost = 1.0f;
        public float MSpd = 1.0f;
        public float Atk = 1.0f;
        public float Def = 1.0f;
        /// <summary>
        /// Attack speed is divided by this value, not multiplied, so 1.25 makes attacks faster.
        /// </summary>
        public float ASpd = 1.0f;
        public float TUnit = 1.0f;
        public float TBase = 1.0f;
        public RANGETYPE AttackRangeType = RANGETYPE.FAN;
        /// <summary>
        /// For FAN shapes this angle is doubled into attackRangeValue2; for BOX shapes it is a
        /// percentage of BaseAttackRangeValue2.
        /// </summary>
        public int ARAngle = 180;
        /// <summary>
        /// Percentage of BaseAttackRangeValue1, so 200 means twice the base value.
        /// </summary>
        public int ARMax = 100;
        public int ARMin = 0;
        /// <summary>
        /// Search, Invisible and SearchRange are percentages: 100 keeps the base value and 0 yields
        /// 0.
        /// </summary>
        public int Search = 100;
        public int Invisible = 100;
        public int SearchRange = 100;
    }

    /// <summary>
    /// 移動速度Type
    /// 足軽【S:1.3】【L:0.7】
    /// 騎馬【S:1.5】【L:1.0】
    /// 鉄砲【S:0.7】【L:0.6】
    /// 槍兵【S:1.1】【L:0.4】
	/// </summary>
	public enum SpeedType
	{
        NORMAL = 0,
        QUICK,
        SLOW,
	}

	#region TestData
    // ベース
    public static string baseName = "hoge";         // ユニットネーム
    /// <summary>
    /// Base stats that UpdateBattleActorInfo copies into the input before the job multipliers are
    /// applied.
    /// </summary>
    public static float baseHp = 3000;              // HP
    public static float baseAtk = 5000;             // 攻撃力
    public static float baseDef = 4000;             // 防御力
    /// <summary>
    /// Divided by the job's ASpd; per UpdateParam, a smaller value means a faster attack.
    /// </summary>
    public static float baseASpd = 60;              // 攻撃速度
    public static float baseMSpd = 3;               // 移動速度
    public static float baseTUnit = 1;              // ユニットへのダメージ軽減値
    public static float baseTBase = 1;              // 本陣へのダメージ軽減値
    /// <summary>
    /// Read directly by _UpdateBattleActorInfo rather than from the passed UpdateParam;
    /// baseSearchPower and baseInvisiblePower are read the same way.
    /// </summary>
    public static float baseRecoverCost = 1;        // 復帰コスト
    public static float baseSearchPower = 100;      // 索敵力
    public static float baseInvisiblePower = 100;   // ステルス力

    // 通常攻撃設定
    public static RANGETYPE BaseAttackRangeType = RANGETYPE.FAN;                   // 攻撃範囲の形状
    /// <summary>
    /// Scaled by ARMax / 100 for every range shape, so ARMax 200 gives 8.
    /// </summary>
    public static float BaseAttackRangeValue1 = 4;                          // 通常攻撃の長さ
    /// <summary>
    /// Read only for BOX ranges, where it is scaled by ARAngle / 100; FAN ranges ignore it.
    /// </summary>
    public static float BaseAttackRangeValue2 = 4;                          // 通常攻撃の角度

    //　索敵範囲設定
    public static float BaseSearchRangeValue1 = 4;

    /// <summary>
    /// パラメータアップデート
    /// </summary>
    /// <param name="type">ユニットタイプ</param>
    /// <returns></returns>
    public static UpdateParam UpdateBattleActorInfo(JOBTYPE type)
    {

        // The input's name is left null here, so for a job missing from the table the returned
        // name is null.
        return _UpdateBattleActorInfo(
            new UpdateParam()
            {
                hp = baseHp,
                atk = baseAtk,
                def = baseDef,
                aSpd = baseASpd,
                spd = baseMSpd,
                tUnit = baseTUnit,
                tBase = baseTBase,
                recoverCost = baseRecoverCost,
                searchPower = baseSearchPower,
                invisiblePower = baseInvisiblePower
            },
            type
        );
    }

    /// <summary>
    /// UpdateParam is a struct, so the caller's value is copied in and the result is a new value;
    /// the input itself is not altered.
    /// </summary>
    public static UpdateParam _UpdateBattleActorInfo(UpdateParam unitParam, JOBTYPE unitType)
    {
        // Any field not assigned below keeps its default, which is null for the name and zero for
        // the numbers.
        UpdateParam cKindTypeDataUpdate = new UpdateParam();

        // An unknown job type returns the input unchanged, with no multiplier applied.
        if(!UnitTypeCorrectValueList.ContainsKey(unitType))
        {
            return unitParam;
        }

        UnitTypeCorrectValueInfo unitTypeCorrectValueInfo = UnitTypeCorrectValueList[unitType];

        cKindTypeDataUpdate.name = unitTypeCorrectValueInfo.Name;
        // Example for ASHIGARU from the base values: hp 3000 × 1.4 = 4200, atk 5000 × 0.8 = 4000,
        // def 4000 × 0.8 = 3200.
        cKindTypeDataUpdate.hp = unitParam.hp * unitTypeCorrectValueInfo.Hp;
        cKindTypeDataUpdate.atk = unitParam.atk * unitTypeCorrectValueInfo.Atk;
        cKindTypeDataUpdate.def = unitParam.def * unitTypeCorrectValueInfo.Def;
        // Divides by ASpd, so ASHIGARU's 1.25 turns 60 into 48; an ASpd of 0 would give infinity
        // under float division.
        cKindTypeDataUpdate.aSpd = unitParam.aSpd * (1 / unitTypeCorrectValueInfo.ASpd);
        cKindTypeDataUpdate.spd = unitParam.spd * unitTypeCorrectValueInfo.MSpd;
        cKindTypeDataUpdate.tUnit = unitParam.tUnit * unitTypeCorrectValueInfo.TUnit;
        cKindTypeDataUpdate.tBase = unitParam.tBase * unitTypeCorrectValueInfo.TBase;
        // Uses the static base cost, not unitParam.recoverCost, so CANNON's 4.0 gives 4 whatever
        // the input holds.
        cKindTypeDataUpdate.recoverCost = baseRecoverCost * unitTypeCorrectValueInfo.Cost;
        // For example, ASHIGARU's Search 500 gives 100 × 500 / 100 = 500, while NINJA_BREAK's 0
        // gives 0.
        cKindTypeDataUpdate.searchPower = baseSearchPower * unitTypeCorrectValueInfo.Search / 100f;
        cKindTypeDataUpdate.invisiblePower = baseInvisiblePower * unitTypeCorrectValueInfo.Invisible / 100f;
        // For example, ASHIGARU's SearchRange 300 gives 4 × 300 / 100 = 12, and a SearchRange of 0
        // gives 0.
        cKindTypeDataUpdate.searchRangeValue1 = BaseSearchRangeValue1 * unitTypeCorrectValueInfo.SearchRange / 100f;

        cKindTypeDataUpdate.attackRangeType = unitTypeCorrectValueInfo.AttackRangeType;
        // For example, ASHIGARU's ARMax 200 gives 8, and ARCHER_STRONG's 600 gives 24.
        cKindTypeDataUpdate.attackRangeValue1 = BaseAttackRangeValue1 * unitTypeCorrectValueInfo.ARMax / 100f;
        // Range shapes other than FAN and BOX leave attackRangeValue2 at 0.
        switch (cKindTypeDataUpdate.attackRangeType)
        {
            case RANGETYPE.FAN:
                // For FAN ranges the angle is doubled, so ASHIGARU's 120 gives 240 and ARCHER's
                // 180 gives 360; BaseAttackRangeValue2 is not used.
                cKindTypeDataUpdate.attackRangeValue2 = unitTypeCorrectValueInfo.ARAngle * 2;
                break;
            case RANGETYPE.BOX:
                // For BOX ranges, GUNNER's 50 gives 4 × 50 / 100 = 2, and RIDER_STRONG's 80 gives
                // 3.2.
                cKindTypeDataUpdate.attackRangeValue2 = BaseAttackRangeValue2 * unitTypeCorrectValueInfo.ARAngle / 100f;
                break;
        }

        return cKindTypeDataUpdate;
    }

    /// <summary>
    /// Value type, so assignment and argument passing copy every field.
    /// </summary>
    public struct UpdateParam
    {
        /// <summary>
        /// Set from the table's Name; it is null on the inputs built by UpdateBattleActorInfo.
        /// </summary>
        public string name;
        public float hp;              // HP
        public float atk;             // 攻撃力
        public float def;             // 防御力
        public float aSpd;            // 攻撃速度 小さい程速い
        public float spd;             // 移動速度 大きい程速い
        public float tUnit;           // ユニットへのダメージ軽減率
        public float tBase;           // 本陣へのダメージ軽減率
        public float recoverCost;     // 復帰コスト
        public float searchPower;     // 索敵力
        public float invisiblePower;  // ステルス力
        public RANGETYPE attackRangeType;   // 攻撃範囲の形状
        public float attackRangeValue1;     // 攻撃範囲値１
        public float attackRangeValue2;     // 攻撃範囲値２
        public float searchRangeValue1;     // 索敵範囲値１
    }
    #endregion
}
}
