/*
 * Keeps per-hero soul counts as SoulInfo entries in a dictionary keyed by string, and Soul looks
 * an entry up, returning null when it is missing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lambda
{
    [System.Serializable]
    public class SoulInfo
    {

        private string m_heroID;

        private int m_num;

        public SoulInfo()
        {
        }

        public SoulInfo(string _id, int _num) : this()
        {
            m_heroID = _id;
            m_num = _num;
        }

        public string heroID
        {
            get { return m_heroID; }
            set { m_heroID = value; }

        }

        public int num
        {
            get { return m_num; }
            set { m_num = value; }
        }
    }

    [System.Serializable]
    public class UserHeroSoulInfo {

        private Dictionary<string, SoulInfo> m_souls;

        public UserHeroSoulInfo()
        {
            m_souls = new Dictionary<string, SoulInfo>();
        }

        public Dictionary<string, SoulInfo> Souls {
			get { return m_souls; }
			set { m_souls = value;}
		}

        /// <summary>
        /// 指定したIDの魂情報を返す
        /// </summary>
        /// <param name="id">魂情報を取得するヒーローのID</param>
        /// <returns>魂情報</returns>
        public SoulInfo Soul( string id )
        {
            // Returns null both when the dictionary was set to null and when the key is absent,
            // but a null id still throws from ContainsKey. Nothing here ties the key to the
            // entry's heroID.
            if ( m_souls == null || !m_souls.ContainsKey(id))
            {
                return null;
            }

            return m_souls[id];
        }
    }
}
