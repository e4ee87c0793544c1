/*
 * Unit stats that can be changed: attack, defence, speed and attack speed; MAX is 5.
 */
namespace Lambda {
	public enum PARAM
	{
		NONE =  0,
		ATK  =  1,
		DEF  =  2,
		SPD  =  3,
		ATKSPD = 4,

		MAX
	};
}
