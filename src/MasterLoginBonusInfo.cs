/*
 * Carries one login bonus row: its identifier, title, background and hero image identifiers, an
 * integer time flag and a start and end DateTime. Every property reads or writes its private field
 * directly with no checks, so string fields stay null and dates stay DateTime.MinValue until
 * assigned.
 */
using UnityEngine;
using System;

namespace Lambda
{
	public class MasterLoginBonusInfo
	{
        /* ログインボーナスID	*/
        private string m_loginbonus_id;
        /* タイトル画像ID	*/
        private string m_title_image_id;
        /* 背景画像ID	*/
        private string m_bg_image_id;
        /* ヒーロー画像ID	*/
        private string m_hero_id;
        /* 時間判定フラグ	*/
        private int m_time_flg;
        /* 開始日時	*/
        private DateTime m_start_date;
        /* 終了日時	*/
        private DateTime m_end_date;

		public string loginbonus_id
		{
			get
			{  
				return this.m_loginbonus_id;
			}
			set
			{
                this.m_loginbonus_id = value;
			}
		}

		public string title_image_id
		{
			get
			{  
				return this.m_title_image_id;
			}
			set
			{
                this.m_title_image_id = value;
			}
		}

		public string bg_image_id
		{
			get
			{  
				return this.m_bg_image_id;
			}
			set
			{
                this.m_bg_image_id = value;
			}
		}

		public string hero_id
		{
			get
			{  
				return this.m_hero_id;
			}
			set
			{
                this.m_hero_id = value;
			}
		}

		/// <summary>
		/// Stored as an int rather than a bool and not interpreted in this class.
		/// </summary>
		public int time_flg
		{
			get
			{  
				return this.m_time_flg;
			}
			set
			{
                this.m_time_flg = value;
			}
		}

		/// <summary>
		/// Nothing here checks that start_date comes before end_date.
		/// </summary>
		public DateTime start_date
		{
			get
			{  
				return this.m_start_date;
			}
			set
			{
                this.m_start_date = value;
			}
		}

		public DateTime end_date
		{
			get
			{  
				return this.m_end_date;
			}
			set
			{
                this.m_end_date = value;
			}
		}

    }
}
