/*
 * Stores the user's heroes in one list with lookups by guid and by id, plus a favorite character
 * id and an awaken flag.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lambda {
    [System.Serializable]
	public class UserHeroInfo {

        private List<HeroInfo> m_heros;

        private long m_favoriteCharaId = 0;
        private bool m_favoriteHeroIsAwaken = false;

        public UserHeroInfo()
        {
            m_heros = new List<HeroInfo>();
            m_favoriteCharaId = 0;
        }

		/// <summary>
		/// Scans the list in order and returns the first hero whose guid matches, or null when none
		/// matches or the list is empty.
		/// </summary>
		public HeroInfo getHero(long guid) {

			// 求められているＩＤのキャラを捜査
			for ( int i = 0; i < m_heros.Count; i++ )
            {
				if(m_heros[i].guid == guid)
                {
                    return m_heros[i];
				}
			}

			// なかったので処理を終了
			return null;
		}

        /// <summary>
        /// Collects every hero with the given id into a new list. When none match it returns null
        /// rather than an empty list, so callers must check for null before counting.
        /// </summary>
        public List<HeroInfo> getHeros(string id)
        {
            var heros = new List<HeroInfo>();
            for (int i = 0; i < m_heros.Count; i++)
            {
                if (m_heros[i].id == id)
                {
                    heros.Add(m_heros[i]);
                }
            }

            if (heros.Count == 0)
            {
                return null;
            }

            return heros;
        }

		/**
		 * ALLアクセサ
		 */
		public List<HeroInfo> heros {
			get { return m_heros; }
			set { m_heros = value;}
		}

        public long favoriteCharaId {
            get { return m_favoriteCharaId; }
            set { m_favoriteCharaId = value; }
        }

        public bool favoriteHeroIsAwaken
        {
            get { return m_favoriteHeroIsAwaken; }
            set { m_favoriteHeroIsAwaken = value; }
        }
    }
}
