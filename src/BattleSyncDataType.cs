/*
 * Tags for battle synchronisation data, one hundred-block per object kind: units at 100, castles
 * at 200, forts at 300, bullets at 400, special moves at 500, user input at 901 and up, and a
 * separate 9999 code. Within a block each value is the block base plus one per field, with the All
 * member at the base itself.
 */
namespace Lambda
{
	public enum BattleSyncDataType
	{
		Unit_All   = 100,
		Unit_AnimState,
		Unit_Pos,
		Unit_Rot,
		Unit_Spd,

		Unit_HP,
		Unit_Atk,
		Unit_AtkSpd,

		Unit_AtkTarget,
		Unit_TargetPos,

		Castle_All = 200,
		Castle_AnimState,
		Castle_HP,
		Castle_Atk,
		Castle_AtkSpd,
		Castle_AtkTarget,

		Fort_All = 300,
		Fort_AnimState,
		/// <summary>
		/// Fort_HP takes the value of Fort_AnimState (301), so the next member, Fort_Atk, is 302
		/// and Fort_AtkTarget ends at 304.
		/// </summary>
		Fort_HP = Fort_AnimState,
		Fort_Atk,
		Fort_AtkSpd,
		Fort_AtkTarget,

		Bullet_All = 400,
		Bullet_AnimState,
		Bullet_Pos,
		Bullet_HP,
		Bullet_Atk,
		Bullet_AtkSpd,
		Bullet_AtkTarget,

		Ougi_All = 500,
		Ougi_AnimState,

		UserInputUse_Card  = 901,	//カード攻め入力した
		UserInputUse_Ougi,			//奥義入力した

		photonRPC = 9999
	}
}
