/*
 * Holds one mission row as Unity-serializable private fields: a numeric ID and type, three
 * free-form string values and a description, each with a direct property.
 */
using UnityEngine;

namespace Lambda
{
	/**
	 * @brief ミッションDB
	 */
	public class MasterMissionInfo
	{
		[SerializeField]
		int _missionID;

		[SerializeField]
		int _missionType;

		/// <summary>
		/// The three values are kept as strings with no parsing here, and stay null until assigned.
		/// </summary>
		[SerializeField]
		string _missionValue1;

		[SerializeField]
		string _missionValue2;

		[SerializeField]
		string _missionValue3;

		[SerializeField]
		string _missionDesc;

		/* ーーーーーーーーーーーーーーーーーーーーーー */

		public int missionID
		{
			get
			{
				return _missionID;
			}
			set
			{
				_missionID = value;
			}
		}

		public int missionType
		{
			get
			{
				return _missionType;
			}
			set
			{
				_missionType = value;
			}
		}

		public string missionValue1
		{
			get
			{
				return _missionValue1;
			}
			set
			{
				_missionValue1 = value;
			}
		}

		public string missionValue2
		{
			get
			{
				return _missionValue2;
			}
			set
			{
				_missionValue2 = value;
			}
		}

		public string missionValue3
		{
			get
			{
				return _missionValue3;
			}
			set
			{
				_missionValue3 = value;
			}
		}

		public string missionDesc
		{
			get
			{
				return _missionDesc;
			}
			set
			{
				_missionDesc = value;
			}
		}
		
		/// <summary>
		/// Alias for missionType: reads and writes the same _missionType field, so changing either
		/// property changes both.
		/// </summary>
		public int trigger
		{
			get
			{
				return _missionType;
			}
			set
			{
				_missionType = value;
			}
		}
		
	}
}
