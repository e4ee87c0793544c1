/*
 * Holds one episode's progress: three mission-clear flags and a separate overall clear flag, with
 * the episode id starting as "0". GetClears copies the mission flags into a new three-element
 * array, which isAllMissionClear scans.
 */
namespace Lambda
{
	[System.Serializable]
	public class UserStoryInfo
	{
		string m_episodeId;
		bool m_isMissionClear1;
		bool m_isMissionClear2;
		bool m_isMissionClear3;
		bool m_isClear;

		public UserStoryInfo()
		{
			m_episodeId = "0";
			m_isMissionClear1 = false;
			m_isMissionClear2 = false;
			m_isMissionClear3 = false;
			m_isClear = false;
		}
		public bool[] GetClears()
		{
			bool[] result = new bool[3];
			result[0] = m_isMissionClear1;
			result[1] = m_isMissionClear2;
			result[2] = m_isMissionClear3;
			return result;
		}

		/// <summary>
		/// True only when all three mission flags are set; isClear is not checked.
		/// </summary>
		public bool isAllMissionClear()
		{
			bool[] clears = GetClears();
			for(int i = 0; i < clears.Length; ++i)
			{
				if (!clears[i]) 
				{
					return false;
				}
			}
			return true;
		}


		public string episodeId
		{
			get { return m_episodeId; }
			set { m_episodeId = value; }
		}

		public bool isMissionClear1
		{
			get { return m_isMissionClear1; }
			set { m_isMissionClear1 = value; }
		}

		public bool isMissionClear2
		{
			get { return m_isMissionClear2; }
			set { m_isMissionClear2 = value; }
		}

		public bool isMissionClear3
		{
			get { return m_isMissionClear3; }
			set { m_isMissionClear3 = value; }
		}

		public bool isClear
		{
			get { return m_isClear; }
			set { m_isClear = value; }
		}

	}

}
