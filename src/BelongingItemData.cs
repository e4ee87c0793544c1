/*
 * Copies an ItemInfo's category, id and count into a new BelongingItemData. The constructor is
 * private, so the static converter is the only way other code can create one.
 */
using UnityEngine;

namespace Lambda
{
    public class BelongingItemData : DataInfoBase
    {
        #region property
        public ITEMCATEGORY itemCategory { get; set; }
        public string itemId { get; set; }
        public int num { get; set; }
        #endregion
        #region private memeber
        ITEMCATEGORY m_itemCategory;
        string m_itemId;
        int m_num;
        #endregion

        BelongingItemData()
        {

        }

        /// <summary>
        /// A null info throws NullReferenceException at the first member read.
        /// </summary>
        public static BelongingItemData ConvertItemInfo2BelongingItemData(ItemInfo info)
        {
            return new BelongingItemData()
            {
                itemCategory = info.itemCategory,
                itemId = info.itemId,
                num = info.num,

            };
        }
    }

}
