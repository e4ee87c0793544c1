/*
 * Buff and debuff state for a battle actor, along with its online sync form. ActorCondition keys
 * SkillContent entries by skill guid. getContentValue passes a stat value through every entry in
 * turn, and each SkillContent applies its ConditionContentBase changes for that stat and
 * calculation type while it is active by battle time. GetSyncViewData turns the active entries
 * into view data, and SetSyncViewData rebuilds entries from received data, replacing any with the
 * same guid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
	[Serializable]
	public class ActorCondition
	{
		[SerializeField]
		Dictionary<string, SkillContent> _skillCondition;
		[SerializeField]
		private bool _isInvisible = false;

		[SerializeField]
		private List<SkillContent> _D_SkillCntents = new List<SkillContent>();

		public ActorCondition(BattleActorInfo parent)
		{
			_skillCondition = new Dictionary<string, SkillContent>();
		}

		public bool IsContainsKey(string id)
		{
			return _skillCondition.ContainsKey(id);
		}

		public void addSkillContent(string id, SkillContent content)
		{
			// A repeated id replaces the old content, and the old object is removed from the
			// serialized list, so that list keeps one entry per id with the newest last.
			if (!_skillCondition.ContainsKey(id))
			{
				_skillCondition.Add(id, content);
			}
			else
			{
				var beforeSkillContent = _skillCondition[id];
				_skillCondition[id] = content;

				if (_D_SkillCntents.Contains(beforeSkillContent))
				{
					_D_SkillCntents.Remove(beforeSkillContent);
				}
			}
			_D_SkillCntents.Add(content);
		}

		public double getContentValue(double value, PARAM param, CalcuType calcuType)
		{
			double v = value;
			// Each skill feeds its result to the next in dictionary order; inactive entries return
			// the value unchanged.
			foreach (KeyValuePair<string, SkillContent> it in _skillCondition)
			{
				v = it.Value.getValue(param, v, calcuType);
			}
			return v;
		}

		public void UpdateSkillContent()
		{
		}

		/**
		 * 無敵化ゲッター.
		 */
		public bool isInvisible
		{
			get
			{
				return _isInvisible;
			}
			set
			{
				_isInvisible = value;
			}
		}

		#region
		/// <summary>
		/// 通信用SkillDataリスト作成
		/// </summary>
		public List<Lambda.Battle.ViewData.BattlePlayerOugiAffectData> GetSyncViewData()
		{

			List<Lambda.Battle.ViewData.BattlePlayerOugiAffectData> synDatas = new List<Lambda.Battle.ViewData.BattlePlayerOugiAffectData>();
			foreach (KeyValuePair<string, SkillContent> it in _skillCondition)
			{
				// Expired entries are left out, so the receiver only gets effects still running.
				if (it.Value.isActive)
				{
					synDatas.Add(it.Value.GetSyncData());
				}
			}

			return synDatas;
		}

		/// <summary>
		/// 同期用データを更新
		/// </summary>
		/// <param name="actorSyncViewData"></param>
		public bool SetSyncViewData(Lambda.Battle.ViewData.BattleViewDataPlayer_Actor actorSyncViewData, int pSyncViewDataTime)
		{
			// Returns false on null or empty data and leaves the current entries as they are.
			if (actorSyncViewData.ougiAffectDatas == null || actorSyncViewData.ougiAffectDatas.Length == 0) return false;

			foreach (Lambda.Battle.ViewData.BattlePlayerOugiAffectData update in actorSyncViewData.ougiAffectDatas)
			{
				var skillGuid = update.skillGuid;
				// The skill data is looked up again from the skill ID; only guid, ID, start time
				// and contents come from the received data.
				var battleSkillInfo = BattleSkillInfo.createBattleSkillInfo(update.skillID);
				// The rebuilt content takes the stat changes the sender's content held.
				SkillContent skillContent = new SkillContent(skillGuid, battleSkillInfo, update.affecttedStartTime);
				foreach (ConditionContentBase content in update.contentsRef)
				{
					skillContent.AddContent(content);
				}
				addSkillContent(skillGuid, skillContent);
			}

			Debug.Log("synDatas.Count = " + actorSyncViewData.ougiAffectDatas.Length);

			return true;
		}
		#endregion
	}

	[Serializable]
	public class SkillContent
	{
		[SerializeField]
		string _uniqueID;
		Dictionary<PARAM, List<ConditionContentBase>> _contents;
		[SerializeField]
		private BattleSkillInfo _skillInfo;
		[SerializeField]
		private int _startBattleTime;
		[SerializeField]
		private List<ConditionContentBase> _D_contents = new List<ConditionContentBase>();

		public SkillContent(string id, BattleSkillInfo skillInfo, int pBattleTimeMillSeconds)
		{
			_uniqueID = id;
			_skillInfo = skillInfo;
			_contents = new Dictionary<PARAM, List<ConditionContentBase>>();
			_startBattleTime = pBattleTimeMillSeconds;
		}


		public void AddContent(BattleSkillDetaiInfo detailInfo)
		{
			AddContent(new ConditionContentBase(detailInfo));
		}

		public void AddContent(ConditionContentBase content)
		{
			if (_contents.ContainsKey(content.param))
			{
				_contents[content.param].Add(content);
			}
			else
			{
				// Contents are grouped by stat, and within a stat they keep the order in which
				// they were added.
				_contents.Add(content.param, new List<ConditionContentBase> { content });
			}
			_D_contents.Add(content);
		}

		public double getValue(PARAM param, double v, CalcuType calcuType)
		{
			if (!isActive)
				return v;

			if (_contents.ContainsKey(param))
			{
				for (int i = 0; i < _contents[param].Count; i++)
				{
					// Only contents of the requested calculation type are applied, so one call
					// applies either fixed or rate changes; for example, 100 with Fixed +20 and -5
					// gives 115.
					if (calcuType == _contents[param][i].calcuType)
					{
						v = _contents[param][i].getValue(v);
					}
				}
			}
			return v;
		}

		public bool isActive
		{
			get
			{
				// A view time of 0 or less makes every content inactive. Otherwise the effect
				// lasts stayTime seconds, or enchantTime when stayTime is 0: started at 10000 ms
				// with 5 s, it is active up to and including 15000 ms.
				if (BattleMain.timeLastViewUpdate_MillSeconds > 0)
				{
					if (_skillInfo.stayTime == 0.0f)
					{
						return (_startBattleTime + (int)(_skillInfo.enchantTime * 1000)) >= BattleMain.timeLastViewUpdate_MillSeconds;
					}
					else
					{
						return (_startBattleTime + (int)(_skillInfo.stayTime * 1000)) >= BattleMain.timeLastViewUpdate_MillSeconds;
					}
				}

				return false;
			}
		}

		public Lambda.Battle.ViewData.BattlePlayerOugiAffectData GetSyncData()
		{
			List<ConditionContentBase> contentList = new List<ConditionContentBase>();

			foreach (var itemList in _contents.Values)
			{
				if (itemList != null && itemList.Count > 0)
				{
					// All stats' lists are flattened into one array; the receiver regroups them by
					// param through AddContent.
					contentList.AddRange(itemList.ToArray());
				}
			}

			Lambda.Battle.ViewData.BattlePlayerOugiAffectData update = new Lambda.Battle.ViewData.BattlePlayerOugiAffectData(_uniqueID, _startBattleTime);
			update.contentsRef = contentList.ToArray();
			update.skillID = _skillInfo.skillID;
			update.skillGuid = _uniqueID;
			update.affecttedStartTime = _startBattleTime;

			return update;
		}
	}

	[Serializable]
	public class ConditionContentBase
	{
		[SerializeField]
		private string _exSkillID;     //解錠可能なスキルID
		[SerializeField]
		private PARAM _param;         //対象のパラメータ
		[SerializeField]
		private CalcuType _calcuType;      //計算方法
		[SerializeField]
		private double _calcuValue1;       //計算値
		[SerializeField]
		private double _calcuValue2;       //計算値
		[SerializeField]
		private double _calcuValue3;       //計算値

		public ConditionContentBase(BattleSkillDetaiInfo dInfo)
		{
			_param = SkillManager.getKind(dInfo.skillKind);
			_exSkillID = dInfo.skillEffectID;
			_calcuType = dInfo.calcType;
			// Addition and Subtraction become Fixed with a signed value; Multiplication and
			// division become NonFixed factors of 1 plus or minus value1/1000, so a quotient of
			// 0.2 gives 1.2 or 0.8. Any other type keeps its calcType with a value1 of 0.
			switch (dInfo.calcType)
			{
				case CalcuType.Addition:
					//「固定加算」はゲームだとパラメータが低すぎると値が入らない
					//回りくどいけど、ここで「減算」の時と同じタイプに変換
					_calcuType = CalcuType.Fixed;
					_calcuValue1 = dInfo.value1;
					break;
				case CalcuType.Subtraction:
					_calcuType = CalcuType.Fixed;
					_calcuValue1 = -dInfo.value1;
					break;
				case CalcuType.Multiplication:
					_calcuType = CalcuType.NonFixed;
					_calcuValue1 = 1 + dInfo.value1 / 1000;

					break;
				case CalcuType.division:
					_calcuType = CalcuType.NonFixed;
					_calcuValue1 = 1 - dInfo.value1 / 1000;
					break;
			}
			_calcuValue2 = dInfo.value2;
			_calcuValue3 = dInfo.value3;
		}

		public string exSkillID
		{
			get { return _exSkillID; }
		}
		public PARAM param
		{
			get { return _param; }
		}
		public CalcuType calcuType
		{
			get { return _calcuType; }
		}
		public double calcuValue1
		{
			get { return _calcuValue1; }
		}
		public double calcuValue2
		{
			get { return _calcuValue2; }
		}
		public double calcuValue3
		{
			get { return _calcuValue3; }
		}

		public virtual double getValue(double v)
		{
			if (calcuType == CalcuType.Fixed)
			{
				v += calcuValue1;
			}
			else if (calcuType == CalcuType.NonFixed)
			{
				// A zero factor or zero input returns 0; otherwise 100 with a factor of 1.2 gives
				// 120. A Fixed value of -30 turns 100 into 70, and any other type returns v
				// unchanged.
				if (calcuValue1 == 0 || v == 0)
				{
					return 0;
				}
				v *= calcuValue1;
			}
			return v;
		}

		public virtual bool isMatchParam(PARAM p, CalcuType c)
		{
			// True only when both the stat and the converted calculation type match.
			return p == param && c == calcuType;
		}
		public void CloneData()
		{
		}
	}
}
