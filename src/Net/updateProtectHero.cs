/*
 * Bodies for changing hero protection in bulk and for hero summaries; a summary entry converts
 * itself into the game's UserHeroSummaryInfo.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lambda.Net
{
	[System.Serializable]
	public class updateProtectHeroSendMessage : BaseMessageDto
	{
		public List<ProtectInfoSubMessage> ProtectInfo;
		
		[System.Serializable]
		public class ProtectInfoSubMessage
		{
			public long UserHeroID;
			public bool IsProtect;
		}
	}
	[System.Serializable]
	public class updateProtectHerRcvMessage : BaseMessageDto
	{
		public List<UserHeroSubMessage> UserHero;
	}
	[System.Serializable]
	public class GetHeroSummaryRcvMessage : BaseMessageDto
	{
		public List<HeroSummarySubMessage> HeroSummary;
	}

	[System.Serializable]
	public class HeroSummarySubMessage
	{
		public string HeroID;
		public int HeroStatus;
		public int KizunaLevel;
		public int KizunaEXP;
		public UserHeroSummaryInfo ToUserSummaryHeroInfo()
		{
			// The object initializer runs after the constructor, so the four assigned fields take
			// these values whatever the constructor did with its string.Empty argument.
			return new UserHeroSummaryInfo(string.Empty)
			{
				HeroID = this.HeroID,
				HeroStatus = this.HeroStatus,
				KizunaLevel = this.KizunaLevel,
				KizunaEXP = this.KizunaEXP,
			};
		}
	}
}
