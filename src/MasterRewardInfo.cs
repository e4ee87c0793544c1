/*
 * Holds one reward display entry: the reward id, a display order index, and the category, id and
 * count of the item to show.
 */
using UnityEngine;

namespace Lambda
{
	public class MasterRewardInfo
	{
        /* Reward_ID	*/
        private string m_reward_id;
        /* 表示順	*/
        private int m_index;
        /* 表示アイテムカテゴリ	*/
        private ITEMCATEGORY m_disp_item_category;
        /* 表示アイテムID	*/
        private string m_disp_item_id;
        /* 表示数	*/
        private int m_disp_item_num;

		public string reward_id
		{
			get
			{  
				return this.m_reward_id;
			}
			set
			{
                this.m_reward_id = value;
			}
		}

		/// <summary>
		/// The index is stored as given; no sorting by it happens here.
		/// </summary>
		public int index
		{
			get
			{  
				return this.m_index;
			}
			set
			{
                this.m_index = value;
			}
		}

		/// <summary>
		/// An unassigned category holds the enum's zero value.
		/// </summary>
		public ITEMCATEGORY disp_item_category
		{
			get
			{  
				return this.m_disp_item_category;
			}
			set
			{
                this.m_disp_item_category = value;
			}
		}

		public string disp_item_id
		{
			get
			{  
				return this.m_disp_item_id;
			}
			set
			{
                this.m_disp_item_id = value;
			}
		}

		public int disp_item_num
		{
			get
			{  
				return this.m_disp_item_num;
			}
			set
			{
                this.m_disp_item_num = value;
			}
		}
    }
}
