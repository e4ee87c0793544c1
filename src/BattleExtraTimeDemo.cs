/*
 * Builds and plays the extra-time (sudden death) cut-in through createCutIn with no extra setup.
 */
using System;

namespace Lambda
{
	/// <summary>
	/// 延長戦（サドンデス）開始の演出
	/// </summary>
	public class BattleExtraTimeDemo : BattleCutInDemo
	{
		public static BattleExtraTimeDemo create(Action createCallback, Action endCallback)
		{
			return createCutIn<BattleExtraTimeDemo>("CutIn/Prefabs/BattleExtraTime", createCallback, endCallback);
		}
	}
}
