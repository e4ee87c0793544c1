/*
 * Holds one purchasable koban product on top of the shared shop fields in ShopItemBase: the shop
 * and store product IDs, the icon ID and the two currency amounts. BuyKobanConfirm reads
 * IABProductID when it starts the store purchase.
 */
using Lambda.Net;

namespace Lambda
{
	public class BuyKobanData : ShopItemBase
	{
		string m_shopProductID;
		string m_name;
		string m_desc;
		int m_diaValue;
		int m_freeDiaValue;
		string m_iconID;
		string m_IAPProductID;
		string m_IABProductID;

		public string shopProductID
		{
			set { m_shopProductID = value; }
			get { return m_shopProductID; }
		}

		public int diaValue
		{
			set { m_diaValue = value; }
			get { return m_diaValue; }
		}

		public int freeDiaValue
		{
			set { m_freeDiaValue = value; }
			get { return m_freeDiaValue; }
		}
		
		public string iconID
		{
			set { m_iconID = value; }
			get { return m_iconID; }
		}

		public string IAPProductID
		{
			set { m_IAPProductID = value; }
			get { return m_IAPProductID; }
		}
		
		public string IABProductID
		{
			set { m_IABProductID = value; }
			get { return m_IABProductID; }
		}
	}
}
