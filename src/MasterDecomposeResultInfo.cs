/*
 * Holds one decompose result row keyed by equipment category and rarity, the same pair
 * EquipItemInfo passes to getDecomposeResultNum. It stores an item ID and a count for each of four
 * outputs: iron, yarn, gem and amulet. These match the SPIRIT_IRON, SPIRIT_YARN, SPIRIT_GEM and
 * AMULET categories named in the field comments. All values are set once by the constructor and
 * exposed through getter-only properties.
 */
namespace Lambda
{
    /// <summary>
    /// 武将／装備の錬石化、円舞換算時の付与数の情報.
    /// </summary>
    public class MasterDecomposeResultInfo
    {
        // 武将・装備区分.
        private EQUIPMENTCATEGORY m_equipment_category;
        // レアリティ.
        private int m_rarity;
        // 錬石(鉄) 鉄 SPIRIT_IRON
        private string m_iron_id;
        private int m_iron_num;
        // 錬石(糸) 糸 SPIRIT_YARN
        private string m_yarn_id;
        private int m_yarn_num;
        // 錬石(珠) 珠 SPIRIT_GEM
        private string m_gem_id;
        private int m_gem_num;
        // 円舞	アクセ AMULET
        private string m_amulet_id;
        private int m_amulet_num;
        
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public MasterDecomposeResultInfo(EQUIPMENTCATEGORY equipment_category ,int rarity, string iron_id, int iron_num, string yarn_id, int yarn_num, string gem_id, int gem_num, string amulet_id, int amulet_num)
        {
            // The constructor takes the outputs in iron, yarn, gem, amulet order, each ID before
            // its count. Swapping two arguments of the same type would still compile but would mix
            // up the outputs.
            m_equipment_category = equipment_category;
            m_rarity = rarity;
            m_iron_id = iron_id;
            m_iron_num = iron_num;
            m_yarn_id = yarn_id;
            m_yarn_num = yarn_num;
            m_gem_id = gem_id;
            m_gem_num = gem_num;
            m_amulet_id = amulet_id;
            m_amulet_num = amulet_num;
        }

        public EQUIPMENTCATEGORY equipmentCategory { get { return m_equipment_category; } }
        public int rarity { get { return m_rarity; } }
        public string ironId { get { return m_iron_id; } }
        public int ironNum { get { return m_iron_num; } }
        public string yarnId { get { return m_yarn_id; } }
        public int yarnNum { get { return m_yarn_num; } }
        public string gemId { get { return m_gem_id; } }
        public int gemNum { get { return m_gem_num; } }
        public string amuletId { get { return m_amulet_id; } }
        public int amuletNum { get { return m_amulet_num; } }
    }
}
