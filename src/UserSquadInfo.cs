/*
 * Holds the user's squads with a parallel list of enable flags, a squad count that getSquad uses
 * as its bound, and the index of the squad being edited. createUserSquadInfo builds the lists and
 * the count together so they agree.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda {
	[System.Serializable]
	public class UserSquadInfo {

		private List<SquadInfo> m_squads;

		private List<bool> m_squadEnables;

		// 最大隊数
		private int m_maxSquadCount;

		// 編成中の部隊
		private int m_selectSquad;


		public UserSquadInfo() {
			m_squads = new List<SquadInfo>();
			m_squadEnables = new List<bool>();
            m_maxSquadCount = 1;
            m_selectSquad = 0;
		}

		public static UserSquadInfo createUserSquadInfo(int count = 1) {
			UserSquadInfo userSquadInfo = new UserSquadInfo();

			// Reset from the constructor's 1 so the loop leaves maxSquadCount equal to count:
			// count 3 gives three squads, three true flags and maxSquadCount 3, while count 0
			// gives empty lists and 0.
			userSquadInfo.maxSquadCount = 0;
			for(int i = 0; i < count; i++)
            {
				SquadInfo squadInfo = SquadInfo.createHeroSquadInfo();
				userSquadInfo.squads.Add(squadInfo);
				userSquadInfo.squadEnables.Add(true);
				userSquadInfo.maxSquadCount++;
			}
			return userSquadInfo;
		}

		public void setHeroInSquad(int idx, int postIdx, HeroInfo heroinfo) {

			SquadInfo squadInfo = this.getSquad(idx);

			if (squadInfo != null) {
				squadInfo.heros[postIdx] = heroinfo.guid;
				squadInfo.heroEnables[postIdx] = true;
				squadInfo.nowForce += heroinfo.force;
				squadInfo.maxForce += heroinfo.force;
			}
		}

		public SquadInfo getSelectSquad()
        {
			return m_squads[m_selectSquad];
		}

		/**
		 * 指定された部隊を取得
		 */
		public SquadInfo getSquad(int idx) {

			// The bound is maxSquadCount, not squads.Count, so a negative idx, or an idx below the
			// count but past the list's end, reaches the indexer and throws.
			if (idx >= m_maxSquadCount) {
				return null;
			}

			return m_squads[idx];
		}

		/**
		 * ALLアクセサ
		 */
		public List<SquadInfo> squads {
			get { return m_squads; }
			set { m_squads = value; }
		}

		public List<bool> squadEnables {
			get { return m_squadEnables; }
			set { m_squadEnables = value; }
		}

		public int maxSquadCount {
			get { return m_maxSquadCount; }
			set { m_maxSquadCount = value; }
		}

		public int selectSquad {
			get { return m_selectSquad; }
			set { m_selectSquad = value; }
		}
	}
}
