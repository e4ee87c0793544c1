/*
 * Holds one NG word entry: an id, the word, an integer type, and two flags for player names and
 * chat, each read and written directly.
 */
using UnityEngine;

namespace Lambda
{
	public class MasterNgWordInfo
	{
        /* ID	*/
        private string m_id;
        /* ワード	*/
        private string m_word;
        /* NGワード種別	*/
        private int m_type;
        /* プレイヤー名	*/
        private bool m_name;
        /* チャット	*/
        private bool m_chat;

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

		public string word
		{
			get
			{  
				return this.m_word;
			}
			set
			{
                this.m_word = value;
			}
		}

		public int type
		{
			get
			{  
				return this.m_type;
			}
			set
			{
                this.m_type = value;
			}
		}

		/// <summary>
		/// Both flags default to false; no matching against the word is done in this class.
		/// </summary>
		public bool name
		{
			get
			{  
				return this.m_name;
			}
			set
			{
                this.m_name = value;
			}
		}

		public bool chat
		{
			get
			{  
				return this.m_chat;
			}
			set
			{
                this.m_chat = value;
			}
		}

    }
}
