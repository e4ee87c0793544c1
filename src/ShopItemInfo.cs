using System;
using System.Linq;

namespace Lambda
{
	/// <summary>
	/// One item of the event, koban or money shop, as GetShopItem sends it, with its rules: unlock
	/// condition, currency check and periodic restock.
	/// </summary>
	public class ShopItemInfo : ShopItemBase
	{
		public enum SHOPID
		{
			EVENT = 0,
			KOBAN = 1,
			MONEY = 2,
		}

		public enum CURRENCYITEMID
		{
			KOBAN = 0,
			MONEY = 1,
		}

		/// <summary>
		/// When the purchase count is restored: never, at midnight, on Monday at midnight, or on the
		/// first of the month.
		/// </summary>
		public enum RESETTYPE
		{
			NONE = 0,
			DAY = 1,
			WEEK = 2,
			MONTH = 3,
		}

		/// <summary>
		/// ROUND: sold once the user has cleared unlockValue story episodes.
		/// </summary>
		public enum UNLOCKTYPE
		{
			NONE = 0,
			ROUND = 1,
		}

		public string shopItemId;
		public SHOPID shopId;
		public string itemId;
		public ITEMCATEGORY itemCategory;
		public int num;
		public CURRENCYITEMID currencyItemId;
		public RESETTYPE resetType;
		public UNLOCKTYPE unlockType;
		public int unlockValue;
		public bool dateDispFlg;
		public bool noviceFlg;

		DateTime? m_nextRestockTime;

		public bool isUnlock()
		{
			switch (unlockType)
			{
				case UNLOCKTYPE.ROUND:
					return GameManager.getInstance.user.userStoryList.Count(story => story.isClear) >= unlockValue;
				default:
					return true;
			}
		}

		public string unlockRequirementText()
		{
			switch (unlockType)
			{
				case UNLOCKTYPE.ROUND:
					return string.Format("{0}話クリアで解放", unlockValue);
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Whether the user has the koban or money for buyCount items, at the bargain price while
		/// the bargain runs.
		/// </summary>
		public bool isEnoughCurrency(int buyCount)
		{
			int unitPrice = isBargain(Util.Now) ? bargainPrice : price;
			UserGameInfo user = GameManager.getInstance.user;
			int have = currencyItemId == CURRENCYITEMID.KOBAN ? user.koban : user.money;
			return have >= unitPrice * buyCount;
		}

		/// <summary>
		/// True once the restock time set by setNextRestockTime has come.
		/// </summary>
		public bool requestRestock(DateTime now)
		{
			return m_nextRestockTime.HasValue && m_nextRestockTime.Value <= now;
		}

		/// <summary>
		/// Sets the next restock from now by resetType: next midnight, next Monday midnight, or the
		/// first of next month.
		/// </summary>
		public void setNextRestockTime()
		{
			DateTime today = Util.Now.TruncDay();
			switch (resetType)
			{
				case RESETTYPE.DAY:
					m_nextRestockTime = today.AddDays(1);
					break;
				case RESETTYPE.WEEK:
					int days = ((int)DayOfWeek.Monday - (int)today.DayOfWeek + 7) % 7;
					m_nextRestockTime = today.AddDays(days == 0 ? 7 : days);
					break;
				case RESETTYPE.MONTH:
					m_nextRestockTime = today.AddDays(1 - today.Day).AddMonths(1);
					break;
				default:
					m_nextRestockTime = null;
					break;
			}
		}
	}
}
