/*
 * Asset that lists every episode's AutoCommandDatas, one scripted enemy command list per episode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// エピソードごとの敵の台本コマンド
	/// Resources/Debug_ScriptableObjects/BattleAutoCommandDatas
	/// </summary>
	public class BattleAutoCommandDatas : ScriptableObject
	{
		public List<AutoCommandDatas> autoCommandDatas = new List<AutoCommandDatas>();
	}
}
