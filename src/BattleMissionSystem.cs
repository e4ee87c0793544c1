/*
 * Counts battle events per trigger and later evaluates mission conditions defined in master data.
 * OnTrigger increments a per-trigger counter and Init clears all counts. CheckMissions looks up
 * each mission ID and hands it to CheckMission, which compares a counter or a battle-manager value
 * against missionValue1 parsed as an int.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lambda {
	public class BattleMissionSystem
	{
		#region Fields


		public enum Trigger
		{
			None = 0,
			OugiPlay, //(奥義発動:value1回)
			WinTime, //(:value1秒未満で勝つ)
			EnemyFortBreak, //(:敵砦 value1回数攻略）
			AllyFortBreak, //(:味方砦 value1回数被破）
			DeckCostSmall, //(:合計コスト value1以下）
			DeckCostLarge, //(:合計コスト value1以上）
			DeckFixHero, //(:制約武将指定部隊）
			TargetEnemyBreak, //(:編成指定) MasterData未実装
			TargetHeroIsAlive, //(:編成指定) MasterData未実装
			Max
		}

		/// <summary>
		/// ミッションの分類
		/// </summary>
		public enum MisionCategory
		{
			Preparation,		// 出撃前（編成）
			InBattle,			// 戦闘中
			ExternalCondition,	// 戦闘外の条件
		}

		[SerializeField]
		Dictionary<Trigger, int> _triggerCount;

		#endregion // Fields


		#region Methods

		public BattleMissionSystem() {
			_triggerCount = new Dictionary<Trigger, int>();
		}

		public void Init()
		{
			_triggerCount.Clear();
		}

		public void OnTrigger(Trigger trigger)
		{
			// The first occurrence of a trigger adds it with count 1; later calls increment it.
			if(!_triggerCount.ContainsKey(trigger)) {
				_triggerCount.Add(trigger, 1);
			}
			else {
				_triggerCount[trigger]++;
			}
		}

		public bool[] CheckMissions(int[] missionIDs)
		{
			bool[] ret = new bool[missionIDs.Length];
			for (int i = 0; i < missionIDs.Length; i++)
			{
				MasterMissionInfo missionInfo = GameManager.getInstance.master.GetMissionInfo(missionIDs[i]);
				if (missionInfo != null)
				{
					ret[i] = CheckMission(missionInfo);
				}
				else
				{
					// Unknown mission IDs count as failed, keeping the result array aligned with
					// the input.
					ret[i] = false;
				}
			}

			return ret;
		}

		public bool CheckMission(MasterMissionInfo info) {
			switch((Trigger)info.trigger)
			{
			case Trigger.OugiPlay:
				// missionValue1 goes through int.Parse, so non-numeric text throws
				// FormatException.
				return IntComparison (false, GetTriggerCount( Trigger.OugiPlay ), int.Parse (info.missionValue1));
			case Trigger.WinTime:
				// Needs both a time count at or under the target and a win.
				return IntComparison (true, GameManager.getInstance.battleManager.battleTimeManager.timeCount, int.Parse (info.missionValue1) )
					&& GameManager.getInstance.battleManager.resultType == BattleManager.ResultType.Win;
			case Trigger.EnemyFortBreak:
				return IntComparison (false, GetTriggerCount (Trigger.EnemyFortBreak), int.Parse (info.missionValue1));
			case Trigger.AllyFortBreak:
				return IntComparison(true, GetTriggerCount (Trigger.AllyFortBreak), int.Parse (info.missionValue1));
			case Trigger.DeckCostSmall:
				return IntComparison (true, (int)GameManager.getInstance.battleManager.allyUserData.squadInfo.GetCostAverage (), int.Parse (info.missionValue1));
			case Trigger.DeckCostLarge:
				return IntComparison (false, (int)GameManager.getInstance.battleManager.allyUserData.squadInfo.GetCostAverage (), int.Parse (info.missionValue1));
			case Trigger.DeckFixHero:
				return GameManager.getInstance.battleManager.allyUserData.squadInfo.DeckInFixedHero ( info.missionValue1 );
			case Trigger.TargetEnemyBreak:
			case Trigger.TargetHeroIsAlive:
				// These two triggers always report false.
				break;
			}
			return false;
		}

		public int GetTriggerCount(Trigger trigger)
		{
			if(!_triggerCount.ContainsKey(trigger))
			{
				return 0;
			}
			return _triggerCount [trigger];
		}

		public bool IntComparison(bool isSmall, int value, int target)
		{
			// isSmall true tests value <= target, false tests value >= target, both inclusive; a
			// count of 3 against a target of 3 passes either way.
			return isSmall ? (value <= target) : (target <= value);
		}

		#endregion // methods
	}
}
