/*
 * Bodies for the single-player battle flow. The start reply returns a check result holding a
 * BattleID string, and the end, result-fetch and result-send requests each carry a BattleID field
 * of their own. The end request reports per-hero counts through sDicLongInt, which serializes as a
 * Dict list of K/V pairs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lambda.Net
{
	[System.Serializable]
	public class BattleStartRcvMessage : BaseMessageDto
	{
		public CheckResultSubMessage CheckResult;
		public UserDataSubMessage UserData;

		#region RcvMessage
		[System.Serializable]
		public class CheckResultSubMessage
		{
			public int Result;
			public string BattleID;
		}
		#endregion
	}

	[System.Serializable]
	public class BattleEndSendMessage : BaseMessageDto
	{
		public string BattleID;
		public bool BattleResult;
		public int DeckNo;
		/// <summary>
		/// Each map is keyed by a long id with an int count; {12: 3} goes out as Dict = [{K: 12, V:
		/// 3}].
		/// </summary>
		public sDicLongInt FortOut;
		public sDicLongInt Killed;			//KilledHeroCount : { userHeroID : int }
		public sDicLongInt Died;			//DeathHeroCount : { userHeroID : int }
		public float Duration;
	}

	[System.Serializable]
	public class BattleEndRcvMessage : BaseMessageDto
	{
		public CheckResultSubMessage CheckResult;
		
		#region RcvMessage
		/// <summary>
		/// Inherits Result and BattleID unchanged, giving the end reply the same shape as the start
		/// check.
		/// </summary>
		[System.Serializable]
		public class CheckResultSubMessage : BattleStartRcvMessage.CheckResultSubMessage
		{

		}
		#endregion
	}


	#region GetBattleResult
	[System.Serializable]
	public class GetBattleResultSendMessage : BaseMessageDto
	{
		public string BattleID;
		public int Result;
	}
	[System.Serializable]
	public class GetBattleResultRcvMessage : BaseMessageDto
	{
		public List<ItemSubMessage> UserItem;
		public List<UserHeroSubMessage> UserHero;
		public List<EquipmentSubMessage> UserEquipment;
	}
	#endregion
	#region SendBattleResult
	[System.Serializable]
	public class SendBattleResultSendMessage : BaseMessageDto
	{
		public string BattleID;
		public int Result;
		public List<bool> MissionResult;
	}
	[System.Serializable]
	public class SendBattleResultRcvMessage : BaseMessageDto
	{
		public List<RewardSubMessage> BattleReward;
		public List<RewardSubMessage> MissionReward;
		public List<RewardSubMessage> FirstReward;
	}
	#endregion
}
