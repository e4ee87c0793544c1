/*
 * Sort keys for lists, numbered 1 to 8 after NONE.
 */
namespace Lambda 
{
	public enum SORTTYPE 
	{
		NONE  = 0,
		NUM   = 1,
		GET   = 2,
		LEVEL = 3,
		RARITY = 4,
		COST = 5,
		FORCE = 6,
		OFFENSE = 7,
		NAME = 8,
	}
}
