/*
 * Battle outcomes; DRAW has no explicit value and follows LOSE as 3.
 */
namespace Lambda
{
	public enum BATTLERESULT
	{
		NONE = 0,
		WIN = 1,
		LOSE = 2,
		DRAW,
	}
}
