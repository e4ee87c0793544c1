/*
 * Drives a Unity hero list screen. It copies the user's heroes into list entries, filters and
 * sorts them with the stored hero sort condition, and feeds them to an infinite scroll four icons
 * per row. Each icon calls back into the controller for clicks, content setup and state refresh.
 * Selection runs in SINGLE or MULTIPLE mode, and the release price shown is recomputed from the
 * current selection. Lock toggles change a hero's protect flag locally and queue its guid in
 * _heroID. The queue is sent to the server before the training, info or bulk release dialogs open,
 * or without waiting when the object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lambda.Net;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
	/// <summary>
	/// Expects to sit on the prefab loaded by createInstance with _heroListView assigned, since
	/// initialize dereferences it directly.
	/// </summary>
	public class UIHeroListController : MonoBehaviour
	{
		[SerializeField] private UIHeroListView _heroListView;

		/// <summary>
		/// Created at the end of initialize, so updatePreview and sellCharacter depend on
		/// initialize having run first.
		/// </summary>
		private UpperLimitViewer _heroUpperLimitViewer;

		private List<JOBTYPE> _refineJobTypeList;

		/// <summary>
		/// Rebuilt by dataSet and holding only guid and characterId per hero; refineHero always
		/// receives it through Util.Clone.
		/// </summary>
		private List<UserEquipCharacterInfo> _userEquipCharaList = new List<UserEquipCharacterInfo>();

		private SORTTYPE _sortType;

		/// <summary>
		/// Holds the same entries as _refineList, typed as DataInfoBase for the infinite scroll,
		/// and is refilled by scrollInit on every rebuild.
		/// </summary>
		private List<DataInfoBase> _userEquipMilitaryCommanderBaseList = new List<DataInfoBase>();

		/// <summary>
		/// The filtered and sorted entries currently shown in the scroll.
		/// </summary>
		private List<UserEquipCharacterInfo> _refineList = new List<UserEquipCharacterInfo>();

		[SerializeField] private UIDataInfo.UserDataInfo _userData;

		/// <summary>
		/// Target of the lock buttons and the training and info dialogs; set to null by
		/// sellCharacter, onClickDecide and the multiple-mode back handler.
		/// </summary>
		private UserEquipCharacterInfo _selectedCharaData;

		/// <summary>
		/// Selection in MULTIPLE mode; onClickIcon toggles entries by guid, so no guid appears
		/// twice.
		/// </summary>
		private List<UserEquipCharacterInfo> _selectedCharaDataList = new List<UserEquipCharacterInfo>();

		/// <summary>
		/// Icons per scroll row, also used to work out the row count in scrollInit.
		/// </summary>
		private const int ROWCOUNT = 4;

		private bool _isFilledData;

		/// <summary>
		/// Release price of the current selection, recomputed by updateGetMoney and passed into the
		/// info and bulk release dialogs.
		/// </summary>
		private int _sumMoney;

		private SelectType _selectType;

		/// <summary>
		/// Guids whose protect flag changed since the last send; changeLockState toggles
		/// membership, so flipping the same lock twice cancels out.
		/// </summary>
		private List<long> _heroID = new System.Collections.Generic.List<long>();

		/// <summary>
		/// MinValue means nothing is queued; any other value routes dialog buttons through
		/// sendLockStateWait and makes OnDestroy send the queue.
		/// </summary>
		private System.DateTime _lastLockedTime = System.DateTime.MinValue;

		private Dictionary<int, int> _dicReleaceHostageInfo;

		private Dictionary<string, int> _dicTakechiyoInfo;

		/// <summary>
		/// Optional hook run after the list is rebuilt; checked for null before each call.
		/// </summary>
		private Action editViewUpdate;

		/// <summary>
		/// Called by changeCanvasGroupsInteractable without a null check, so it must be set before
		/// any protect update is sent.
		/// </summary>
		private System.Action<bool> changeCanvasGroupInteractable;

		public void setEditViewUpdate(System.Action editViewUpdate)
		{
			this.editViewUpdate = editViewUpdate;
		}

		public void setChangeCanvasGroupInteractable(System.Action<bool> changeCanvasGroupInteractable)
		{
			this.changeCanvasGroupInteractable = changeCanvasGroupInteractable;
		}

		private void Start()
		{
			// initialize runs from Start inside a coroutine, so _heroListView must already be
			// assigned by then.
			StartCoroutine(startMain());
		}

		private IEnumerator startMain()
		{
			initialize();

			_isFilledData = true;
			yield return null;
		}

		public enum SelectType
		{
			SINGLE,
			MULTIPLE
		}

		/// <summary>
		/// Callback from the training and info dialogs: syncs the lock buttons to the selected
		/// hero, rebuilds and re-sorts the list, redraws the scroll, then reselects the same hero
		/// and recomputes the price.
		/// </summary>
		private void updatePreview()
		{
			var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(_selectedCharaData.guid);
			if (heroInfo.isProtect)
			{
				_heroListView.lockButton_off.gameObject.SetActive(false);
				_heroListView.lockButton_on.gameObject.SetActive(true);
			}
			else
			{
				_heroListView.lockButton_off.gameObject.SetActive(true);
				_heroListView.lockButton_on.gameObject.SetActive(false);

			}
			// The list is rebuilt from current hero data rather than from _refineList, then
			// filtered and sorted with the stored condition.
			var sortCondition = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.hero);
			dataSet();
			_refineList = UISortUtility.refineHero(Util.Clone(_userEquipCharaList), sortCondition);
			_refineList = UISortUtility.sortHero(_refineList, sortCondition.sortType, sortCondition.isAsc);
			_heroListView.updateSortOrder();
			//上限確認
			_heroListView.infiniteScroll.OnDestroyColumn();
			// Old columns are destroyed before scrollInit rebinds the scroll; scrollInit resets
			// the position, so updateScrollposition has to stay after it.
			scrollInit();
			_heroUpperLimitViewer.update();
			_heroListView.updateScrollposition();
			_heroListView.infiniteScroll.UpdateColumn();
			//ヘッダー更新
			if (editViewUpdate != null)
			{
				editViewUpdate();
			}
			_heroListView.setSelectedCharaInfo(_selectedCharaData, _selectedCharaData, SelectType.SINGLE);
			updateGetMoney();
		}

		/// <summary>
		/// Header, footer, back button and the external hook change together, so the whole screen
		/// is blocked while a protect update is pending.
		/// </summary>
		private void changeCanvasGroupsInteractable(bool isInteractable)
		{
			UIManager instanceUI = GameManager.getInstance.UI;

			instanceUI.setInteractableCommonHeader(isInteractable);
			instanceUI.setInteractiveMypageFooter(isInteractable);
			instanceUI.setInteractableBackButton(isInteractable);
			changeCanvasGroupInteractable(isInteractable);
		}

		/// <summary>
		/// Callback after heroes are released: rebuilds like updatePreview but drops every
		/// selection and restores the page title instead of reselecting.
		/// </summary>
		private void sellCharacter()
		{
			var sortCondition = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.hero);
			dataSet();
			_refineList = UISortUtility.refineHero(Util.Clone(_userEquipCharaList), sortCondition);
			_refineList = UISortUtility.sortHero(_refineList, sortCondition.sortType, sortCondition.isAsc);
			_heroListView.updateSortOrder();
			//初期化
			_selectedCharaData = null;
			// Clearing first makes changeStateReleaceBulkBtn receive a count of 0.
			_selectedCharaDataList.Clear();
			_heroListView.changeStateReleaceBulkBtn(_selectedCharaDataList.Count);
			_heroListView.infiniteScroll.OnDestroyColumn();
			scrollInit();
			_heroUpperLimitViewer.update();
			_heroListView.initSelectedCharaInfo();

			var commonHeader = GameManager.getInstance.UI.uiCommonHeader;
			UIPageTitleUtility.setPage("武将一覧", "所持している武将を確認");
			//ヘッダー更新
			if (editViewUpdate != null)
			{
				editViewUpdate();
			}
		}

		//データ整理

		private void dataSet()
		{
			// Builds a fresh list with one entry per hero; an empty hero list gives an empty list.
			_userEquipCharaList = new List<UserEquipCharacterInfo>();
			var heros = GameManager.getInstance.user.userHeroInfo.heros;
			for (int i = 0; i < heros.Count; i++)
			{
				var equipCharacter = new UserEquipCharacterInfo();
				equipCharacter.guid = heros[i].guid;
				equipCharacter.characterId = heros[i].id;
				_userEquipCharaList.Add(equipCharacter);
			}
		}

		/// <summary>
		/// Fixed release prices: the first table is indexed by hero rarity, the second by character
		/// id, and getSumMoney checks the second one first.
		/// </summary>
		private void setMoneyDic()
		{
			_dicReleaceHostageInfo = new Dictionary<int, int>
			{
				{ 1, 800 },
				{ 2, 1200 },
				{ 3, 2500 },
				{ 4, 5000 },
				{ 5, 12000 }
			};
			_dicTakechiyoInfo = new Dictionary<string, int>
			{
				{ "100999900", 2500 },
				{ "200999900", 5000 },
				{ "300999900", 8000 },
				{ "400999900", 12500 },
				{ "500999900", 25000 }
			};
		}

		/// <summary>
		/// One-time setup that builds the price tables and list data, wires every button listener,
		/// builds the scroll and creates the upper-limit viewer. Listeners are added with
		/// AddListener, so this must run only once per instance.
		/// </summary>
		private void initialize()
		{
			setMoneyDic();
			var heros = GameManager.getInstance.user.userHeroInfo.heros;
			_selectType = SelectType.SINGLE;
			dataSet();
			var sortCondition = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.hero);
			_refineList = UISortUtility.refineHero(Util.Clone(_userEquipCharaList), sortCondition);
			_refineList = UISortUtility.sortHero(_refineList, sortCondition.sortType, sortCondition.isAsc);

			//ソートUIの初期設定
			_heroListView.initSortUI(sortCondition);
			_heroListView.initSelectedCharaInfo();
			// Unlock flips the buttons and the local protect flag at once and queues the guid; the
			// server sees the change only on the next send.
			_heroListView.lockButton_on.onClick.AddListener(() =>
			{
				_heroListView.lockButton_on.gameObject.SetActive(false);
				_heroListView.lockButton_off.gameObject.SetActive(true);
				var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(_selectedCharaData.guid);
				heroInfo.isProtect = false;
				changeLockState(_selectedCharaData.guid);
				_heroListView.infiniteScroll.UpdateColumn();
			});
			// Lock mirrors the unlock listener, with the protect flag set to true.
			_heroListView.lockButton_off.onClick.AddListener(() =>
			{
				_heroListView.lockButton_on.gameObject.SetActive(true);
				_heroListView.lockButton_off.gameObject.SetActive(false);
				var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(_selectedCharaData.guid);
				heroInfo.isProtect = true;
				changeLockState(_selectedCharaData.guid);
				_heroListView.infiniteScroll.UpdateColumn();
			});
			//育成ボタンが押された！
			_heroListView.trainingButton.onClick.AddListener(() =>
			{
				// Opens the training dialog under the grandparent transform, and the dialog calls
				// updatePreview when it finishes.
				Action action = () =>
				{
					//スクロール位置調整
					_heroListView.setScrollPosition();

					var trans = transform.parent.transform;
					var prntTrans = trans.parent.transform;

					var dialog = UIHeroTraining.create(prntTrans.transform, Vector3.zero, 0, true, false);

					dialog.initialize(_selectedCharaData, () => updatePreview());
				};

				// Queued lock changes are sent first, and the dialog opens only from the success
				// callback; with nothing queued it opens at once.
				if (_lastLockedTime != DateTime.MinValue)
				{
					sendLockStateWait(action);
				}
				else
				{
					action();
				}
			});

			//武将情報ボタンが押された！
			_heroListView.charaInfomationButton.onClick.AddListener(() =>
			{
				Action action = () =>
				{
					//スクロール位置調整
					_heroListView.setScrollPosition();

					var trans = transform.parent.transform;
					var prntTrans = trans.parent.transform;

					var dialog = UIHeroInfoView.create(prntTrans, Vector3.zero, 0, true, false);


					// The info dialog gets the current release price and can trigger either a
					// refresh or the rebuild after release.
					dialog.initialize(_selectedCharaData, _sumMoney, () => updatePreview(), () => sellCharacter());
				};

				if (_lastLockedTime != DateTime.MinValue)
				{
					sendLockStateWait(action);
				}
				else
				{
					action();
				}
			});


			//ソートボタンが押された！
			_heroListView.sortButton.onClick.AddListener(() =>
			{
				// The dialog is parented to the canvas whose name is UIFrontCanvas.
				var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();

				var dialog = UISortPopUp.create(canvas.transform, Vector3.zero, 0, true, false);

				dialog.initialize("武将ソート", UserSortInfo.SORT_SCENE.hero, () =>
				{
					// Applying a sort re-filters from the full list and clears the single
					// selection.
					onClickDecide();
				}, null, null);
			});

			// Only re-sorts the already filtered _refineList in the new direction, writing isAsc
			// onto the condition object GetSortCondition returns.
			_heroListView.sortToggle.onValueChanged.AddListener((isAsc) =>
			{
				var isOn = isAsc;
				if (isOn)
				{
					_heroListView.sortToggle.targetGraphic.enabled = false;
					_heroListView.descTextObj.SetActive(false);
				}
				else
				{
					_heroListView.sortToggle.targetGraphic.enabled = true;
					_heroListView.descTextObj.SetActive(true);
				}
				var sortCondition = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.hero);
				sortCondition.isAsc = isAsc;
				_refineList = UISortUtility.sortHero(_refineList, sortCondition.sortType, sortCondition.isAsc);
				_heroListView.updateSortOrder();
				//上限確認
				_heroListView.infiniteScroll.OnDestroyColumn();
				scrollInit();
			});

			_heroListView.InitEquipIcon();

			//複数選択ボタン関連

			_heroListView.multipleSelectBtnObj.SetActive(true);
			_heroListView.releaceSelectBtnObj.SetActive(false);
			// Entering multiple mode installs a back-button handler that restores single mode,
			// clears both selections and swaps the buttons back.
			_heroListView.multipleSelectBtn.onClick.AddListener(() =>
			{
				_selectType = SelectType.MULTIPLE;

				var backButton = GameManager.getInstance.UI.uiBackButton;
				backButton.setBackButtonFunction(() =>
				{
					// On a destroyed controller Unity's overloaded == reports null, and the
					// handler passes the back press on with NextCall.
					if (this == null)
					{
						return UIBackButton.FunctionState.NextCall;
					}
					_selectedCharaDataList.Clear();
					_heroListView.infiniteScroll.UpdateColumn();
					_selectType = SelectType.SINGLE;
					_selectedCharaData = null;
					_heroListView.initSelectedCharaInfo();
					_heroListView.infiniteScroll.UpdateColumn();

					//スクロール位置調整
					_heroListView.initScrollPosition();

					_heroListView.multipleSelectBtnObj.SetActive(true);
					_heroListView.releaceSelectBtnObj.SetActive(false);
					_heroListView.heroUpperLimitViewerPosition.SetActive(true);

					return UIBackButton.FunctionState.Success;
				});

				// A multi-selection always starts empty, with a zero count on the bulk button and
				// no preview.
				_selectedCharaDataList.Clear();
				_heroListView.changeStateReleaceBulkBtn(_selectedCharaDataList.Count);
				_heroListView.initSelectedCharaInfo();
				_heroListView.multipleSelectBtnObj.SetActive(false);
				_heroListView.releaceSelectBtnObj.SetActive(true);



				_heroListView.infiniteScroll.UpdateColumn();

				//スクロール位置調整
				_heroListView.initScrollPosition();

				// The upper-limit viewer stays hidden while selecting, and the back handler shows
				// it again.
				_heroListView.heroUpperLimitViewerPosition.SetActive(false);
			});
			//一括放出ボタン
			_heroListView.releaceBulkBtn.onClick.AddListener(() =>
			{
				// The bulk release dialog gets the selection list and the summed price; releasing
				// calls sellCharacter, and its second callback re-enables the screen.
				Action action = () =>
				{
					{
						var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
						if (canvas != null)
						{
							var dialog = UIHeroReleaseDialog.ShowHeroReleaseDialog(canvas.transform, Vector3.zero, 0, true, false);

							dialog.initialize(_selectedCharaDataList, _sumMoney, () => sellCharacter(), () => { changeCanvasGroupsInteractable(true); });
						}
						else
						{
							// Shown when no canvas named UIFrontCanvas is found.
							DialogUtility.ShowErrorDialogBackTitle();
						}
					}
				};

				if (_lastLockedTime != System.DateTime.MinValue)
				{
					sendLockStateWait(action);
				}
				else
				{
					action();
				}
			});

			// The scroll is built before the upper-limit viewer exists, while later rebuilds call
			// _heroUpperLimitViewer.update, which needs it.
			scrollInit();

			_heroUpperLimitViewer = UpperLimitViewer.create(UpperLimitViewer.UpperLimitType.Hero);
			_heroUpperLimitViewer.transform.SetParent(_heroListView.heroUpperLimitViewerPosition.transform, false);
			_heroUpperLimitViewer.transform.localPosition = new Vector3(0, 0, 0);
		}

		/// <summary>
		/// Feeds _refineList to the infinite scroll, sets the row limit and resets the scroll
		/// position.
		/// </summary>
		private void scrollInit()
		{
			_userEquipMilitaryCommanderBaseList.Clear();
			for (int i = 0; i < _refineList.Count; i++)
			{
				_userEquipMilitaryCommanderBaseList.Add(_refineList[i]);
			}

			//limitコントローラーの最大値を設定
			var max = _refineList.Count / ROWCOUNT;
			if (_refineList.Count % ROWCOUNT != 0)
			{
				max++;
			}
			if (max == 0)
			{
				max = 1;
			}
			_heroListView.itemControllerLimited.setMax(max);
			var prefabStr = "Prefabs/UI/Hero/UIHeroIcon";
			GameObject prefab = LoadManager.load(prefabStr) as GameObject;
			// setCharaIconInit is passed as the hook run on each icon the scroll creates.
			_heroListView.infiniteScroll.initialize(prefab.GetComponent<UIBaseInfo>(), _userEquipMilitaryCommanderBaseList, ROWCOUNT, setCharaIconInit);
			//スクロール位置調整
			_heroListView.initScrollPosition();
		}

		/// <summary>
		/// Re-filters _userEquipCharaList as dataSet last built it, without re-reading heroes, and
		/// clears the single selection only.
		/// </summary>
		private void onClickDecide()
		{
			var sortCondition = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.hero);
			//初期化
			_selectedCharaData = null;
			_heroListView.initSelectedCharaInfo();


			_refineList = UISortUtility.refineHero(Util.Clone(_userEquipCharaList), sortCondition);
			_refineList = UISortUtility.sortHero(_refineList, sortCondition.sortType, sortCondition.isAsc);
			_heroListView.updateSortOrder();

			//上限確認
			_heroListView.infiniteScroll.OnDestroyColumn();
			scrollInit();
		}

		/// <summary>
		/// Attaches the click, content setup and state refresh callbacks; the unchecked as cast
		/// expects every icon to be a UIHeroIcon.
		/// </summary>
		private void setCharaIconInit(UIBaseInfo icon)
		{
			var heroIcon = icon as UIHeroIcon;

			heroIcon.setOnClick(onClickIcon);
			heroIcon.setInitIconAction(setCharaIconInfo);
			heroIcon.setStateChangeAction(onUpdate);
		}

		/// <summary>
		/// In SINGLE mode only _sumMoney changes; the money text and bulk button update only in
		/// MULTIPLE mode.
		/// </summary>
		private void updateGetMoney()
		{
			//武将単体の放出金額を表示
			{

				_sumMoney = 0;
				switch (_selectType)
				{
					case SelectType.SINGLE:

						// getSumMoney reads the guid, so _selectedCharaData must be non-null here.
						_sumMoney += getSumMoney(_selectedCharaData);


						break;
					case SelectType.MULTIPLE:

						foreach (var userequipCharInfo in _selectedCharaDataList)
						{
							_sumMoney += getSumMoney(userequipCharInfo);
						}

						_heroListView.setMoneyText(_sumMoney);

						_heroListView.changeStateReleaceBulkBtn(_selectedCharaDataList.Count);

						break;
				}
			}
		}
		/// <summary>
		/// Price of one hero: a character id found in _dicTakechiyoInfo returns its fixed price.
		/// Otherwise it is the rarity price, plus need_exp_for_level / 20 with integer division
		/// above level 1. Example: rarity 3 with need_exp_for_level 4010 gives 2500 + 200 = 2700.
		/// </summary>
		int getSumMoney(UserEquipCharacterInfo selectedCharaData)
		{
			var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(selectedCharaData.guid);
			//たけちよちゃんや
			if (_dicTakechiyoInfo.ContainsKey(heroInfo.characterID))
			{
				return _dicTakechiyoInfo[heroInfo.characterID];
			}

			// A rarity missing from the table makes the indexer throw KeyNotFoundException.
			var releaceAmount = _dicReleaceHostageInfo[heroInfo.rarity];
			if (heroInfo.level > 1)
			{
				var levelCalcInfo = heroInfo.getLevelInfoFromExp(heroInfo.nowExp);

				releaceAmount += levelCalcInfo.need_exp_for_level / 20;
			}
			return releaceAmount;
		}

		/// <summary>
		/// SINGLE replaces the selection. MULTIPLE toggles the clicked hero by guid, so a second
		/// click removes it, and the preview shows a hero just added or is cleared after a removal.
		/// Price and icons refresh afterwards.
		/// </summary>
		private void onClickIcon(UIBaseInfo icon)
		{
			var heroIcon = icon as UIHeroIcon;
			var charaData = heroIcon.heroInfoDara as UserEquipCharacterInfo;
			switch (_selectType)
			{
				case SelectType.SINGLE:

					_selectedCharaData = charaData;

					_heroListView.setSelectedCharaInfo(_selectedCharaData, charaData, SelectType.SINGLE);
					updateGetMoney();
					break;
				case SelectType.MULTIPLE:
					var data = _selectedCharaDataList.Where(n => n.guid == charaData.guid).FirstOrDefault();
					if (data != null)
					{
						_selectedCharaDataList.Remove(data);
					}
					else
					{
						_selectedCharaDataList.Add(charaData);

					}
					// True exactly when this click added the hero.
					var isSelected = _selectedCharaDataList.Any(n => n.guid == charaData.guid);
					if (isSelected)
					{
						_selectedCharaData = charaData;
						_heroListView.setSelectedCharaInfo(_selectedCharaData, charaData, _selectType);
					}
					else
					{
						_heroListView.initSelectedCharaInfo();
						_selectedCharaData = null;
					}

					updateGetMoney();

					_heroListView.infiniteScroll.UpdateColumn();

					break;
			}
		}

		/// <summary>
		/// Binds an entry to a reused icon and draws it in multi-select style while in MULTIPLE
		/// mode.
		/// </summary>
		private void setCharaIconInfo(UIBaseInfo icon, DataInfoBase data)
		{
			var heroIcon = icon as UIHeroIcon;

			heroIcon.heroInfoDara = data;
			var heroData = heroIcon.heroInfoDara as UserEquipCharacterInfo;

			var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(heroData.guid);

			//アイコン設定
			heroIcon.iconSetting(heroData.guid, _selectType == SelectType.MULTIPLE ? true : false);
			//jobTypeを設定
			heroIcon.jobTypeSetting();
			//コストアイコン表示
			heroIcon.setCostCount(heroInfo.guid);

			//キャラクターのレベルを設定
			heroIcon.setLevel((long)heroInfo.guid);

			//色々処理
			_heroListView.infiniteScroll.UpdateColumn();
		}

		/// <summary>
		/// Refreshes the lock marker, mask and selection marker: MULTIPLE shows the mask and marks
		/// every selected hero, while SINGLE marks only _selectedCharaData when it is set.
		/// </summary>
		private void onUpdate(UIBaseInfo icon)
		{
			var heroIcon = icon as UIHeroIcon;
			var heroInfo = heroIcon.heroInfoDara as UserEquipCharacterInfo;
			var heroList = GameManager.getInstance.user.userHeroInfo.heros;
			switch (_selectType)
			{
				case SelectType.SINGLE:
					//ロックアイコンの表示・非表示
					heroIcon.setLockStates();

					//マスクの表示・非表示
					heroIcon.setmaskObj(false);

					//選択中オブジェクトの表示・非表示
					if (_selectedCharaData != null)
					{
						heroIcon.setSelectedObj(_selectedCharaData);
					}
					break;
				case SelectType.MULTIPLE:
					//ロックアイコンの表示・非表示
					heroIcon.setLockStates();

					//マスクの表示・非表示
					heroIcon.setmaskObj(true);

					//選択中オブジェクトの表示・非表示
					heroIcon.setSelectedObjs(_selectedCharaDataList);
					break;
			}
		}

		/// <summary>
		/// ロックマークを付けた・取ったときに呼び出す処理
		/// サーバーに送信するために配列に登録
		/// </summary>
		/// <param name="userHeroId"></param>
		private void changeLockState(long userHeroId)
		{
			// A guid already queued was changed back, so it leaves the queue, and the time resets
			// to MinValue only once the queue is empty. Example: lock A, lock B, then unlock A
			// leaves [B] and a non-MinValue time.
			if (_heroID.Contains(userHeroId))
			{
				_heroID.Remove(userHeroId);
				if (_heroID.Count == 0)
				{
					_lastLockedTime = DateTime.MinValue;
				}
				else
				{
					_lastLockedTime = Util.Now;
				}
			}
			else
			{
				_heroID.Add(userHeroId);
				_lastLockedTime = Util.Now;
			}
		}

		/// <summary>
		/// Sends the queued guids and waits for the result. Success clears the queue and runs the
		/// deferred dialog action. An error shows a dialog whose close reverts the selected hero's
		/// flag if it is still queued. Both paths re-enable the screen and close loading.
		/// </summary>
		private IEnumerator updateProtectHero(System.Action callBack)
		{
			//コールバックを作る
			UnityAction<APIResult> _finishCallback = (Lambda.Net.APIResult _result) =>
			{
				if (_result.isError)
				{
					DialogUtility.ShowCommonDialog("エラー", "保護を変更できませんでした", "閉じる", () =>
					{
						if (_selectedCharaData == null || !_heroID.Contains(_selectedCharaData.guid))
						{
							return;
						}
						var heroInfo = GameManager.getInstance.user.userHeroInfo.getHero(_selectedCharaData.guid);
						// The revert goes through changeLockState, which takes the guid off the
						// queue because it is present.
						heroInfo.isProtect = !heroInfo.isProtect;
						changeLockState(heroInfo.guid);

						_heroListView.lockButton_on.gameObject.SetActive(heroInfo.isProtect);
						_heroListView.lockButton_off.gameObject.SetActive(!heroInfo.isProtect);
						_heroListView.infiniteScroll.UpdateColumn();
					}, DialogCommon.Style.Mini);
				}
				else
				{
					_heroID.Clear();
					_lastLockedTime = DateTime.MinValue;
					callBack();
				}
				changeCanvasGroupsInteractable(true);
				APIManager.instance.CloseLoading();
			};
			yield return APICall.UpdateProtectHero(_finishCallback, _heroID);
		}

		/// <summary>
		/// Blocks input and shows loading before the send starts; updateProtectHero's callback
		/// undoes both.
		/// </summary>
		private void sendLockStateWait(System.Action callBack)
		{
			changeCanvasGroupsInteractable(false);
			APIManager.instance.ShowLoading();
			StartCoroutine(updateProtectHero(callBack));
		}

		/// <summary>
		/// Sends with no callback and clears the queue at once, without waiting for the result.
		/// </summary>
		private void sendLockState()
		{
			var isSend = _heroID.Count > 0;
			if (isSend)
			{
				APICall.UpdateProtectHeroNoWait(null, _heroID);
				_heroID.Clear();
				_lastLockedTime = DateTime.MinValue;
			}
		}

		/// <summary>
		/// Queued lock changes are sent when the screen is torn down, even if no dialog was ever
		/// opened.
		/// </summary>
		private void OnDestroy()
		{
			if (_lastLockedTime != DateTime.MinValue)
			{
				sendLockState();
			}
		}



		/// <summary>
		/// Loads the controller prefab, parents it under parent keeping local values, zeroes its
		/// position and returns its component; Start later runs initialize.
		/// </summary>
		static public UIHeroListController createInstance(GameObject parent)
		{
			var prefabStr = "Prefabs/UI/Hero/UIHeroListController";
			GameObject prefab = LoadManager.load(prefabStr) as GameObject;
			var obj = GameObject.Instantiate(prefab);
			obj.transform.SetParent(parent.transform, false);
			obj.transform.localPosition = Vector3.zero;
			var _heroSelectController = obj.GetComponent<UIHeroListController>();
			return _heroSelectController;
		}
	}
}
