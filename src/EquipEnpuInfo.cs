/*
 * Pairs an item ID with a required count and reads everything else about that item when asked. The
 * display name and deadline come from the master item entry. The owned amount is read from, and
 * written back into, the user's item list. setNeedEnpu recalculates the required count from the
 * master compose table for a given material amount.
 */
using UnityEngine;
using System.Linq;

namespace Lambda
{
    [System.Serializable]
    public class EquipEnpuInfo : DataInfoBase
    {

        /// <summary>
        /// アイテムID.
        /// </summary>
        private string m_enpuItemId;

        /// <summary>
        /// 消費する数.
        /// </summary>
        private int m_needEnpu;

        /// <summary>
        /// デフォルトコンストラクタ.
        /// </summary>
        public EquipEnpuInfo() : base()
        {
            // Only the count is reset; the item ID stays null until a caller assigns it.
            m_needEnpu = 0;
        }

        /// <summary>
        /// Only itemId and needEnpu are kept; needEnpu is stored as the required count, and the
        /// other arguments go unused.
        /// </summary>
        public EquipEnpuInfo(string itemId, string itemName, int materialNum, int needEnpu, string endtime, int price) : base()
        {
            m_enpuItemId = itemId;
            m_needEnpu = needEnpu;

        }
        /// <summary>
        /// アイテムID.
        /// </summary>
        public string enpuItemId
        {
            get { return m_enpuItemId; }
            set { m_enpuItemId = value; }
        }

        /// <summary>
        /// アイテム名.
        /// </summary>
        public string enpuName
        {
            get
            {
                // A missing master entry gives an empty name instead of an error.
                MasterItemInfo enpu = GameManager.getInstance.master.GetItemInfo(enpuItemId);
                if (enpu is MasterItemInfo)
                {
                    return enpu.ItemNamePrintable;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// アイテム数取得.
        /// </summary>
        public int enpuAmount
        {
            get
            {
                // The amount is not stored on this object. It is the num of the first user item
                // with a matching ID, or 0 when the user has none.
                ItemInfo materialItem = GameManager.getInstance.user.userItemInfo.itemList
                    .Where(x => x.itemId == enpuItemId)
                    .FirstOrDefault();
                if (materialItem is ItemInfo)
                {
                    return materialItem.num;
                }
                return 0;
            }
            set
            {
                // Writing changes the user's item entry in place. If no item with this ID exists,
                // the assignment does nothing, and a later read still returns 0.
                ItemInfo materialItem = GameManager.getInstance.user.userItemInfo.itemList
                    .Where(x => x.itemId == enpuItemId)
                    .FirstOrDefault();
                if (materialItem is ItemInfo)
                {
                    materialItem.num = value;
                }
            }
        }

        /// <summary>
        /// 強化値.
        /// </summary>
        public int needEnpu
        {
            get { return m_needEnpu; }
            set { m_needEnpu = value; }
        }


        public string deadLine
        {
            get
            {
                MasterItemInfo enpu = GameManager.getInstance.master.GetItemInfo(enpuItemId);
                if (!(enpu is MasterItemInfo))
                {
                    return string.Empty;
                }
                // A deadline is shown only when the master item's display flag is set. The text
                // follows the current culture's short date format.
                if (enpu.DispFlg)
                {
                    return enpu.EndTime.ToShortDateString();
                }
                return string.Empty;
            }
        }

        public void setNeedEnpu(int materialAmount)
        {
            // Overwrites the stored count with the master's requirement for this item ID and
            // material amount, so enpuItemId must be assigned first because it is part of the
            // lookup.
            needEnpu = GameManager.getInstance.master.getComposeRequireAmuletNum(enpuItemId, materialAmount);
        }
        /// <summary>
        /// デバッグ情報文字列を返す.
        /// </summary>
        /// <returns>The info.</returns>
        public string debugInfo()
        {
            // Reports only the required count, not the item ID.
            return string.Format("-> {0}", m_needEnpu);
        }
    }
}
