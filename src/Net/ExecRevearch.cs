/*
 * Facility bodies for the fetch, research start and research completion calls, all built around
 * one facility record. That record converts itself into the game's FacilityInfo and can write the
 * result into the user's facility list held by the GameManager singleton.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lambda.Net
{
	// Common
	[System.Serializable]
	public class FacilityDataSubMessage : BaseMessageDto
	{
		public string FacilityID;
		public int FacilityLevel;
		public string CompletionTime;

		/// <summary>
		/// Always sets facilityType to "1". completionTime is parsed only when the text is
		/// non-empty and is otherwise left as FacilityInfo sets it. Any exception gives null.
		/// </summary>
		public FacilityInfo ToFacilityInfo()
		{
			try
			{
				FacilityInfo fc = new FacilityInfo();
				fc.id = this.FacilityID;
				fc.facilityType = "1";
				fc.level = this.FacilityLevel;

				if(!string.IsNullOrEmpty(this.CompletionTime))
				{
					fc.completionTime = Util.TryParseToDateTimeNullable(this.CompletionTime , null);
				}
				return fc;
			}
			catch(System.Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Replaces the first list entry with the same id in place, or appends when none matches,
		/// and returns true either way. If conversion returned null, reading fc.id throws and the
		/// method returns false.
		/// </summary>
		public bool UpdateUserFacilityInfo()
		{
			try
			{
				FacilityInfo fc = this.ToFacilityInfo();
				List<FacilityInfo> _list = GameManager.getInstance.user.userFacilities;

				for(int i = 0; i < _list.Count; ++i)
				{
					if(_list[i].id == fc.id)
					{
						_list[i] = fc;
						return true;
					}
				}
				GameManager.getInstance.user.userFacilities.Add(fc);
			}
			catch(System.Exception)
			{
				return false;
			}
			return true;
		}
	}

	//-- GetFacilityData --/

	[System.Serializable]
	public class GetFacilityDataRcvMessage : BaseMessageDto
	{
		public List<FacilityDataSubMessage> UserFacility;
	}

	//-- Research --/
	[System.Serializable]
	public class ResearchRcvMessage : BaseMessageDto
	{
		public FacilityDataSubMessage UserFacility;
	}

	//-- CompleteResearch --/
	[System.Serializable]
	public class CompleteResearchSendMessage : BaseMessageDto
	{
		public string FacilityID;
		public bool UseKobanFlg;
	}

	[System.Serializable]
	public class CompleteResearchRcvMessage : BaseMessageDto
	{
		public FacilityDataSubMessage UserFacility;
	}
}
