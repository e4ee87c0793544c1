/*
 * Holds one row of the amulet requirement master: an amulet ID, a row ID, min and max values and
 * the required amulet_num. All of them are fixed at construction and exposed read-only.
 */
namespace Lambda
{
    /// <summary>
    /// 装備アイテム生成時に、必要な御守りの数を取得する.
    /// </summary>
    public class MasterComposeRequireAmuletNumInfo
    {
        // アミュレットのID
        private string m_amulet_id;
        // id.
        private int m_id;
        // min
        private int m_min;
        // max.
        private int m_max;
        // 御守りの生成に必要な円舞力.
        private int m_amulet_num;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public MasterComposeRequireAmuletNumInfo(string amulet_id,  int id, int min, int max, int amulet_num)
        {
            // No check relates min to max or to amulet_num; each value is stored exactly as
            // passed.
            m_amulet_id = amulet_id;
            m_id = id;
            m_min = min;
            m_max = max;
            m_amulet_num = amulet_num;
        }

        public string amulet_id { get { return m_amulet_id; } }
        public int id { get { return m_id; } }
        public int min { get { return m_min; } }
        public int max { get { return m_max; } }

        // 御守りの生成に必要な円舞力数量.
        public int amulet_num { get { return m_amulet_num; } }
    }
}
