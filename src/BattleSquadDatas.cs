/*
 * Asset data holding, for each episode ID, the fixed allied squad of characters used in that
 * episode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
	/// <summary>
	/// エピソードごとに決まっている自軍の部隊（チュートリアル、共闘）
	/// Resources/Debug_ScriptableObjects/BattleSquadDatas
	/// </summary>
	public class BattleSquadDatas : ScriptableObject
	{
		[System.Serializable]
		public class BattleSquadData
		{
			public string epsodeID;
			/// <summary>部隊の武将。先頭が総大将。</summary>
			public List<MasterCharacterInfo> squadDatas = new List<MasterCharacterInfo>();
		}

		/// <summary>
		/// One entry per episode. Within an entry, the first character in squadDatas is the
		/// commander.
		/// </summary>
		public List<BattleSquadData> allySquadDatas = new List<BattleSquadData>();
	}
}
