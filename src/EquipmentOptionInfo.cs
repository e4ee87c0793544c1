/*
 * Holds one serializable equipment option: an EQUIPMENTOPTION identifier and its value kept as a
 * string, both exposed through plain get/set properties.
 */
using System;
using UnityEngine;

namespace Lambda
{
	[Serializable]
	public class EquipmentOptionInfo {

		/// <summary>
		/// オプションID.
		/// </summary>
		[SerializeField]
		private EQUIPMENTOPTION m_option;

		/// <summary>
		/// 値.
		/// </summary>
		[SerializeField]
		private string m_value;

		public EquipmentOptionInfo()
		{}

		public EQUIPMENTOPTION Option
		{
			get{ return m_option; }
			set{ m_option = value; }
		}

		public string Value
		{
			get{ return m_value; }
			set{ m_value = value; }
		}

	}
}
