/*
 * Groups login bonus reward rows into lists keyed by a login bonus identifier string. Add appends
 * a row to the list for its key, creating the list the first time the key appears, and
 * GetLoginBonusReword returns that list or null when the key is absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
	public class MasterLoginBonusRewordInfo
	{
        /* ログインボーナス報酬情報	*/
        private Dictionary<string, List<LoginBonusReword>> m_loginBonusReword = new Dictionary<string, List<LoginBonusReword>>();

        public class LoginBonusReword
        {
            /* ログイン日数	*/
            public int m_login_cnt;
            /* アイテムカテゴリ	*/
            public int m_item_category;
            /* アイテムID	*/
            public string m_item_id;
            /* 個数	*/
            public int m_num;
            /* 受け渡しフラグ	*/
            public bool m_gift_flg;
        }

		public Dictionary<string, List<LoginBonusReword>> loginBonusReword
		{
			get
			{  
				return this.m_loginBonusReword;
			}
			set
			{
                this.m_loginBonusReword = value;
			}
		}

        public void Add(string id, LoginBonusReword reword)
        {
            // Rows keep insertion order within a key, and a second Add with the same id appends
            // rather than replacing; a null id throws from the dictionary.
            if (loginBonusReword.ContainsKey(id))
            {
                loginBonusReword[id].Add(reword);
            }
            else
            {
                loginBonusReword.Add(id,new List<LoginBonusReword>());
                loginBonusReword[id].Add(reword);
            }
        }

        public List<LoginBonusReword> GetLoginBonusReword(string id)
        {
            if (!loginBonusReword.ContainsKey(id))
            {
                // An unknown id gives null, not an empty list; a list that is returned is the
                // stored one, so edits to it change this map.
                return null;
            }
            return loginBonusReword[id];
        }

        public void Sort()
        {
        }
    }
}
