/*
 * Shows the result popup after a present: the hero's cut-in, the friendship gauge for its current
 * exp, the level before and after, and a close button. create instantiates the prefab. initialize
 * is called once with the level recorded before the present, and closing the popup runs the
 * optional callback.
 */
#pragma warning disable 0219
using Lambda.UGUILibrary;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
	public class UIHeroConcededSuccess : BGManagedPopup
	{
		[Header("Set Obj")]
		[SerializeField]
		private UIHeroInfomationsViewer _infomationViewer;

		[SerializeField]
		private Image _charaCutIn;

		[SerializeField]
		private Image _friendshipGauge;

		[SerializeField]
		private TextMeshProUGUI _nowExp;

		[SerializeField]
		private TextMeshProUGUI _needExp;

		[SerializeField]
		private TextMeshProUGUI _remainingExp;

		[SerializeField]
		private TextMeshProUGUI _beforeLevel;

		[SerializeField]
		private TextMeshProUGUI _afterLevel;

		[SerializeField]
		private GameObject _upIcon;

		[SerializeField]
		private CustomButton _closeBtn;

		/// <summary>
		/// Full gauge width in pixels; the computed width is capped at this value.
		/// </summary>
		private const int MAXWIDTH = 240;

		public const string Prefab_Path_HeroConcededSuccess = "Prefabs/UI/Hero/HeroConcededSuccess";

		public static UIHeroConcededSuccess create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
		{
			UIHeroConcededSuccess uIHeroConcededSuccess = UIPopupBase.CreatePopup<UIHeroConcededSuccess>("Prefabs/UI/Hero/HeroConcededSuccess", popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
			uIHeroConcededSuccess.isAutoDestroy = true;
			uIHeroConcededSuccess.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
			return uIHeroConcededSuccess;
		}

		/// <summary>
		/// Level, gauge and remaining exp all come from the hero's current friendshipExp. Only the
		/// before level comes from nowHeroFriendshipLv.
		/// </summary>
		public void initialize(UserEquipCharacterInfo selectedChara, int nowHeroFriendshipLv, Action callBack = null)
		{
			UIResourceStorage instance = UIResourceStorage.getInstance();
			HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(selectedChara.guid);
			Dictionary<JOBTYPE, MasterJobInfo> dicJobInfo = GameManager.getInstance.master.dicJobInfo;
			Dictionary<string, MasterCharacterInfo> dicCharacterInfo = GameManager.getInstance.master.dicCharacterInfo;
			_infomationViewer.setCharacterInfo(hero.guid);
			UIResourceStorage.ImageResourceCategory resourceCategory = (!hero.isAwaken) ? UIResourceStorage.ImageResourceCategory.CharaCutIn : UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn;
			ImageContainer imageWithLoad = instance.getImageWithLoad(hero.characterID, resourceCategory, delegate
			{
				if (!(_charaCutIn == null))
				{
					ImageContainer image = instance.getImage(hero.characterID, resourceCategory);
					if (image != null)
					{
						_charaCutIn.sprite = image.sprite;
					}
				}
			});
			if (imageWithLoad != null)
			{
				_charaCutIn.sprite = imageWithLoad.sprite;
			}
			LevelCalcInfo friendshipLevelInfoFromExp = hero.getFriendshipLevelInfoFromExp(hero.friendshipExp);
			int in_level_exp = friendshipLevelInfoFromExp.in_level_exp;
			int in_level_exp_max = friendshipLevelInfoFromExp.in_level_exp_max;
			int next_level_exp_need = friendshipLevelInfoFromExp.next_level_exp_need;
			// The gauge shows progress inside the current level. For example, in_level_exp 30 of
			// in_level_exp_max 120 gives 0.25 times 240, which is 60. Any ratio above 1 is capped
			// at 240.
			_friendshipGauge.rectTransform.sizeDelta = new Vector2((!(hasGauge(in_level_exp, in_level_exp_max) * MAXWIDTH > MAXWIDTH)) ? (hasGauge(in_level_exp, in_level_exp_max) * MAXWIDTH) : MAXWIDTH, _friendshipGauge.rectTransform.sizeDelta.y);
			_nowExp.text = in_level_exp.ToString();
			_needExp.text = "/" + in_level_exp_max;
			_remainingExp.text = "あと" + next_level_exp_need;
			_beforeLevel.text = "絆Lv." + nowHeroFriendshipLv;
			_afterLevel.text = "絆Lv." + friendshipLevelInfoFromExp.level;
			// The up icon compares the passed level with hero.friendshipLevel, not with the
			// computed level shown in _afterLevel.
			_upIcon.SetActive(nowHeroFriendshipLv < hero.friendshipLevel);
			// Each initialize call adds another listener, so a popup initialized twice closes and
			// runs callBack twice per click.
			_closeBtn.onClick.AddListener(delegate
			{
				// Closes this popup first and then calls callBack. The confirmation dialog's
				// callback uses this to close that dialog as well.
				OnClose(base.gameObject);
				if (callBack != null)
				{
					callBack();
				}
			});
		}

		/// <summary>
		/// Same fraction as the dialog's gauge: 0 for a non-positive amount, otherwise the
		/// unclamped ratio, left for the caller to cap.
		/// </summary>
		public float hasGauge(int amount, int maxAmount)
		{
			return (amount <= 0) ? 0f : ((float)amount / (float)maxAmount);
		}
	}
}
