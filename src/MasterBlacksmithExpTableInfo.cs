/*
 * Holds one row of a blacksmith experience table: a level, the experience required for the next
 * level and a next value, all stored as given.
 */
using UnityEngine;

namespace Lambda{
	public class MasterBlackSmithExpTableInfo {

		private int         m_blacksmith_level;
		private int         m_req_next_exp;
		private int         m_next;

		//コンストラクタ
		public MasterBlackSmithExpTableInfo()
		{
		}

		public int blacksmith_level {
			get {
				return m_blacksmith_level;
			}
			set {
				m_blacksmith_level = value;
			}
		}

		public int req_next_exp {
			get {
				return m_req_next_exp;
			}
			set {
				m_req_next_exp = value;
			}
		}

		public int next {
			get {
				return m_next;
			}
			set {
				m_next = value;
			}
		}
	}
}
