/*
 * Spawns the battle start cut-in from its prefab and passes the create and end callbacks straight
 * through.
 */
using System;

namespace Lambda
{
	/// <summary>
	/// 戦闘開始の演出
	/// </summary>
	public class BattleStartDemo : BattleCutInDemo
	{
		public static BattleStartDemo create(Action createCallback, Action endCallback)
		{
			return createCutIn<BattleStartDemo>("CutIn/Prefabs/BattleStart", createCallback, endCallback);
		}
	}
}
