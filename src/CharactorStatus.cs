/*
 * Holds a character's force, attack and defence values and its skill IDs in public fields,
 * starting at zero with three unset combat skill slots.
 */
namespace Lambda
{
	using System;
	using UnityEngine;

	[Serializable]
	public class CharactorStatus
	{
		public int m_force;
		public int m_attackPower;
		public int m_defencePower;
		public string m_activeSkillID;
		public string[] m_combatSkillIDs;

		public CharactorStatus()
		{
			m_force = 0;
			m_attackPower = 0;
			m_defencePower = 0;
			m_combatSkillIDs = new string[3];
		}

		public string debugInfo()
		{
			string info = "[";

			info += m_force + ", ";
			info += m_attackPower + ", ";
			info += m_defencePower + ", ";
			info += "]";

			return info;
		}
	}
}
