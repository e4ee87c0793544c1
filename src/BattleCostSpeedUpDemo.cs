/*
 * Builds and plays the 60-seconds-left cost speed-up cut-in through createCutIn, with no extra
 * setup.
 */
using System;

namespace Lambda
{
	/// <summary>
	/// 兵糧の回復が速くなる（残り60秒）演出
	/// </summary>
	public class BattleCostSpeedUpDemo : BattleCutInDemo
	{
		public static BattleCostSpeedUpDemo create(Action createCallback, Action endCallback)
		{
			return createCutIn<BattleCostSpeedUpDemo>("CutIn/Prefabs/BattleCostSpeedUp", createCallback, endCallback);
		}
	}
}
