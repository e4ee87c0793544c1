/*
 * Shows each squad hero's icon, level and experience and friendship bars as they stand once a
 * given episode's rewards are added. SetInit takes heroes from master battle squad data when the
 * battle is offline and that data exists, otherwise from the user's selected squad, then fills one
 * UnitIconObjects slot per hero by index. PlayAnim_UnitExp marks all eight completion flags done
 * and calls its callback at once, and animEndWait polls those flags each frame, or cancels every
 * gauge and stops when animCancelFlag is set.
 */
using Lambda;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Lambda
{
	public class UIStoryBattleResultUnitView : MonoBehaviour
	{
		/// <summary>
		/// One slot per hero; slot i shows the hero at index i of _heroInfos.
		/// </summary>
		[Serializable]
		public struct UnitIconObjects
		{
			public GameObject iconPoint;
			public Image expBarImage;
			public Image friendshipBarImage;
			public AnimationGauge expAnimImage;
			public AnimationGauge friendshipAnimImage;
			public TextMeshProUGUI nowLevelText;
		}

		[SerializeField]
		private GameObject _heroIconPref;
		/// <summary>
		/// Needs at least as many entries as heroes, since SetInit indexes it by hero position.
		/// </summary>
		[SerializeField]
		private UnitIconObjects[] _unitIconObjects;
		[SerializeField]
		private List<HeroInfo> _heroInfos;
		// アニメーションを強制的にスキップするか
		[SerializeField]
		private bool _animCancelFlag;

		[SerializeField]
		private float _unitExpBarSize = 74f;
		[SerializeField]
		private float _unitFriendshipBarSize = 74f;

		/// <summary>
		/// Eight flags each; animEndWait checks indices 0 to 7.
		/// </summary>
		private bool[] expEnds = new bool[8];
		private bool[] friendEnds = new bool[8];

		public void SetInit(String episodeID)
		{
			_heroInfos = new List<HeroInfo>();
			SquadInfo tempSquad = null;
			BattleSquadDatas.BattleSquadData tempBattleSquad = null;
			if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE)
			{
				string bSEpisode = GameManager.getInstance.battleManager.nowBattleEpisodeID;
				tempBattleSquad = GameManager.getInstance.scriptable.GetBattleSquadData(bSEpisode);
			}

			// オフライン戦闘用
			if (tempBattleSquad != null)
			{
				tempSquad = SquadInfo.createHeroSquadInfo();
				for (int i = 0; i < tempBattleSquad.squadDatas.Count; i++)
				{
					HeroInfo heroInfo = new HeroInfo();
					// Offline heroes are built from master data rather than from the user's own
					// hero list.
					heroInfo.updateHeroInfoByMaster(tempBattleSquad.squadDatas[i]);
					_heroInfos.Add(heroInfo);
				}
			}
			// オンライン戦闘用
			else
			{
				tempSquad = GameManager.getInstance.user.userSquadInfo.getSelectSquad();
				for (int i = 0; i < tempSquad.heros.Count; i++)
				{
					HeroInfo heroInfo = tempSquad.getHeroInfo(i);
					// Empty squad positions are skipped, so slots follow the order of the
					// remaining heroes, not their squad positions.
					if (heroInfo == null)
					{
						continue;
					}
					_heroInfos.Add(heroInfo);
				}
			}

			for (int i = 0; i < _heroInfos.Count; i++)
			{
				int num = i;
				HeroInfo info = _heroInfos[num];
				GameObject heroIconObj = GameObject.Instantiate(_heroIconPref);
				heroIconObj.transform.SetParent(_unitIconObjects[i].iconPoint.transform, false);
				heroIconObj.transform.localPosition = new Vector3(0, 0, 0);
				UIHeroIcon heroIcon = heroIconObj.GetComponent<UIHeroIcon>();
				// The delegate lets the loader check the icon still exists before applying the
				// image.
				heroIcon.LoadSetIconImage(info.characterID, info.isAwaken, () =>
				{
					return (heroIcon != null);
				});
				heroIcon.enableButton(false);
				heroIcon.SetActive_SelectFrame(false);
				heroIcon.SetActive_CostIcon(false);
				heroIcon.SetActive_JobIcon(false);
				// The level is shown in the slot's own text instead of on the icon.
				heroIcon.SetLevelText(string.Empty);
				_unitIconObjects[num].nowLevelText.text = "LV" + info.level.ToString();
				MasterAdvEpisodeInfo episodeInfo = GameManager.getInstance.master.AdvEpisodeInfo(episodeID);
				// With no episode info the method returns here, leaving this hero's bars untouched
				// and later heroes without icons.
				if (episodeInfo == null) return;

				int heroExp = episodeInfo.hero_exp;
				int heroFriendship = episodeInfo.kizuna_exp;

				// For example, nowExp 120 plus hero_exp 50 looks up the level for 170 total
				// experience.
				int totalEpExp = _heroInfos[num].nowExp + heroExp;
				var levelInfo = _heroInfos[num].getLevelInfoFromExp(totalEpExp);
				var exp = levelInfo.in_level_exp;
				var expMax = levelInfo.in_level_exp_max;
				// The bar width is scaled by progress within the level: 30 of 120 gives 0.25, a
				// quarter of the bar's current width, so the bar must start at full width.
				float expBarRatio = (float)exp / (float)expMax;
				// A zero maximum gives infinity or NaN, which leaves an empty bar.
				if (float.IsInfinity(expBarRatio) || float.IsNaN(expBarRatio))
				{
					expBarRatio = 0f;
				}

				Vector2 expSize = _unitIconObjects[num].expBarImage.rectTransform.sizeDelta;
				_unitIconObjects[num].expBarImage.rectTransform.sizeDelta = new Vector2(expSize.x * expBarRatio, expSize.y);
				_unitIconObjects[num].nowLevelText.text = "LV" + levelInfo.level.ToString();

				// Same steps as experience: current friendship plus the episode's kizuna_exp, then
				// the ratio within that level.
				int totalKizunaExp = _heroInfos[num].friendshipExp + heroFriendship;
				var friendInfo = _heroInfos[num].getFriendshipLevelInfoFromExp(totalKizunaExp);
				var friend = friendInfo.in_level_exp;
				var friendMax = friendInfo.in_level_exp_max;
				float friendBarRatio = (float)friend / (float)friendMax;
				if (float.IsInfinity(friendBarRatio) || float.IsNaN(friendBarRatio))
				{
					friendBarRatio = 0f;
				}
				Vector2 friendshipSize = _unitIconObjects[num].friendshipBarImage.rectTransform.sizeDelta;
				_unitIconObjects[num].friendshipBarImage.rectTransform.sizeDelta = new Vector2(friendshipSize.x * friendBarRatio, friendshipSize.y);
			}
		}

		public bool animCancelFlag
		{
			get { return _animCancelFlag; }
			set { _animCancelFlag = value; }
		}

		public void PlayAnim_UnitExp(int addExp, int addFriend, Action endCallBack)
		{
			for (int i = 0; i < expEnds.Length; i++)
			{
				expEnds[i] = true;
				friendEnds[i] = true;
			}
			// Called at once; a null callback throws.
			endCallBack();
		}

		public IEnumerator animEndWait() {
			bool end = false;
			while (!end)
			{
				// Cancel stops every slot's gauges, including slots with no hero.
				if (animCancelFlag)
				{
					for (int i = 0; i < _unitIconObjects.Length; i++)
					{
						_unitIconObjects[i].expAnimImage.cancel();
						_unitIconObjects[i].friendshipAnimImage.cancel();
					}
					yield break;
				}

				end = true;
				// PlayAnim_UnitExp sets these flags to true; until then, without the cancel flag,
				// this loop keeps waiting.
				for (int i = 0; i < 8; i++)
				{
					if (!expEnds[i] || !friendEnds[i])
					{
						end = false;
						break;
					}
				}
				// Checks once per frame.
				yield return null;
			}
			yield break;
		}
	}
}
