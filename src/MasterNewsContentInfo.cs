/*
 * Holds one news content entry: its own id, a news id string, an integer kind, and strings for the
 * content and its setting, each passed straight through a property.
 */
using UnityEngine;

namespace Lambda
{
	public class MasterNewsContentInfo
	{
        /* ID	*/
        private string m_id;
        /* ニュースID	*/
        private string m_news_id;
        /* 種別	*/
        private int m_kind;
        /* コンテンツ	*/
        private string m_content;
        /* 設定	*/
        private string m_setting;

		public string id
		{
			get
			{  
				return this.m_id;
			}
			set
			{
                this.m_id = value;
			}
		}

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

		/// <summary>
		/// The kind is a raw int; no mapping to content types happens in this class.
		/// </summary>
		public int kind
		{
			get
			{  
				return this.m_kind;
			}
			set
			{
                this.m_kind = value;
			}
		}

		public string content
		{
			get
			{  
				return this.m_content;
			}
			set
			{
                this.m_content = value;
			}
		}

		public string setting
		{
			get
			{  
				return this.m_setting;
			}
			set
			{
                this.m_setting = value;
			}
		}

    }
}
