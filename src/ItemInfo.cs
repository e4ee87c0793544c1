/*
 * Holds one user item record: its per-user ID, item category, master item ID and quantity, all as
 * plain get/set properties with no validation.
 */
using UnityEngine;
using System;

namespace Lambda{
	[Serializable]
	public class ItemInfo {

		//ユーザのアイテムID/GUID
        private long m_userItemId;

		//アイテム属性
		private ITEMCATEGORY m_itemCategory;

		//アイテムID
		private string m_itemId;

		//数量
		private int m_num;

        public ItemInfo() { }

		public long userItemId{
			set { m_userItemId = value; }
			get { return m_userItemId; }
		}

		public ITEMCATEGORY itemCategory{
			set { m_itemCategory = value; }
			get { return m_itemCategory; }
		}

		public string itemId{
			set { m_itemId = value; }
			get { return m_itemId; }
		}

		public int num{
			set { m_num = value; }
			get { return m_num; }
		}
	}
}
