/*
 * Bodies for arena matchmaking and player-versus-player battles. Rooms are fetched or created, and
 * the battle start reply names a host and a guest. Its helpers pick the local player's side by
 * comparing the host's UID with the user id held by the GameManager singleton. The end reply
 * reports rate and rank changes, before and after snapshots, and typed rewards.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lambda.Net
{
	#region MatchMake
	[System.Serializable]
	public class RoomInfoSubMessage
	{
		public string RoomID;
		public int Season;
		public int MatchType;
		public int ArenaCategory;
		public int ArenaRank;
		public int ArenaRate;
		/// <summary>
		/// Unsigned here, while battle participants carry a signed long UID.
		/// </summary>
		public ulong HostUID;
		public ulong GuestUID;
	}

	[System.Serializable]
	public class GetRoomRcvMessage : BaseMessageDto
	{
		public RoomInfoSubMessage RoomInfo;
	}

	[System.Serializable]
	public class CreateRoomSendMessage : BaseMessageDto
	{
		public string RoomID;
		public int ArenaCategory;
		public int MatchType;
	}

	[System.Serializable]
	public class CreateRoomRcvMessage : BaseMessageDto
	{
		public RoomInfoSubMessage RoomInfo;
	}
	#endregion

	#region PvP
	[System.Serializable]
	public class PvPBattleStartSendMessage : BaseMessageDto
	{
		public string RoomID;
		public bool IsNPCBattle;
		public PvPBattleStartSendMessage( string _roomID, bool _isNPCBattle )
		{
			this.RoomID       = _roomID;
			this.IsNPCBattle  = _isNPCBattle;
		}
	}
	
	[System.Serializable]
	public class PvPBattleStartRcvMessage : BaseMessageDto
	{
		public PvPBattleStartSubMessage PvPBattleInfo;
		
		#region RcvMessage
		[System.Serializable]
		public class PvPBattleStartSubMessage
		{
			public string RoomID;
			public int ArenaCategory;
			public int ArenaRank;
			public long StartTimeUnix;
			public PvpBattleUserSubMessage Host;
			public PvpBattleUserSubMessage Guest;
			public int Seed;
			
			/// <summary>
			/// Returns Host when its UID equals the local user id and Guest otherwise. With
			/// Host.UID 10 and local id 10 this gives Host; with local id 20 it gives Guest,
			/// whatever Guest.UID is.
			/// </summary>
			public PvpBattleUserSubMessage GetMyData(){
				return (Host.UID==GameManager.getInstance.user.userInfo.userID)?Host:Guest;
			}
			
			/// <summary>
			/// Exact mirror of GetMyData, so together the two return both sides.
			/// </summary>
			public PvpBattleUserSubMessage GetRivalData(){
				return (Host.UID==GameManager.getInstance.user.userInfo.userID)?Guest:Host;
			}
			
			[System.Serializable]
			public class PvpBattleUserSubMessage
			{
				public long UID;
				public string Name;
				public int ArenaRank;
				public int ArenaRate;
				public int Level;
				public int DeckNo;
				public string SpecialSkillID;
				public int LeaderIndex;
				public string Address;
				public bool IsNPC;
				
				public List<UserHeroSubMessage> DeckHero;
				public List<EquipmentSubMessage> UserEquipment;

				public UserHeroSubMessage GetLeaderHero() {
					// The count check guards the top end: with 3 heroes, LeaderIndex 2 gives the
					// third hero and 3 gives null. A negative index passes the check, and the list
					// indexer then throws.
					if ( DeckHero != null && DeckHero.Count > LeaderIndex ) {
						return DeckHero[LeaderIndex];
					}
					return null;
				}
			}
		}
		
		#endregion
	}

	#endregion

	#region common
	[System.Serializable]
	public class PvPBattleEndSendMessage : BaseMessageDto
	{
		public string RoomID;
		public int Result;
		public int Destroyed;
		public int Broken;
	}

	[System.Serializable]
	public class PvPBattleEndRcvMessage : BaseMessageDto
	{
		public PvPBattleEndSubMessage Result;
		public commonInfoSubMessage Before;
		public commonInfoSubMessage After;
		public List<RewardInfoSubMessage> RewardInfo;

		[System.Serializable]
		public class PvPBattleEndSubMessage
		{
			public int RateChanges;
			public int RankChanges;
			public int Destroyed;
			public int Broken;
			public int MyLeaderIconID;
			public int RivalLeaderIconID;
		}
		[System.Serializable]
		public class RewardInfoSubMessage
		{
			/// <summary>
			/// The explicit values match the int RewardType field, so compare against
			/// (int)ResultRewardType.FirstClear, which is 1.
			/// </summary>
			public enum ResultRewardType
			{
				FirstClear = 1,
				BattleClear = 2
			}
			public int RewardType;
			public List<RewardSubMessage> Reward;
		}
	}

	#endregion
}
