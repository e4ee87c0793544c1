/*
 * Holds fields common to shop products, such as price, display priority, purchase cap and names,
 * along with optional time windows for bargain, recommendation and sale. Each window check treats
 * the start as inclusive and the end as exclusive.
 */
using System;
using Lambda.Net;

namespace Lambda
{
	public class ShopItemBase : DataInfoBase
	{
		int m_price;
		int m_dispPriority;
		/// <summary>
		/// Remaining purchases; it is checked and decremented only when limitNum is zero or more.
		/// </summary>
		int m_canBuyNum;
		int m_limitNum;
		string m_name;
		string m_desc;
		DateTime? m_bargainFrom;
		DateTime? m_bargainTo;
		int m_bargainPrice;
		DateTime? m_recommendFrom;
		DateTime? m_recommendTo;
		DateTime? m_startTime;
		DateTime? m_endTime;

		public int price
		{
			set { m_price = value; }
			get { return m_price; }
		}

		public int dispPriority
		{
			set { m_dispPriority = value; }
			get { return m_dispPriority; }
		}
		
		public int limitNum
		{
			set { m_limitNum = value; }
			get { return m_limitNum; }
		}

		public int canBuyNum
		{
			set { m_canBuyNum = value; }
			get { return m_canBuyNum; }
		}

		public string name
		{
			set { m_name = value; }
			get { return m_name; }
		}

		public string desc
		{
			set { m_desc = value; }
			get { return m_desc; }
		}

		public DateTime? bargainFrom
		{
			set { m_bargainFrom = value; }
			get { return m_bargainFrom; }
		}

		public DateTime? bargainTo
		{
			set { m_bargainTo = value; }
			get { return m_bargainTo; }
		}

		public int bargainPrice
		{
			set { m_bargainPrice = value; }
			get { return m_bargainPrice; }
		}

		public DateTime? recommendFrom
		{
			set { m_recommendFrom = value; }
			get { return m_recommendFrom; }
		}

		public DateTime? recommendTo
		{
			set { m_recommendTo = value; }
			get { return m_recommendTo; }
		}

		public DateTime? startTime
		{
			set { m_startTime = value; }
			get { return m_startTime; }
		}

		public DateTime? endTime
		{
			set { m_endTime = value; }
			get { return m_endTime; }
		}

		public bool isBargain(DateTime now)
		{
			// Both ends must be set; a window from 10:00 to 12:00 includes 10:00 but not 12:00.
			return bargainFrom.HasValue && bargainTo.HasValue && bargainFrom.Value <= now && now < bargainTo.Value;
		}

		public bool isRecommend(DateTime now)
		{
			return recommendFrom.HasValue && recommendTo.HasValue && recommendFrom.Value <= now && now < recommendTo.Value;
		}

		public bool isSaleTime(DateTime now)
		{
			// Unlike the other checks, a missing start or end leaves that side open, so an item
			// with neither set is always on sale.
			return (!startTime.HasValue || startTime.Value <= now) && (!endTime.HasValue || now < endTime.Value);
		}
	}
}
