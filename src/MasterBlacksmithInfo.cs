/*
 * Holds a blacksmith level and its usable material value, both fixed at construction. It also
 * holds a shared static map of how much of each spirit stone is consumed: 1 for iron, 2 for yarn
 * and 4 for gem. That map is a public static field, so any change to it is seen by every caller.
 */
using System.Collections.Generic;

namespace Lambda
{
    /// <summary>
    /// 鍛冶師に関する情報.
    /// </summary>
    public class MasterBlacksmithInfo
    {
        // 鍛冶師レベル.
        private int m_blacksmith_level;

        // 生産可能最大強化値.
        private int m_usable_material;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public MasterBlacksmithInfo(int blacksmith_level, int usable_material)
        {
            // The values are set only here, and the properties have no setters, so an instance
            // never changes after construction.
            m_blacksmith_level = blacksmith_level;
            m_usable_material = usable_material;
        }

        /// <summary>
        /// 鍛冶師レベル.
        /// </summary>
        public int blacksmith_level
        {
            get { return m_blacksmith_level; }
        }

        /// <summary>
        /// 生産可能最大強化値.
        /// </summary>
        public int usable_material
        {
            get { return m_usable_material; }
        }

        /// <summary>
        /// 生産可能材料をKeyに、錬石の必要消費量数を返す
        /// </summary>
        public static Dictionary<ITEMCATEGORY, int> usable_material_num = new Dictionary<ITEMCATEGORY, int>()
        {
            {ITEMCATEGORY.SPIRIT_IRON,1},
            {ITEMCATEGORY.SPIRIT_YARN,2},
            {ITEMCATEGORY.SPIRIT_GEM,4},
        };
    }
}
