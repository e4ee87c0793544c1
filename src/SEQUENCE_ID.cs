/*
 * Screen jump targets; ORIGINAL and URL use 999900 and 999901, far from the 0–5 screens.
 */
namespace Lambda
{
	public enum SEQUENCE_ID
	{
		NONE = -1,

		INFO = 0,
		GACHA,
		SHOP,
		SCENARIO,
		MAP,
		BLACKSMITH,
		ORIGINAL = 999900,
		URL = 999901,
	}
}
