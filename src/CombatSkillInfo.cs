/*
 * Holds one combat skill entry's trigger chance and multiplier value; nothing here assigns the
 * fields, so they keep whatever serialized data supplies, or 0.
 */
using System;
using UnityEngine;

namespace Lambda {
	[System.Serializable]
	public class CombatSkillInfo
	{
		#region Fields

		[SerializeField] private float m_skillProb;
		[SerializeField] private int m_skillType;
		[SerializeField] private int m_calcType;

		[SerializeField] private float m_value;

		#endregion // Fields

		#region Methods
		public CombatSkillInfo(){}

		public float value { get { return m_value; } }
		public float skillProb { get { return m_skillProb; } }


		#endregion // Methods
	}
}
