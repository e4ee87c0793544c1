using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// エピソードごとの敵の台本コマンド
	/// Resources/Debug_ScriptableObjects/BattleAutoCommandDatas
	/// </summary>
	[CreateAssetMenu(menuName = "Sengoku/BattleAutoCommandDatas", fileName = "BattleAutoCommandDatas")]
	public class BattleAutoCommandDatas : ScriptableObject
	{
		public List<AutoCommandDatas> autoCommandDatas = new List<AutoCommandDatas>();
	}
}
