/*
 * Deck bodies: a shared deck shape used by the fetch and edit replies, the edit request, and a
 * request that changes only the leader slot. Each deck entry pairs a slot index with a user hero
 * id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lambda.Net
{
	#region Common
	[System.Serializable]
	public class DeckDataSubMessage
	{
		public int DeckNo;
		public int LeaderIndex;
		public List<HeroIDsMessage> DeckHeroInfos;
		
		[System.Serializable]
		public class HeroIDsMessage
		{
			public int Index;
			public long UserHeroID;
		}
	}
	#endregion
	#region GetDeck
	[System.Serializable]
	public class GetDeckRcvMessage : BaseMessageDto
	{
		public List<DeckDataSubMessage> DeckData;
	}
	#endregion
	#region EditDeck
	[System.Serializable]
	public class EditDeckSendMessage : BaseMessageDto
	{
		public int DeckNo;
		public int LeaderIndex;
		/// <summary>
		/// This nested type matches DeckDataSubMessage.HeroIDsMessage field for field but is a
		/// separate class, so entries must be copied member by member between the two.
		/// </summary>
		public List<HeroIDsMessage> DeckHeroInfos;
		
		[System.Serializable]
		public class HeroIDsMessage
		{
			public int Index;
			public long UserHeroID;
		}
	}

	[System.Serializable]
	public class EditDeckRcvMessage : BaseMessageDto
	{
		public DeckDataSubMessage DeckData;
	}
	#endregion
	
	#region SetLeader
	[System.Serializable]
	public class SetLeaderSendMessage : BaseMessageDto
	{
		public int DeckNo;
		public int LeaderIndex;
	}
	#endregion
}
