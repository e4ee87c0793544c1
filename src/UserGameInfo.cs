/*
 * Gathers all of a player's data objects and exposes many basic values by passing them through to
 * UserBasicInfo and UserInfo. The constructor leaves every field null, so initUserData must run
 * before any property is read. initUserData builds each part fresh: UserBillingInfo loads from or
 * saves to PlayerPrefs as it is built, and settings are loaded through GameInfoUtility. Other code
 * reaches the facility list, items and stories through this object; for example, UserBasicInfo
 * finds its market and field through userFacility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// プレイヤー情報
	/// </summary>
	[System.Serializable]
	public class UserGameInfo
	{
		private UserBasicInfo m_userBasicInfo; 

		public int m_prevexp;
		public UserInfo m_userInfo;
		private UserBillingInfo m_userBillingInfo; 
		public UserHeroInfo m_userHeroInfo; // ユーザの武将情報
		public UserHeroSoulInfo m_userHeroSoulInfo; // ユーザの武将欠片情報
		public Dictionary<string, UserHeroSummaryInfo> m_userHeroSummary;
		public UserSquadInfo m_userSquadInfo;
		public List<FacilityInfo> m_userFacilities; // ユーザーの施設情報
		public UserHeadQuarters m_userHeadQuarters; // ユーザーの武将場情報
		public UserItemInfo m_userItemInfo; // ユーザーの所持アイテム情報
		public UserBriefingInfo m_userBriefingInfo; // ユーザーの出陣情報
		public UserSettingInfo m_userSettingInfo; // ユーザーの設定情報
		private UserSortInfo m_userSortInfo;//ユーザーの各リスト画面の並び順
		public List<UserReinforcementInfo> m_userReinforcementInfoList;//自分の大名信奉者リスト
		private UserFriendListInfo m_userFriends;//フレンド
		private List<UserStoryInfo> m_userStoryList;
		private Dictionary<TUTORIAL, int> m_userTutorialStatus;

		public UserGameInfo()
		{
		}

		// ユーザーデータ初期化
		public bool initUserData(bool bMaster = true)
		{
			m_userBasicInfo = new UserBasicInfo();
			m_userInfo = new UserInfo();
			m_userBillingInfo = new UserBillingInfo();
			m_userFacilities = new List<FacilityInfo>();
			m_userHeroInfo = new UserHeroInfo();
			m_userHeroSoulInfo = new UserHeroSoulInfo();
			m_userSquadInfo = UserSquadInfo.createUserSquadInfo(3);
			m_userHeadQuarters = new UserHeadQuarters();
			m_userItemInfo = new UserItemInfo();
			m_userBriefingInfo = new UserBriefingInfo();
			m_userSettingInfo = GameInfoUtility.loadSettingData();
			m_userSortInfo = new UserSortInfo();
			m_userReinforcementInfoList = new List<UserReinforcementInfo>();
			m_userFriends = new UserFriendListInfo();
			m_userStoryList = new List<UserStoryInfo>();
			m_userTutorialStatus = new Dictionary<TUTORIAL, int>();

			m_userHeroSummary = new Dictionary<string, UserHeroSummaryInfo>();
			return true;
		}





		// 参照系パブリックメソッド内
		/// <summary>
		//	ユーザーの名前<br />
		//		get と set の実装はuserInfo側に委ねる<br />
		/// </summary>
		public string name
		{
			get{	return m_userInfo.userName;	}
			set {	m_userInfo.userName = value;}
		}

		/// <summary>
		//	ユーザーのレベル<br />
		//		get と set の実装はuserBasicInfo側に委ねる<br />
		/// </summary>
		public int level
		{
			get{	return m_userBasicInfo.level;	}
			set {	m_userBasicInfo.level = value;	}
		}
		public int blackSmithLevel
		{
			get{	return m_userBasicInfo.blackSmithLevel;	}
			set {	m_userBasicInfo.blackSmithLevel = value;	}
		}
		public int exp
		{
			get{	return m_userBasicInfo.exp;	}
			set {	m_userBasicInfo.exp = value;	}
		}
		public int blackSmithExp
		{
			get{	return m_userBasicInfo.blackSmithExp;	}
			set {	m_userBasicInfo.blackSmithExp = value;	}
		}
		/// <summary>
		/// Progress toward the next blacksmith rank. The master row for the current blacksmith
		/// level with next == 1 supplies req_next_exp, so exp 30 of 120 gives 0.25. Returns 0 when
		/// no row matches, and unlike nextExpRate the result is not clamped.
		/// </summary>
		public float blacksmithNextExpRate
		{
			get	// 次のランクまでの経験値 (現在の鍛冶屋のランク)
			{
				List <MasterBlackSmithExpTableInfo> list = GameManager.getInstance.master.listBlackSmithExpTableInfo;
				MasterBlackSmithExpTableInfo info = list.Where(x => x.blacksmith_level == this.blackSmithLevel && x.next == 1).FirstOrDefault();
				if(info != null)
				{
					return (((float)this.blackSmithExp) / ((float)info.req_next_exp));
				}
				return (0F);
			}
		}
		/// <summary>
		/// Exp divided by the exp the master gives for the current level, clamped to the range 0 to
		/// 1: 150 of 100 gives 1.
		/// </summary>
		public float nextExpRate
		{
			get
			{
				float rate = nextExp;
				int exp = m_userBasicInfo.exp;
				float percent = exp / rate;
				if (1f < percent) {
					percent = 1f;
				}
				else if (0f > percent) {
					percent = 0f;
				}
				return percent;
			}
		}
		/// <summary>
		/// Exp still needed for the next level; negative when exp already exceeds nextExp.
		/// </summary>
		public int nextLevelExp
		{
			get
			{

				return nextExp - m_userBasicInfo.exp;
			}
		}
		public int money
		{
			get{	return m_userBasicInfo.money;	}
			set {	m_userBasicInfo.money = value;	}
		}
		public int koban
		{
			get{	return m_userBasicInfo.koban;	}
		}
		public int provisions
		{
			get{	return m_userBasicInfo.provisions;	}
			set {	m_userBasicInfo.provisions = value;	}
		}
		public int stamina
		{
			get{	return m_userBasicInfo.stamina;	}
			set {	m_userBasicInfo.stamina = value;	}
		}
		public int nextExp
		{
			// Read from the master data for the current level on every access.
			get{	return GameManager.getInstance.master.GetUserNextExp(level); }
		}
		public int blackSmithMaxLevel
		{
			get{	return m_userBasicInfo.blackSmithMaxLevel;	}
			set {	m_userBasicInfo.blackSmithMaxLevel = value;	}
		}
		public int staminaMax
		{
			get {	return m_userBasicInfo.staminaMax;	}
		}
		public float staminaHasRate
		{
			get { return m_userBasicInfo.staminaHasRate;}
		}

		public int userMonsterMax
		{
			get {	return GameManager.getInstance.master.GetUserHaveHero(level);	}
		}
		public UserInfo userInfo
		{
			get	{	return							m_userInfo;							}
			set {	m_userInfo = value;	}
		}
		public UserBillingInfo userBillingInfo
		{
			get {	return m_userBillingInfo; 	}
		}
		public UserSettingInfo userSettingInfo
		{
			get {	return							m_userSettingInfo;					}
			set {	m_userSettingInfo = value;				}
		}
		public UserSortInfo userSortInfo
		{
			get {	return m_userSortInfo;}
			set {	m_userSortInfo = value;}
		}

		public Dictionary<string, UserHeroSummaryInfo> dicUserHeroSummaryInfo
		{
			get {	return m_userHeroSummary;}
			set {	m_userHeroSummary = value;}
		}

		/// <summary>
		/// Returns null for a hero with no summary entry, where the dictionary indexer would throw.
		/// </summary>
		public UserHeroSummaryInfo UserHeroSummaryInfo(string _heroID)
		{
			if (!m_userHeroSummary.ContainsKey(_heroID))
			{
				return null;
			}
			return dicUserHeroSummaryInfo[_heroID];
		}


		/// <summary>
		/// Returns 0 for a hero with no summary entry.
		/// </summary>
		public int GetUserHeroKizunaLevel(string _heroID)
		{
			var info = this.UserHeroSummaryInfo(_heroID);
			if (info == null)
			{
				return 0;
			}
			return info.KizunaLevel;
		}

		public UserHeroInfo userHeroInfo
		{
			get {	return							m_userHeroInfo;						}
			set {	m_userHeroInfo = value;				}
		}
		public UserHeroSoulInfo userHeroSoulInfo
		{
			get {	return							m_userHeroSoulInfo;					}
			set {	m_userHeroSoulInfo = value;				}
		}
		public UserSquadInfo userSquadInfo
		{
			get {	return							m_userSquadInfo;					}
			set {	m_userSquadInfo = value;				}
		}
		public List<FacilityInfo> userFacilities
		{
			get {	return							m_userFacilities;					}
			set {	m_userFacilities = value;				}
		}
		/// <summary>
		/// First facility with a matching id, or null when none matches; UserBasicInfo's market and
		/// field call this with "1" and "2".
		/// </summary>
		public FacilityInfo userFacility(string facilityId)
		{
			return userFacilities.FirstOrDefault((f) => f.id == facilityId);
		}
		public UserHeadQuarters userHeadQuarters
		{
			get {	return							m_userHeadQuarters;					}
			set {	m_userHeadQuarters = value;				}
		}
		public UserItemInfo userItemInfo
		{
			get {	return							m_userItemInfo;					}
			set {	m_userItemInfo = value;				}
		}
		public UserBriefingInfo userBriefingInfo
		{
			get {	return							m_userBriefingInfo;					}
			set {	m_userBriefingInfo = value;				}
		}

		public UserBasicInfo userBaseInfo
		{
			get {	return							m_userBasicInfo;					}
			set {	m_userBasicInfo = value;				}
		}

		public List<UserReinforcementInfo> userReinforcementInfoList
		{
			get {	return							m_userReinforcementInfoList;					}
			set {	m_userReinforcementInfoList = value;				}
		}

		public UserFriendListInfo friends
		{
			get {	return							m_userFriends;					}
			set {	m_userFriends = value;				}
		}

		public List<UserStoryInfo> userStoryList
		{
			get {	return							m_userStoryList;					}
			set {	m_userStoryList = value;				}
		}

		/// <summary>
		/// First story with the episode id, or null when none matches.
		/// </summary>
		public UserStoryInfo getUserStory(string episodeId)
		{
			var stories = userStoryList.Where(x => x.episodeId == episodeId);
			if(stories.Any())
			{
				return stories.FirstOrDefault();
			}
			return null;
		}

		/// <summary>
		/// チュートリアルの状況
		/// </summary>
		public Dictionary<TUTORIAL, int> userTutorialStatus
		{
			get{ return	m_userTutorialStatus; }
			set{ m_userTutorialStatus = value; }
		}

		/// <summary>
		/// Reading has a side effect: an unknown tutorial is added with status 0, so the dictionary
		/// grows on lookup.
		/// </summary>
		public int TutorialStatus(TUTORIAL _tutorialID)
		{
			if (m_userTutorialStatus != null && m_userTutorialStatus.ContainsKey(_tutorialID))
			{
				return m_userTutorialStatus[_tutorialID];
			}

			m_userTutorialStatus.Add(_tutorialID, 0);
			return 0;
		}

		/// <summary>
		/// Creates the dictionary when it is null, then inserts the status or overwrites the
		/// existing one.
		/// </summary>
		public void setTutorialStatus(TUTORIAL _tutorialID, int status)
		{
			if (m_userTutorialStatus == null)
			{
				m_userTutorialStatus = new Dictionary<TUTORIAL, int>();
			}

			if (m_userTutorialStatus.ContainsKey(_tutorialID))
			{
				m_userTutorialStatus[_tutorialID] = status;
			}
			else
			{
				m_userTutorialStatus.Add(_tutorialID, status);
			}
		}



		/// <summary>
		/// First entry in list order with selectedFlg set; null when there is none.
		/// </summary>
		public UserReinforcementInfo findSelectedReinforcementInfo()
		{
			UserReinforcementInfo info = null;
			foreach(UserReinforcementInfo tmpInfo in m_userReinforcementInfoList)
			{
				if(tmpInfo.selectedFlg)
				{
					info = tmpInfo;
					break;
				}
			}
			return info;
		}

		public void debugInfo() {
			string txt =
				string.Format("level::{0},exp::{1},money::{2},koban::{3},provisions::{4},provisionsGuage::{5},blackSmithLevel::{6},blackSmithLevelGuage::{7},moneyGuage::{8}",
				              m_userBasicInfo.level, m_userBasicInfo.exp, m_userBasicInfo.money, m_userBasicInfo.koban, m_userBasicInfo.provisions, m_userBasicInfo.provisionsMax, m_userBasicInfo.blackSmithLevel,m_userBasicInfo.blackSmithMaxLevel, m_userBasicInfo.moneyMax);
		}
	}
}
