/*
 * Holds one set item row: the set item id plus the category, id and count of one item in it, each
 * read and written directly.
 */
using UnityEngine;

namespace Lambda
{
	public class MasterSetItemInfo
	{
        /* セットアイテムID	*/
        private string m_setItemID;
        /* アイテムカテゴリ	*/
        private ITEMCATEGORY m_itemCategory;
        /* アイテムID	*/
        private string m_itemID;
        /* 個数	*/
        private int m_num;

		public string SetItemID
		{
			get
			{  
				return this.m_setItemID;
			}
			set
			{
                this.m_setItemID = value;
			}
		}

		public ITEMCATEGORY ItemCategory
		{
			get
			{  
				return this.m_itemCategory;
			}
			set
			{
                this.m_itemCategory = value;
			}
		}

		public string ItemID
		{
			get
			{  
				return this.m_itemID;
			}
			set
			{
                this.m_itemID = value;
			}
		}

		/// <summary>
		/// Num is not range-checked, so zero or negative counts are kept as given.
		/// </summary>
		public int Num
		{
			get
			{  
				return this.m_num;
			}
			set
			{
                this.m_num = value;
			}
		}
    }
}
