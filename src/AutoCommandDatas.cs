/*
 * Holds one episode's scripted enemy commands. Each entry becomes a TimeAction that runs Invoke at
 * its time. Invoke either sorties an enemy squad through BattleMain's play-card command or
 * switches the enemy commander.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ActionType = Lambda.AutoBattleStrategy.AutoBattleCommand.ActionType;

namespace Lambda
{
	/// <summary>
	/// 一つのエピソードの台本コマンド一覧。オフライン戦闘の開始時に時間アクションとして登録される。
	/// </summary>
	[Serializable]
	public class AutoCommandDatas
	{
		/// <summary>
		/// 台本コマンド一つ
		/// </summary>
		[Serializable]
		public class AutoCommandData
		{
			/// <summary>実行時間（戦闘開始からの秒）</summary>
			public float time;
			public ActionType actionType;
			/// <summary>敵部隊のインデックス</summary>
			public int index;
			/// <summary>出陣位置</summary>
			public Vector3 position;

			public TimeAction CreateTimeAction()
			{
				// Invoke reads the entry's fields when it fires, not when the TimeAction is
				// created.
				return new TimeAction(Invoke, time);
			}

			private void Invoke()
			{
				BattleManager bm = GameManager.getInstance.battleManager;
				// Action types other than these two pass through Invoke with no effect.
				switch (actionType)
				{
					case ActionType.Sortie:
					{
						// 台本の出陣は兵糧を使わない
						EnemyInfo enemyInfo = bm.enemyUserData.GetEnemyInfo(index);
						MasterJobInfo jobInfo = GameManager.getInstance.master.dicJobInfo[enemyInfo.jobType];
						// Each scripted sortie gets a fresh Guid string as its id, with the cost
						// from the enemy info and the delay from the job master.
						BattleMain.getInstance.SendBattleCommand_PlayCard(index, position, Guid.NewGuid().ToString(), enemyInfo.activateCost, jobInfo.activateDelay, true);
						break;
					}
					case ActionType.ChangeGeneralIndex:
					{
						// For this action, index means the new general's index, not a squad to
						// sortie.
						bm.enemyUserData.squadInfo.generalIndex = index;
						// generalActorObjID is read again from squadInfo after the index changes,
						// so both fields name the same general.
						bm.enemyUserData.generalActorObjID = bm.enemyUserData.squadInfo.GetEnemyGeneralInfo().objID;
						break;
					}
				}
			}
		}

		public string epsodeID;
		public List<AutoCommandData> commands = new List<AutoCommandData>();

		/// <summary>
		/// 総大将交代の新総大将のインデックス。交代がなければ-1。
		/// </summary>
		public int GetCommandActionInGeneralChange()
		{
			// This returns the first match in list order, not the earliest by time, and any later
			// change commands are ignored.
			for (int i = 0; i < commands.Count; i++)
			{
				if (commands[i].actionType == ActionType.ChangeGeneralIndex)
				{
					return commands[i].index;
				}
			}
			return -1;
		}
	}
}
