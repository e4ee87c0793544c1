/*
 * Attack categories for soldiers and shooters; MAX follows SHOOTER and so is 3.
 */
namespace Lambda 
{
	public enum ATTACKTYPE
	{
		NONE = 0,
		SOLDIER = 1,                                                    //兵科
		SHOOTER = 2,                                                    //銃兵

		MAX,
	}
}
