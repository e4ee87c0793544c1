/*
 * Keeps the player's basic stats and resources, and locally advances money, provisions and stamina
 * between server updates, starting from stored base times. UpdateFacilityMaterial adds facility
 * output per minute, up to a cap from the master data. UpdateStamina adds one stamina per five
 * minutes, up to the level's maximum. Each returns early while its base time is DateTime.MaxValue,
 * and each asks the common header to redraw after it runs its update. Caps and rates are read from
 * GameManager's master tables on every call, and the market and field facilities are looked up on
 * GameManager's current user by ids "1" and "2". The three spirit material amounts are stored in
 * the user's item list, not in this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// ユーザー自身の情報。
	/// </summary>
	[System.Serializable]
	public class UserBasicInfo
	{
		[SerializeField]
		private int m_level;					// ユーザのLv
		[SerializeField]
		private int m_blackSmithLevel;			// 鍜冶屋のLv
		[SerializeField]
		private int m_blackSmithExp;		    // 鍜冶屋の累積経験値
		[SerializeField]
		private int m_blackSmithMaxLevel;		// 現在の鍜冶屋Lvでの最大資金
		[SerializeField]
		private int m_exp;						// 経験値
		[SerializeField]
		private Dictionary<int, UserArenaInfo> m_arena; //武闘大会の情報
		[SerializeField]
		private int m_money;					// 資金
		[SerializeField]
		private DateTime m_moneyLastUpdate;		// 資金の計算元になる時間
		[SerializeField]
		private int m_provisions;				// 食料
		[SerializeField]
		private DateTime m_provisionsLastUpdate;// 食料の計算元になる時間
		[SerializeField]
		private int m_stamina;					// 体力
		[SerializeField]
		private DateTime m_staminaLastUpdate;	// 体力の計算元になる時間
		[SerializeField]
		private int m_chargedKoban;				// 課金ダイヤ
		[SerializeField]
		private int m_freeKoban;				// 無料ダイヤ
		[SerializeField]
		private int m_motivation;				// やる気
		[SerializeField]
		private int m_unopenGiftCount;			// 未開封アイテムの所持数
		[SerializeField]
		private int m_userHeroMax;							// ユーザＭＡＸ武将数
		[SerializeField]
		private int m_userEquipmentMax;							// ユーザＭＡＸ装備数
		[SerializeField]
		private string m_userComment;						// ユーザコメント
		[SerializeField]
		private int m_equipEnpuAmount;							// 装備錬腑数
		[SerializeField]
		private bool m_isAsc; //Asc実行済みか
		[SerializeField]
		private int m_unreadNewsCount;//未読ニュースの数
		[SerializeField]
		private bool m_completeResearch;//調査済み施設
		[SerializeField]
		private bool m_isKobanBuy;	//課金ダイヤ取得したか
		[SerializeField]
		private int m_additionalHeroUpperLimit;	//武将保持上限値追加
		[SerializeField]
		private int m_additionalEquipmentUpperLimit;	//装備保持上限値追加
		/// <summary>
		/// Set only by the staminaLastUpdate setter, to the new base plus five minutes. The
		/// constructor writes m_staminaLastUpdate directly, so this keeps its default value until
		/// the setter first runs. It carries no SerializeField attribute.
		/// </summary>
		private DateTime m_nextStaminaUpdate;

		public UserBasicInfo()
		{
			m_level = 1;
			m_exp = 0;
			m_money = 0;
			// DateTime.MaxValue marks a base time that has not been received yet; the money and
			// stamina updates return early on it.
			m_moneyLastUpdate = DateTime.MaxValue;
			m_chargedKoban = 0;
			m_freeKoban = 0;
			m_provisions = 0;
			m_provisionsLastUpdate = DateTime.MaxValue;
			m_stamina = 0;
			m_staminaLastUpdate = DateTime.MaxValue;
			m_blackSmithLevel = 1;
			m_blackSmithExp = 0;
			m_blackSmithMaxLevel = 0;
			m_motivation = 0;
			m_unopenGiftCount = 0;
			m_equipEnpuAmount = 0;
			m_userComment = string.Empty;
			m_isAsc = true;
			m_unreadNewsCount = 0;
			m_completeResearch = false;
			m_isKobanBuy = false;
			m_arena = new Dictionary<int, UserArenaInfo>();
			m_additionalHeroUpperLimit = 0;
			m_additionalEquipmentUpperLimit = 0;
		}

		/// <summary>
		/// サーバーから受け取ったデータを元に、ローカルで資金を計算する。
		/// </summary>
		public void UpdateFacilityMaterial()
		{
			// Without a money base time, provisions are skipped too, because they are only
			// advanced inside the money branch below.
			if(moneyLastUpdate == DateTime.MaxValue) {
				return;
			}

			DateTime now = Util.Now;
			// Now is cut to whole seconds; the base keeps the part of a minute an earlier accrual
			// left over. The difference is in fractional minutes: 90 seconds gives 1.5.
			double diffMinutes = (now.TruncSecond() - moneyLastUpdate).TotalMinutes;
			// Provisions and the header refresh also wait for this check, so a call within the
			// same second as the money base does nothing at all.
			if(diffMinutes > 0) {
				DateTime nextMoneyUpdate = now;
				if(market != null) {
					MasterFacilityInfo masterFacility = GameManager.getInstance.master.facilityInfo("1", market.level);
					if(masterFacility != null && money < masterFacility.soft_limit) {
						// Example: yield_min 10 over 1.55 minutes gives (int)15.5 = 15. If money
						// stays under the cap, the base then moves by 15 / 10 = 1.5 minutes, and
						// the leftover 0.05 minute counts on the next call.
						int addedMoney = (int)(masterFacility.yield_min * diffMinutes);
						money += addedMoney;
						// Growth only starts below soft_limit, but one step can pass it, so the
						// total is clamped: money 95, cap 100 and 15 added gives 110, which is
						// stored as 100.
						if(money > masterFacility.soft_limit) {
							money = masterFacility.soft_limit;
						}
						else if(masterFacility.yield_min > 0) {
							nextMoneyUpdate = moneyLastUpdate.AddMinutes(addedMoney / (double)masterFacility.yield_min);
						}
					}

				}
				// The base time moves to now at the cap or with no market, so time spent capped is
				// never credited later. Otherwise it moves only by the time the added amount used.
				moneyLastUpdate = nextMoneyUpdate;

				// Provisions use the same accrual as money, with facility "2" and their own base
				// time. When the field is missing, or the base is not earlier than now, the base
				// is still set to now.
				double provisionsDiffMinutes = (now.TruncSecond() - provisionsLastUpdate).TotalMinutes;
				DateTime nextProvisionsUpdate = now;
				if(field != null && provisionsDiffMinutes > 0) {
					MasterFacilityInfo masterFacility = GameManager.getInstance.master.facilityInfo("2", field.level);
					if(masterFacility != null && provisions < masterFacility.soft_limit) {
						int addedProvisions = (int)(masterFacility.yield_min * provisionsDiffMinutes);
						provisions += addedProvisions;
						if(provisions > masterFacility.soft_limit) {
							provisions = masterFacility.soft_limit;
						}
						else if(masterFacility.yield_min > 0) {
							nextProvisionsUpdate = provisionsLastUpdate.AddMinutes(addedProvisions / (double)masterFacility.yield_min);
						}
					}
				}
				provisionsLastUpdate = nextProvisionsUpdate;

				// The redraw is requested whenever money time has passed, even if neither amount
				// changed.
				UICommonHeader commonHeaders = GameManager.getInstance.UI.uiCommonHeader;
				if(commonHeaders != null)
				{
					commonHeaders.requestUpdate();
				}

			}
		}

		/// <summary>
		/// サーバーから受け取った体力の時間を元に、ローカルで体力を計算する。
		/// </summary>
		public void UpdateStamina()
		{
			if(staminaLastUpdate == DateTime.MaxValue) {
				return;
			}

			DateTime now = Util.Now;
			//5分経っていて体力が上限未満なら判定
			if(now >= m_nextStaminaUpdate && stamina < staminaMax) {
				// 両時間経過から、現在の体力を割り出す
				TimeSpan diffMinutes = now - staminaLastUpdate;
				// One stamina for each whole five minutes since the base. Base 10:00 and now 10:12
				// give 12 / 5, truncated to 2; the base moves to 10:10 and the next tick to 10:15,
				// and the spare 2 minutes carry over.
				int upCount = (int)Math.Truncate(diffMinutes.TotalMinutes / 5);
				// Stamina never rises past staminaMax here, but the base still advances by every
				// counted tick, so ticks beyond the maximum are dropped.
				stamina = Math.Min(stamina + upCount, staminaMax);
				// Assigned through the property so that m_nextStaminaUpdate moves with the base
				// and the time gate above closes until the next tick.
				staminaLastUpdate = staminaLastUpdate.AddMinutes(5 * upCount);

				UICommonHeader commonHeaders = GameManager.getInstance.UI.uiCommonHeader;
				if(commonHeaders != null)
				{
					commonHeaders.requestUpdate();
				}
			}
		}

		public TimeSpan getTimeToUpdateStamina()
		{
			// Runs the stamina update first so the next-tick time is current. When no tick is
			// pending, for example at full stamina where the base is not advanced, the difference
			// is negative and zero is returned.
			UpdateStamina();
			TimeSpan time = m_nextStaminaUpdate - Util.Now;
			if( time > TimeSpan.Zero )
			{
				return time;
			}

			return TimeSpan.Zero;
		}

		public TimeSpan getTimeToAllStaminaHeal()
		{
			UpdateStamina();
			// Full stamina needs no wait. staminaHasRate is 0 when stamina is 0 or less, so that
			// case goes on to the sum below.
			if (staminaHasRate >= 1)
			{
				return new TimeSpan(0);
			}
			// Every remaining tick except the pending one takes five minutes, and the time to the
			// pending tick is added: max 50, stamina 47 and 3 minutes to the next tick give 2 × 5
			// + 3 = 13 minutes.
			TimeSpan timeSpan = new TimeSpan(0, (staminaMax - stamina - 1) * 5, 0);
			TimeSpan timeSpan2 = getTimeToUpdateStamina();
			return timeSpan.Add(timeSpan2);
		}


		// 参照系パブリックメソッド内
		public int level
		{
			get{	return m_level;	}
			set { m_level = value; }
		}

		public int blackSmithLevel
		{
			get{	return m_blackSmithLevel;	}
			set {	m_blackSmithLevel = value;	}
		}

		public int blackSmithExp
		{
			get{	return m_blackSmithExp;	}
			set {	m_blackSmithExp = value;	}
		}

		public int blackSmithMaxLevel
		{
			get{	return m_blackSmithMaxLevel;	}
			set {	m_blackSmithMaxLevel = value;	}
		}

		public int exp
		{
			get{	return m_exp;	}
			set {	m_exp = value;	}
		}

		/// <summary>
		/// Rate and rank come from arena category 100, which arenaInfo creates on first read.
		/// </summary>
		public int arenaRate
		{
			get
			{
				return arenaInfo(100).ArenaRate;
			}
		}

		public int arenaRank
		{
			get
			{
				return arenaInfo(100).ArenaRank;
			}
		}


		/// <summary>
		/// Adds a new UserArenaInfo for a category the first time it is asked for, so reads can
		/// make m_arena grow.
		/// </summary>
		public UserArenaInfo arenaInfo(int arenaCategory)
		{
			if(!dicArenaInfo.ContainsKey(arenaCategory))
			{
				dicArenaInfo.Add(arenaCategory, new UserArenaInfo(arenaCategory));
			}

			return dicArenaInfo[arenaCategory];
		}

		public Dictionary<int, UserArenaInfo> dicArenaInfo
		{
			get { return m_arena; }
			set { m_arena = value; }
		}

		/// <summary>
		/// Looked up on GameManager's current user on every access, not taken from this object;
		/// null when that user has no facility with id "1".
		/// </summary>
		public FacilityInfo market
		{
			get{
				return GameManager.getInstance.user.userFacility("1");
			}
		}
		public int money
		{
			get{	return m_money;	}
			set {	m_money = value;	}
		}
		/// <summary>
		/// Cap for the market's current level, from master facility "1"; 0 when the master has no
		/// row for that level.
		/// </summary>
		public int moneyMax
		{
			get
			{
				MasterFacilityInfo masterFacility = GameManager.getInstance.master.facilityInfo("1", market.level);
				if(masterFacility == null) {
					return 0;
				}
				return masterFacility.soft_limit;
			}
		}
		/// <summary>
		/// Fill ratio, for example 150 of 200 gives 0.75. Returns 0 when money is 0 or less. It is
		/// not clamped, so money above the cap gives more than 1.
		/// </summary>
		public float moneyHasRate
		{
			get
			{
				if(money > 0) {
					return (float)money / moneyMax;
				}
				return 0;
			}
		}
		public DateTime moneyLastUpdate
		{
			get{ return m_moneyLastUpdate; }
			set{ m_moneyLastUpdate = value;	}
		}

		public FacilityInfo field
		{
			get{
				return GameManager.getInstance.user.userFacility("2");
			}
		}
		public int provisions
		{
			get{	return m_provisions;	}
			set {	m_provisions = value;	}
		}
		/// <summary>
		/// Same lookup as moneyMax, for facility "2" at the field's level.
		/// </summary>
		public int provisionsMax
		{
			get
			{
				MasterFacilityInfo masterFacility = GameManager.getInstance.master.facilityInfo("2", field.level);
				if(masterFacility == null) {
					return 0;
				}
				return masterFacility.soft_limit;
			}
		}
		public float provisionsHasRate
		{
			get
			{
				if(provisions > 0) {
					return (float)provisions / provisionsMax;
				}
				return 0;

			}
		}
		public DateTime provisionsLastUpdate
		{
			get{ return m_provisionsLastUpdate; }
			set{ m_provisionsLastUpdate = value;	}
		}

		public int stamina
		{
			get{	return m_stamina;	}
			set {	m_stamina = value;	}
		}
		/// <summary>
		/// Maximum stamina for the user's level, from the master user level table; 0 when that
		/// level has no row.
		/// </summary>
		public int staminaMax
		{
			get
			{
				MasterUserLevelInfo masterUserLevel = GameManager.getInstance.master.userLevelInfo(level);
				if(masterUserLevel == null) {
					return 0;
				}
				return masterUserLevel.stamina;
			}
		}
		/// <summary>
		/// Returns 0 for stamina of 0 or less. Positive stamina over a maximum of 0 gives positive
		/// infinity under float division, which getTimeToAllStaminaHeal treats as full.
		/// </summary>
		public float staminaHasRate
		{
			get
			{
				if(stamina > 0) {
					return (float)stamina / staminaMax;
				}
				return 0;
			}
		}
		public DateTime staminaLastUpdate
		{
			get{ return m_staminaLastUpdate; }
			set{
				// Every assignment, including one from server data, restarts the five-minute wait
				// from the new base.
				m_staminaLastUpdate = value;
				m_nextStaminaUpdate = m_staminaLastUpdate.AddMinutes( 5 );
			}
		}

		public int chargedKoban
		{
			get{	return m_chargedKoban;	}
			set {	m_chargedKoban = value;	}
		}
		public int freeKoban
		{
			get{	return m_freeKoban;	}
			set {	m_freeKoban = value;	}
		}
		/// <summary>
		/// Charged and free koban added together.
		/// </summary>
		public int koban
		{
			get{	return chargedKoban + freeKoban;	}
		}

		public int userHeroMax
		{	// ユーザーの武将最大所持数取得
			get { return m_userHeroMax;}
			set { m_userHeroMax = value;}
		}

		public int userEquipmentMax
		{	// ユーザーの装備最大所持数取得
			get { return m_userEquipmentMax;}
			set { m_userEquipmentMax = value;}
		}

		/// <summary>
		/// These spirit amounts live in the user's item list. The getter sums num over every item
		/// of the category and returns 0 when there are none. The setter writes the whole value to
		/// the first matching item only, or appends a new item with a fixed id when none exists.
		/// Example: with items of 3 and 4, setting 10 makes the getter return 14.
		/// </summary>
		public int userEquipReitetsuAmount
		{	// 装備錬鉄数取得
			get {

				var items = GameManager.getInstance.user.userItemInfo.itemList.Where((x) => { return x.itemCategory == ITEMCATEGORY.SPIRIT_IRON; });
				if(items.Any())
				{
					return  items.Sum((x) => { return x.num; });
				}

				return 0;
			}
			set
			{
				var items = GameManager.getInstance.user.userItemInfo.itemList.Where((x) => { return x.itemCategory == ITEMCATEGORY.SPIRIT_IRON; });
				if(items.Any())
				{
					items.FirstOrDefault().num = value;
				}
				else
				{
					var info = new ItemInfo();
					info.itemCategory = ITEMCATEGORY.SPIRIT_IRON;
					info.itemId = "60001";
					info.num = value;
					GameManager.getInstance.user.userItemInfo.itemList.Add(info);
				}
			}
		}

		/// <summary>
		/// Same item-list storage as userEquipReitetsuAmount, for SPIRIT_YARN.
		/// </summary>
		public int userEquipReishiAmount
		{	// 装備錬紙数取得
			get
			{
				var items = GameManager.getInstance.user.userItemInfo.itemList.Where((x) => { return x.itemCategory == ITEMCATEGORY.SPIRIT_YARN; });
				if(items.Any())
				{
					return  items.Sum((x) => { return x.num; });
				}

				return 0;

			}
			set
			{
				var items = GameManager.getInstance.user.userItemInfo.itemList.Where((x) => { return x.itemCategory == ITEMCATEGORY.SPIRIT_YARN; });
				if(items.Any())
				{
					items.FirstOrDefault().num = value;
				}
				else
				{
					var info = new ItemInfo();
					info.itemCategory = ITEMCATEGORY.SPIRIT_YARN;
					info.itemId = "61001";
					info.num = value;
					GameManager.getInstance.user.userItemInfo.itemList.Add(info);
				}
			}
		}

		/// <summary>
		/// Same item-list storage as userEquipReitetsuAmount, for SPIRIT_GEM.
		/// </summary>
		public int userEquipReijuAmount
		{	// 装備錬珠数取得
			get
			{
				var items = GameManager.getInstance.user.userItemInfo.itemList.Where((x) => { return x.itemCategory == ITEMCATEGORY.SPIRIT_GEM; });
				if(items.Any())
				{
					return  items.Sum((x) => { return x.num; });
				}

				return 0;
			}
			set
			{
				var items = GameManager.getInstance.user.userItemInfo.itemList.Where((x) => { return x.itemCategory == ITEMCATEGORY.SPIRIT_GEM; });
				if(items.Any())
				{
					items.FirstOrDefault().num = value;
				}
				else
				{
					var info = new ItemInfo();
					info.itemCategory = ITEMCATEGORY.SPIRIT_GEM;
					info.itemId = "62001";
					info.num = value;
					GameManager.getInstance.user.userItemInfo.itemList.Add(info);
				}
			}
		}

		/// <summary>
		/// Unlike the three spirit amounts, this is a plain field on this object.
		/// </summary>
		public int userEquipEnpuAmount
		{	// 装備錬腑数取得
			get{	return m_equipEnpuAmount;}
			set{	m_equipEnpuAmount = value;}
		}

		public string userComment
		{	// ユーザーコメント取得
			get { return m_userComment;}
			set { m_userComment = value;}
		}

		public bool isKobanBuy
		{
			get { return m_isKobanBuy; }
			set { m_isKobanBuy = value; }
		}
		public int unreadNewsCount
		{
			get { return m_unreadNewsCount; }
			set { m_unreadNewsCount = value; }
		}
		public int unopenGiftCount
		{
			get { return m_unopenGiftCount; }
			set { m_unopenGiftCount = value; }
		}
		public bool completeResearch
		{
			get { return m_completeResearch;}
			set { m_completeResearch = value;}
		}

		/// <summary>
		/// 武将保持上限値追加
		/// </summary>
		public int additionalHeroUpperLimit
		{
			get { return m_additionalHeroUpperLimit;}
			set { m_additionalHeroUpperLimit = value;}
		}

		/// <summary>
		/// 装備保持上限値追加
		/// </summary>
		public int additionalEquipmentUpperLimit
		{
			get { return m_additionalEquipmentUpperLimit;}
			set { m_additionalEquipmentUpperLimit = value;}
		}
	}
}
