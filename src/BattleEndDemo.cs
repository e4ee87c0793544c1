/*
 * Builds and plays the battle-end cut-in, used for time-up and draw, through createCutIn with no
 * extra setup.
 */
using System;

namespace Lambda
{
	/// <summary>
	/// 戦闘終了の演出（時間切れ、引き分け）
	/// </summary>
	public class BattleEndDemo : BattleCutInDemo
	{
		public static BattleEndDemo create(Action createCallback, Action endCallback)
		{
			return createCutIn<BattleEndDemo>("CutIn/Prefabs/BattleEnd", createCallback, endCallback);
		}
	}
}
