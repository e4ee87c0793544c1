/*
 * Hero bodies for listing, detail, removal, growth, presents and awakening, built around one hero
 * record. That record converts itself to the game's HeroInfo and resolves its equipment ids
 * against the equipment list already loaded into the GameManager user. Equipment must therefore be
 * loaded before this conversion runs for the slots to fill. Soul entries key heroes by a string
 * HeroID, while hero records use an int.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Lambda.Net
{
	[System.Serializable]
	public class UserSoulSubMessage
	{
		public string HeroID;
		public int Num;
	}

	[System.Serializable]
	public class UserHeroSubMessage
	{
		public long UserHeroID;
		public int HeroID;
		public int AwakeNum;
		public int Level;
		public int Exp;
		public int Force;
		public int Offense;
		public int Defense;
		public bool IsProtected;
		public bool IsDispAwaken;
		public List<long> UserEquipmentIDs;

		/// <summary>
		/// HeroID is turned into text for the HeroInfo constructor; Force, Offense and Defense are
		/// not carried over.
		/// </summary>
		public HeroInfo toHeroInfo(){
			HeroInfo hero=new HeroInfo(HeroID.ToString());
			hero.guid=UserHeroID;
			hero.evolveCount=AwakeNum;
			hero.level=Level;
			hero.nowExp= Exp;
			hero.isProtect= IsProtected;
			hero.isDispAwaken= IsDispAwaken;
			// Each id is found by a linear search of the user's equipment. Ids that are not found
			// are skipped, and a piece in any other category sets no slot. If two ids share a
			// category, the later one wins: [7 weapon, 9 weapon] leaves equipWeaponID at 9.
			if(UserEquipmentIDs!=null){
			List<EquipItemInfo> equipments = GameManager.getInstance.user.userItemInfo.equipmentList;
				UserEquipmentIDs.ForEach(delegate(long id) {
				EquipItemInfo equipItem = equipments.Where(eq => eq.guid == id).FirstOrDefault();
				if(equipItem != null)
				{
					switch(equipItem.equipmentType)
					{
					case EQUIPMENTCATEGORY.PROTECTOR:
						hero.equipArmorID = id;
						break;
					case EQUIPMENTCATEGORY.WEAPON:
						hero.equipWeaponID = id;
						break;
					case EQUIPMENTCATEGORY.ACCESSORY:
						hero.equipAccessoryID = id;
						break;
					}
				}
				});
			}
			return hero;
		}
	}
	[System.Serializable]
	public class GetUserHeroListMessage : BaseMessageDto
	{
		public List<UserHeroSubMessage> UserHero;
		
	}
	[System.Serializable]
	public class GetUserHeroSoulListRcvMessage : BaseMessageDto
	{
		public List<UserSoulSubMessage> UserSoul;
		
	}

	[System.Serializable]
	public class GetHeroDetailRcvMessage : BaseMessageDto
	{
		public UserHeroSubMessage UserHero;
		
	}
	[System.Serializable]
	public class RemoveHeroSendMessage : BaseMessageDto
	{
		public List<long> UserHeroIDs;
		
	}
	[System.Serializable]
	public class RemoveHeroRcvMessage : BaseMessageDto
	{
		public UserDataSubMessage UserData;
		
	}
	[System.Serializable]
	public class GrowHeroStatusSendMessage : BaseMessageDto
	{
		public long BaseUserHeroID;
		/// <summary>
		/// One base hero and a list of others are sent; the reply carries a rank and one hero
		/// record.
		/// </summary>
		public List<long> SubUserHeroID;
		
	}
	[System.Serializable]
	public class GrowHeroStatusRcvMessage : BaseMessageDto
	{
		public SuccessResultSubMessage Result;
		public UserHeroSubMessage UserHero;

		#region RcvMessage
		[System.Serializable]
		public class RemoveHeroesSubMessage
		{
			public List<long> UserHeroIDs;
		}

		[System.Serializable]
		public class SuccessResultSubMessage
		{
			public int SuccessRank;
		}
		#endregion
	}
	[System.Serializable]
	public class SendHeroPresentSendMessage : BaseMessageDto
	{
		public string HeroID;
		public List<ItemSubMessage> Items;
		
	}
	[System.Serializable]
	public class SendHeroPresentRcvMessage : BaseMessageDto
	{
		public HeroSummarySubMessage HeroSummary;
		public List<ItemSubMessage> UserItem;
		
	}
	
	[System.Serializable]
	public class AwakenHeroSendMessage : BaseMessageDto
	{
		public long BaseUserHeroID;
		public long SubUserHeroID;
		
	}

	[System.Serializable]
	public class AwakenHeroRcvMessage : BaseMessageDto
	{
		public UserHeroSubMessage UserHero;
		
	}
}
