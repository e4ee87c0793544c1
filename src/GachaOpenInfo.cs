/*
 * Holds gacha data in three shapes: a list of open gacha entries, each entry's ID, banner and
 * priority, and the details of one gacha. The details cover the currency item, an availability
 * window, an open flag, probability tables and an attention text. All three classes have only
 * private constructors and getter-only properties, so their scalar values stay at the constructor
 * defaults. The list and dictionaries are handed out by reference, so callers change the very
 * collections the objects hold.
 */
using System.Collections.Generic;

namespace Lambda
{
    public class GachaOpenInfo
    {
        private List<GachaOpenDetailInfo> m_openGachaList;

        private GachaOpenInfo()
        {
            // The list is created empty, so openGachaList never returns null.
            m_openGachaList = new List<GachaOpenDetailInfo>();
        }

        public List<GachaOpenDetailInfo> openGachaList { get { return m_openGachaList; } }
    }

    public class GachaOpenDetailInfo
    {
        private int m_gacha_id;
        private string m_banner;
        private int m_priority;

        /// <summary>
        /// Only the ID comes from the caller; the banner starts empty and the priority at 0.
        /// </summary>
        private GachaOpenDetailInfo(int gacha_id)
        {
            m_gacha_id = gacha_id;
            m_banner = string.Empty;
            m_priority = 0;
        }

        public int gachaId { get { return m_gacha_id; } }
        public string banner { get { return m_banner; } }
        public int priority { get { return m_priority; } }
    }

    public class GachaInfo
    {
        private int m_gacha_id;                                     // ガチャマスタID.
        private int m_gacha_detail_id;                              // ガチャ詳細マスタID.
        private int m_currency_item_id;                             // ガチャ実施に必要なアイテムマスタID.
        private System.DateTime m_from_date;
        private System.DateTime m_to_date;
        private bool m_is_open;
        /// <summary>
        /// Probability maps keyed by character rarity or by item ID, holding double values. The
        /// extend pair is a second set of tables kept next to m_is_extend_probability.
        /// </summary>
        private Dictionary<int, double> m_rarity_probability;       // 武将レアリティ排出確率.
        private Dictionary<string, double> m_item_probability;      // ガチャ排出アイテム排出確率.
        private bool m_is_extend_probability;                       // ガチャ上位レアリティ.
        private Dictionary<int, double> m_extend_rarity_probability;// 上位レアリティ排出確率.
        private Dictionary<string, double> m_extend_item_probability;// 上位アイテム排出確率.
        private string m_gacha_detail_attention_message;// ガチャ詳細マスタから読み込んだ注意事項.

        private GachaInfo(int gacha_id, int gacha_detail_id)
        {
            m_gacha_id = gacha_id;
            m_gacha_detail_id = gacha_detail_id;
            m_currency_item_id = 0;
            // The default availability window spans many decades and m_is_open starts true, so a
            // new instance counts as open at any ordinary current time.
            m_from_date = new System.DateTime(2000, 1, 1, 0, 0, 0);
            m_to_date = new System.DateTime(2099, 12, 31, 23, 59, 59);
            m_is_open = true;
            m_rarity_probability = new Dictionary<int, double>();
            m_item_probability = new Dictionary<string, double>();
            m_is_extend_probability = false;
            m_extend_rarity_probability = new Dictionary<int, double>();
            m_extend_item_probability = new Dictionary<string, double>();
            // The attention text is assembled from fixed lines in the constructor and is the same
            // for every instance.
            m_gacha_detail_attention_message = "・排出確率は、端数を四捨五入した小数点以下3ケタまでを表示しているため合計が100%にならない場合があります。/n";
            m_gacha_detail_attention_message += "・同じ武将やアイテムが重複して排出する場合があります。/n";
            m_gacha_detail_attention_message += "・通信状況によって、ガチャ演出が正しく表示されない場合がありますが、武将やアイテムは正常に入手しております。/n";
            m_gacha_detail_attention_message += "・共有地域が表示されているものは、ガチャで獲得した武将が周囲に将魂の形で該当地域に共有され、金色のキラキラ演出で表示されます。他のユーザーが探索範囲内で探索を行うことで共有された将魂を獲得することができます。（ガチャを実行した本人には共有されません。）/n";
            m_gacha_detail_attention_message += "・共有された将魂は、ガチャ実行時から60分経過で地図上から削除され、獲得することができなくなります。/n";
            m_gacha_detail_attention_message += "・共有地域は、地図上に表示されている拠点の位置、もしくは現在地となっています。位置情報変更から地図へ移動し、現在地⇔拠点の切り替えを行うか、位置情報を更新することで、共有地域の変更が可能です。";
        }

        public int gachaId { get { return m_gacha_id; } }
        public int gachaDetailId { get { return m_gacha_detail_id; } }
        public int currencyItemId { get { return m_currency_item_id; } }
        public System.DateTime fromDate { get { return m_from_date; } }
        public System.DateTime toDate { get { return m_to_date; } }
        public bool isOpen { get { return m_is_open; } }
        /// <summary>
        /// These return the stored dictionaries themselves, so changes made by one caller are seen
        /// by every later reader.
        /// </summary>
        public Dictionary<int, double> rarityProbability { get { return m_rarity_probability; } }
        public Dictionary<string, double> itemProbability { get { return m_item_probability; } }
        public bool isExtendProbability { get { return m_is_extend_probability; } }
        public Dictionary<int, double> extendRarityProbability { get { return m_extend_rarity_probability; } }
        public string gachaDetailAttensionMessage
        {
            get { return m_gacha_detail_attention_message; }
        }
    }
}
