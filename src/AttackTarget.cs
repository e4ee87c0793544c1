/*
 * Codes for how an attack hits and which actors it picks; the gaps between values keep room for
 * related members.
 */
namespace Lambda
{
	public enum AttackHitType
	{
		NONE = 0,
		NORMAL = 1,
		RANGE = 10,
		OWNERCENTER = 80,

		MAX
	}

	public enum AttackTargetType
	{
		NONE = 0,
		NEARACTOR = 1,

		UNITMAIN = 10,
		UNITONLY = 11,

		BUILDMAIN = 20,
		BUILDONLY = 21,

		MAX
	}
}
