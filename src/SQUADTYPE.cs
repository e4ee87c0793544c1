//部隊枠タイプ
//プレイヤー　敵
namespace Lambda
{
	public enum SQUADTYPE
	{
		/// <summary>
		/// HERO is 0, so default(SQUADTYPE) is HERO, not NONE (2).
		/// </summary>
		HERO = 0,
		ENEMY,
		NONE,
		MAX,
	}
}
