/*
 * Static damage helpers. Normal-attack damage is the attacker's attack value minus the defender's
 * def, floored at 1 and truncated to int; whether the base-facing or unit-facing attack value is
 * used depends on whether the defender is a structure. getCompatibleValue looks up a multiplier in
 * a fixed table indexed by two type numbers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// ダメージ計算
    /// </summary>
    public class DamageCalculation
    {
        /// <summary> 互換性リスト </summary>
        private static Dictionary<int, float[]> compatibleValue = new Dictionary<int, float[]>
        {
            { 1, new float[] { 1.0f, 1.0f, 1.3f, 0.7f, 1.0f} },
            { 2, new float[] { 1.0f, 0.7f, 1.0f, 1.3f, 1.0f} },
            { 3, new float[] { 1.0f, 1.3f, 0.7f, 1.0f, 1.0f} },
            { 4, new float[] { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f} },
        };

        #region AttackDamageFunc
        /// <summary>
        /// 通常攻撃ダメージ算出
        /// </summary>
        /// <param name="attaker"></param>
        /// <param name="defender"></param>
        /// <returns></returns>
        public static int calucDamageNormalAttack(Actor attaker, Actor defender)
        {
            double atk = 0f;
            // Structures take the attacker's base-facing attack value, and every other defender
            // takes the unit-facing one.
            if (defender.m_is_structure)
            {
                atk = attaker.actorInfo.atkForBase;

            }
            else
            {
                atk = attaker.actorInfo.atkForUnit;
            }

            float def = defender.actorInfo.def;
            atk = atk - def;
            // For example, atk 5000 and def 4200 give 800, while def 6000 gives -1000, which is
            // raised to 1.
            if (atk <= 1)
            {
                atk = 1;
            }

            // The cast truncates, so a result between 1 and 2, such as 1.7, becomes 1.
            return (int)atk;
        }

        /// <summary>
        /// 武器適性毎のダメージ係数
        /// </summary>
        /// <param name="type1"></param>
        /// <param name="type2"></param>
        /// <returns></returns>
        public static float getCompatibleValue(int type1, int type2)
        {
            // Type 0 skips the table and returns 1 for any type2.
            if(type1 == 0)
            {
                return 1;
            }

            // Only keys 1 to 4 exist, so any other non-zero type1 throws KeyNotFoundException, and
            // a type2 outside 0 to 4 throws IndexOutOfRangeException. For example, (1, 2) gives
            // 1.3, (1, 3) gives 0.7, and type1 4 always gives 1.0.
            return compatibleValue[type1][type2];
        }

        #endregion
    }

}
