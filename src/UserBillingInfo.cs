/*
 * Keeps a month-to-date purchase total and the chosen age segment, stored through
 * PlayerPrefsController under the key "USERBILLING". The constructor copies a saved instance if
 * one exists, or starts fresh and saves it. canBuyItemByAmountLimit checks a price against the
 * segment's monthly limit, and buyItem records the purchase; both use sumMonthAmount's monthly
 * reset.
 */
using System;
using UnityEngine;

namespace Lambda {
	[System.Serializable]
	public class UserBillingInfo {

		private DateTime m_lastBuyTime;
		private SelectAge.AgeSegment? m_selectedAgeSegment;
		private int m_MTDAmount;

		public UserBillingInfo() {
			UserBillingInfo info = load();

			if (info != null) {
				m_lastBuyTime = info.m_lastBuyTime;
				m_selectedAgeSegment = info.m_selectedAgeSegment;
				m_MTDAmount = info.m_MTDAmount;
			} else {
				m_lastBuyTime = Util.Now;
				m_selectedAgeSegment = null;
				m_MTDAmount = 0;
				save();
			}
		}

		public bool isAgeSelected() {
			return m_selectedAgeSegment.HasValue;
		}

		/// <summary>
		/// Checks the total after this purchase. Under15 must stay under 5000 and Between16to19
		/// under 30000; Over20 has no limit, and no selected segment returns false. Example:
		/// Under15 with 4000 spent and a 1200 price gives 5200, so the purchase is refused.
		/// </summary>
		public bool canBuyItemByAmountLimit(BuyKobanData item, DateTime now) {
			if (!isAgeSelected()) {
				return false;
			}

			if (m_selectedAgeSegment.Value == SelectAge.AgeSegment.Over20) {
				return true;
			}

			int itemPrice = item.price;
			if (item.isBargain(now)) {
				itemPrice = item.bargainPrice;
			}

			switch(m_selectedAgeSegment.Value) {
				case SelectAge.AgeSegment.Under15:
					return sumMonthAmount(itemPrice, now) < 5000;
				case SelectAge.AgeSegment.Between16to19:
					return sumMonthAmount(itemPrice, now) < 30000;
				default:
					return false;
			}
		}

		public void buyItem(BuyKobanData item, DateTime now) {
			int itemPrice = item.price;
			if (item.isBargain(now)) {
				itemPrice = item.bargainPrice;
			}

			m_MTDAmount = sumMonthAmount(itemPrice, now);
			m_lastBuyTime = now;
			save();
		}

		public bool selectAgeSegment(SelectAge.AgeSegment segment) {
			m_selectedAgeSegment = segment;
			return save();
		}

		private int sumMonthAmount(int price, DateTime now) {
			if (isNextMonthFromLastBuyDate(now)) {
				return price;
			}

			return m_MTDAmount + price;
		}

		/// <summary>
		/// The total restarts once now reaches one month after the last purchase, passed through
		/// TruncDay. AddMonths takes the last day of a shorter month, so January 31 becomes
		/// February 28 or 29.
		/// </summary>
		private bool isNextMonthFromLastBuyDate(DateTime now) {
			DateTime nextMonthAtLastBuy = m_lastBuyTime.AddMonths(1).TruncDay();
			return (nextMonthAtLastBuy <= now);
		}

		private UserBillingInfo load() {
			return PlayerPrefsController.load<UserBillingInfo>("USERBILLING");
		}

		private bool save() {
			return PlayerPrefsController.save<UserBillingInfo>("USERBILLING", this);
		}

		public SelectAge.AgeSegment? selectedAgeSegment {
			get {
				return m_selectedAgeSegment;
			}
		}
	}
}
