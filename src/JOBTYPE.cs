/*
 * Unit job codes where the hundreds give the base class and the ones give a variant of it, so
 * ASHIGARU_STRONG (101) and ASHIGARU_BREAK (102) sit beside ASHIGARU (100). Dividing by 100 gives
 * the class number for most members.
 */
namespace Lambda
{
	public enum JOBTYPE {
		NONE                                        = 0,
		ASHIGARU                                    = 100,	//足軽
		ASHIGARU_STRONG								= 101,	//足軽（高武力）
		ASHIGARU_BREAK								= 102,	//足軽（拠点打破）
		ARCHER                                      = 200,	//弓兵
		ARCHER_STRONG								= 201,	//弓兵（高武力）
		GUNNER                                      = 300,	//鉄砲兵
		SPEAR                                       = 400,	//槍兵
		SPEAR_LONG                                  = 401,	//槍兵（リーチ高）
		RIDER                                       = 500,	//騎兵
		RIDER_ARCHER                                = 501,	//騎兵（弓）
		RIDER_GUNNER                                = 502,	//騎兵（鉄砲）
		/// <summary>
		/// RIDER_STRONG takes block 600 of its own instead of a 50x value inside the RIDER block.
		/// </summary>
		RIDER_STRONG                                = 600,	//騎兵（高武力）
		SAMURAI                                     = 700,	//侍大将
		DESTROYER                                   = 800,	//破壊兵
		CANNON                                      = 900,	//大筒兵
		NINJA                                       = 1000,	//忍者
		NINJA_BREAK			                        = 1001,	//忍者（拠点打破）
		NINJA_ASSASSIN                              = 1002,	//忍者（突撃）
		ONMYOU                                      = 1100,	//陰陽師
		ONMYOU_ATTACK                               = 1101,	//陰陽師（攻撃）
		ONMYOU_JAMMER                               = 1102,	//陰陽師（妨害）
		/// <summary>
		/// WARRIOR is 1103, inside the ONMYOU block by value.
		/// </summary>
		WARRIOR										= 1103,	//武将
		/// <summary>
		/// MAX takes the next value after WARRIOR, 1104, so a check against MAX excludes the three
		/// larger codes below.
		/// </summary>
		MAX,
		/// <summary>
		/// HITOJITI and KUNREN sit at 999900 and above, far past MAX.
		/// </summary>
		HITOJITI			                        = 999900,	//足軽（SEQ4）
		KUNREN				                        = 999901, //足軽（SEQ4）高速移動力テスト兼訓練用
		/// <summary>
		/// SHIKIGAMI is 10000, declared after MAX but larger than it.
		/// </summary>
		SHIKIGAMI                                   = 10000,	//式神
	}
}
