/*
 * Holds one news listing row: id, link, priority, category, banner and title, a display window
 * from disp_from to disp_to, and broadcast and valid flags. Each property is a direct field
 * accessor, so no ordering by priority, check of the window against the current time or filtering
 * on valid is done here. String fields are null, dates DateTime.MinValue and flags false until
 * assigned.
 */
using UnityEngine;
using System;

namespace Lambda
{
	public class MasterNewsInfo
	{
        /* ニュースID	*/
        private string m_news_id;
        /* ニュースURL	*/
        private string m_news_url;
        /* 表示優先度	*/
        private int m_priority;
        /* カテゴリバナー画像	*/
        private int m_category;
        /* バナー画像	*/
        private string m_banner;
        /* タイトル	*/
        private string m_title;
        /* 掲載開始	*/
        private DateTime m_disp_from;
        /* 掲載終了	*/
        private DateTime m_disp_to;
        /* 配信対象	*/
        private bool m_broadcast;
        /* 有効	*/
        private bool m_valid;

		public string news_id
		{
			get
			{  
				return this.m_news_id;
			}
			set
			{
                this.m_news_id = value;
			}
		}

		public string news_url
		{
			get
			{  
				return this.m_news_url;
			}
			set
			{
                this.m_news_url = value;
			}
		}

		public int priority
		{
			get
			{  
				return this.m_priority;
			}
			set
			{
                this.m_priority = value;
			}
		}

		/// <summary>
		/// Stored as an int, while banner is a string.
		/// </summary>
		public int category
		{
			get
			{  
				return this.m_category;
			}
			set
			{
                this.m_category = value;
			}
		}

		public string banner
		{
			get
			{  
				return this.m_banner;
			}
			set
			{
                this.m_banner = value;
			}
		}

		public string title
		{
			get
			{  
				return this.m_title;
			}
			set
			{
                this.m_title = value;
			}
		}

		/// <summary>
		/// Nothing here checks that disp_from comes before disp_to.
		/// </summary>
		public DateTime disp_from
		{
			get
			{  
				return this.m_disp_from;
			}
			set
			{
                this.m_disp_from = value;
			}
		}

		public DateTime disp_to
		{
			get
			{  
				return this.m_disp_to;
			}
			set
			{
                this.m_disp_to = value;
			}
		}

		/// <summary>
		/// Both flags default to false until set.
		/// </summary>
		public bool broadcast
		{
			get
			{  
				return this.m_broadcast;
			}
			set
			{
                this.m_broadcast = value;
			}
		}

		public bool valid
		{
			get
			{  
				return this.m_valid;
			}
			set
			{
                this.m_valid = value;
			}
		}

    }
}
