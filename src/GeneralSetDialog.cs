/*
 * Shows one hero's standing picture, job icon, name, level, cost and special skill in a popup, and
 * on apply asks the server to make that hero the leader of a deck. create builds the popup from
 * its prefab and turns off the common header, the my-page footer and the back button. Callers then
 * pass the deck and hero through SetInit and may register apply and cancel callbacks. Apply
 * success, the close button of the apply error dialog and cancel each run the matching callback,
 * turn those three controls back on and close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Lambda.UGUILibrary;
using Lambda.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

namespace Lambda
{
	public class GeneralSetDialog : BGManagedPopup
	{
		private const string Prefab_Path_GeneralSetDialog = "Prefabs/UI/Dialog/GeneralSetDialog";

		#region Unity editor

		/// <summary>
		/// Position the chosen hero will take in the deck; it is sent to the server on apply and
		/// written into the local squad data once the server accepts it.
		/// </summary>
		[Header("Data")]
		[SerializeField]
		private int _nextGeneralIndex;

		[Header("Object")]
		[SerializeField]
		CustomButton _applyButton;

		[SerializeField]
		CustomButton _cancelButton;

		[SerializeField]
		private Action _applyButtonCallBack;
		[SerializeField]
		Action _cancelButtonCallBack;


		[Header("DataObject")]
		[SerializeField]
		Image _heroImage = default;

		[SerializeField]
		TextMeshProUGUI _heroNameText = default;

		[SerializeField]
		TextMeshProUGUI _LvText = default;

		[SerializeField]
		TextMeshProUGUI _costText = default;

		[SerializeField]
		Image _jobIcon = default;

		[SerializeField]
		TextMeshProUGUI _ougiNameText = default;

		[SerializeField]
		TextMeshProUGUI _ougiDescText = default;


		private int _deckID;

		#endregion

		#region public method

		public static GeneralSetDialog create(
			Transform popUpParent,
			Vector3 localPos = default,
			int siblingIndex = 0,
			bool autoSetSiblingIndex = true,
			bool setParentLayer = false
		)
		{
			// The popup is created from the prefab at Prefab_Path_GeneralSetDialog; when that
			// fails, null is returned and the header, footer and back button are left untouched.
			var generalPopup = CreatePopup<GeneralSetDialog>(Prefab_Path_GeneralSetDialog, popUpParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
			if (generalPopup == null)
			{
				return null;
			}

			generalPopup.isAutoDestroy = true;
			// A zero size delta makes the rect exactly the size of its anchor area.
			generalPopup.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;


			//common icon関係を制御する
			//設定でbackボタンを押せなくする

			UIManager UIm = GameManager.getInstance.UI;

			// These stay off until one of the close paths turns them back on, so the user cannot
			// leave the screen while the popup is open.
			UIm.setInteractableCommonHeader(false);
			UIm.setInteractiveMypageFooter(false);
			UIm.setInteractableBackButton(false);

			return generalPopup;
		}



		#endregion

		#region private method

		void Awake()
		{
			_applyButton.onClick.AddListener(() =>
			{
				// Apply runs as a coroutine on this component, because it waits on the server
				// call.
				StartCoroutine(PressButton_Apply());
			});

			_cancelButton.onClick.AddListener(() =>
			{
				PressButton_Cancel();
			});
		}



		//デッキ情報を入れています。
		//基本で呼ばれます。
		//デッキIDとhero_guidで適用するキャラを決める
		//上の画像をセットする
		public void SetInit(int selectIndex, long heroGUID, int deckID)
		{
			// The deck ID is stored before the hero lookup, so an unknown GUID still changes the
			// deck while the index and display keep their earlier values.
			_deckID = deckID;

			HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(heroGUID);

            if (hero == null) {
				return;
            }

			SetInit(selectIndex, hero);

		}

		public void SetInit(int selectIndex, HeroInfo hero)
		{
			if (hero == null){
				return;
			}

			// Only a hero that is found updates the index used by apply.
			_nextGeneralIndex = selectIndex;

			// Awakened heroes use the awakened standing picture.
			var resourceCategory = hero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaStandingPic : UIResourceStorage.ImageResourceCategory.CharaStandingPic;

			var resource = UIResourceStorage.getInstance();

			// The image may be returned at once if it is already loaded; otherwise the callback
			// sets it when loading finishes. The null check there covers a popup destroyed before
			// that.
			var container = resource.getImageWithLoad(hero.characterID, resourceCategory, () =>
			{
				if(_heroImage == null){
					return;
				}
				var i = resource.getImage(hero.characterID, resourceCategory);
				if (i != null)
				{
					_heroImage.sprite = i.sprite;
					_heroImage.material = i.material;
				}
			});
			if (container != null)
			{
				_heroImage.sprite = container.sprite;
				_heroImage.material = container.material;
			}

			// Job icons are looked up by the job enum's numeric value as a string.
			var job = resource.getImageWithLoad(((int)hero.jobType).ToString(), UIResourceStorage.ImageResourceCategory.JobIconSmall, () =>
			{
				if (_jobIcon == null)
				{
					return;
				}
				var i = resource.getImage(((int)hero.jobType).ToString(), UIResourceStorage.ImageResourceCategory.JobIconSmall);
				if (i != null)
				{
					_jobIcon.sprite = i.sprite;
				}
			});
			if (job != null)
			{
				_jobIcon.sprite = job.sprite;
			}

			_heroNameText.text = hero.fullName;

			_LvText.text = "Lv." + hero.level.ToString();

			_costText.text = hero.activateCost.ToString();

			// The master character entry supplies the skill ID used for the special skill texts.
			var cha = GameManager.getInstance.master.getCharacterInfo(hero.characterID);

			// 奥義関連
			SetOugiData_SkillID(hero.guid, cha.skillID);

		}

		// SetInitの奥義部分です
		public void SetOugiData_SkillID(long guid, string skillID)
		{
			var dicSkillInfo = GameManager.getInstance.master.dicSkillInfo;

            // An unknown skill ID shows a fixed "none" name and an empty description instead of
            // failing.
            if (dicSkillInfo.ContainsKey(skillID))
            {
				var skillInfo = dicSkillInfo[skillID];
				_ougiNameText.text = skillInfo.skillName;
				_ougiDescText.text = skillInfo.skillDesc;
			}
            else
            {
				_ougiNameText.text = "なし";
				_ougiDescText.text = string.Empty;
			}
		}


		IEnumerator PressButton_Apply()
		{
			// Deck and index are copied when the coroutine starts, so the success branch stores
			// exactly the values sent in the request.
			int deckId = _deckID;
			int generalIndex = _nextGeneralIndex;

			UnityEngine.Events.UnityAction<APIResult> _finishCallback = (APIResult _result) =>
			{
				// On error the squad data is not changed; the user must close an error dialog,
				// which then runs the cancel path.
				if (_result.isError == true)
				{
					// エラー
					// 閉じるボタン
					DialogUtility.ShowCommonDialog("エラー", "変更できませんでした", "閉じる", () =>
					{
						if (_cancelButtonCallBack != null)
						{
							_cancelButtonCallBack();
						}

						//common icon関係を制御する




						UIManager UIm = GameManager.getInstance.UI;

						UIm.setInteractableCommonHeader(true);
						UIm.setInteractiveMypageFooter(true);

						UIm.setInteractableBackButton(true);


						OnClose(null);
					}, DialogCommon.Style.Default);
				}
				else
				{
					// The local squad entry for this deck is updated only after the server accepts
					// the change.
					GameManager.getInstance.user.userSquadInfo.squads[deckId].generalIndex = generalIndex;

					if (_applyButtonCallBack != null)
					{
						_applyButtonCallBack();
					}

					OnClose(null);


					//common icon関係を制御する



					UIManager UIm = GameManager.getInstance.UI;

					UIm.setInteractableCommonHeader(true);
					UIm.setInteractiveMypageFooter(true);

					UIm.setInteractableBackButton(true);

				}

			};

			// The coroutine waits here until the leader request finishes and the callback has run.
			yield return APICall.SetLeader(_finishCallback, _deckID, _nextGeneralIndex);
		}

		void PressButton_Cancel()
		{
			if (_cancelButtonCallBack != null)
			{
				_cancelButtonCallBack();
			}

			//common icon関係を制御する



			UIManager UIm = GameManager.getInstance.UI;

			UIm.setInteractableCommonHeader(true);
			UIm.setInteractiveMypageFooter(true);

			UIm.setInteractableBackButton(true);

			OnClose(null);
		}

		/// <summary>
		/// Run after a successful apply, before the popup closes.
		/// </summary>
		public void SetApplyCallBack(Action callBack)
		{
			_applyButtonCallBack = callBack;
		}

		/// <summary>
		/// Run on cancel and after the apply error dialog is closed.
		/// </summary>
		public void SetCancelCallBack(Action callBack)
		{
			_cancelButtonCallBack = callBack;
		}
		#endregion
	}
}
