using System;
using UnityEngine;

namespace Lambda
{
	[System.Serializable]
	public class FacilityInfo
	{
		/// <summary>
		/// 施設のID.
		/// </summary>
		private string m_id;

		/// <summary>
		/// 施設の分類.
		/// </summary>
		private string m_type;

		/// <summary>
		/// 施設の現在のレベル.
		/// </summary>
		private int m_level;

		/// <summary>
		/// 施設の完了時刻.
		/// </summary>
		private DateTime? m_completionTime;

		/// <summary>
		/// All fields start empty; a null completion time means no completion time is set.
		/// </summary>
		public FacilityInfo()
		{
			m_id = null;
			m_type = null;
			m_level = 0;
			m_completionTime = null;
		}

		/// <summary>
		/// Chains to the default constructor so the other fields start empty.
		/// </summary>
		public FacilityInfo(string faciliyID) : this()
		{
			m_id = faciliyID;
		}

		/// <summary>
		/// Chains through the ID constructor, so both ID and type are set.
		/// </summary>
		public FacilityInfo(string faciliyID, string ft) : this(faciliyID)
		{
			m_type = ft;
		}

		/// <summary>
		/// 施設ID.
		/// </summary>
		public string id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		/// <summary>
		/// 施設の分類.
		/// </summary>
		public string facilityType
		{
			get { return m_type; }
			set { m_type = value; }
		}

		/// <summary>
		/// 施設のレベル.
		/// </summary>
		public int level
		{
			get { return m_level; }
			set { m_level = value; }
		}

		/// <summary>
		/// 施設の完了時刻.
		/// </summary>
		public DateTime? completionTime
		{
			get { return m_completionTime; }
			set { m_completionTime = value; }
		}
	}
}
