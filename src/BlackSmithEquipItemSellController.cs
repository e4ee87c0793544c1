/*
 * Shows the player's equipment in a four-per-line infinite scroll, lets them pick up to ten
 * unlocked, unequipped pieces, and decomposes the picks on the server in exchange for three
 * material totals. initialize filters and sorts the owned list through dataSort and feeds it to
 * InfiniteScroll. It hands each recycled cell to itemIconSet and onUpdate, so the cell mirrors
 * _selectedItemList. Lock toggles are not sent at once: changeLockState collects the changed
 * guids, and Update, OnDestroy or a sale flushes them through sendLockState. A sale runs from
 * onClickSellBtn through the shared confirm popup to onClickSell, and OnSellStart waits for the
 * lock flush to finish before it calls DecomposeEquipment; after a good result, sellSuccess
 * reloads the list from the user data and calls initialize again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

using Lambda.Net;

namespace Lambda
{
	public class BlackSmithEquipItemSellController : MonoBehaviour
	{
		[Header("Scroll")]
		[SerializeField] private ItemControllerLimited _itemControllerLimited;
		[SerializeField] private InfiniteScroll _infinityScroll;



		/// <summary>
		/// Number of scroll lines of ROWCOUNT icons each, computed in initialize and passed to
		/// setMax.
		/// </summary>
		private int _columCount;
		[SpaceAttribute(3)]
		[Header("[Button Obj]")]
		[SerializeField] private CustomButton _sellBtn;
		[SerializeField]
		private TextMeshProUGUI _sellBtnText;

		[SerializeField] private CustomButton _clearBtn;
		[SerializeField] private CustomButton _sortBtn;
		private bool _orderFlg = true;

		[SpaceAttribute(3)]
		[Header("[Sort Obj]")]
		[SerializeField] List<string> _optionList;

		[SerializeField] TextMeshProUGUI _labelText;
		[SerializeField] private Toggle _orderToggle;
		[SerializeField] private GameObject _descObj;
		[SerializeField] private GameObject _ascObj;

		[SpaceAttribute(3)]
		[Header("[Selecting EquipmentItem Obj]")]
		[SerializeField] private TextMeshProUGUI _selectingEquipmentItemName;
		[SerializeField] private Image _selectingEquipmentItemImage;
		[SerializeField] private TextMeshProUGUI _obtainReitetsuText;
		[SerializeField] private TextMeshProUGUI _obtainReishiText;
		[SerializeField] private TextMeshProUGUI _obtainReijuText;

		/// <summary>
		/// Icons per scroll line; also the divisor used for _columCount.
		/// </summary>
		private const int ROWCOUNT = 4;
		/// <summary>
		/// Cap on _selectedItemList; once ten are picked, tapping an unpicked icon changes nothing.
		/// </summary>
		private const int CANSELECTITEMMAXCOUNT = 10;

		private List<EquipItemInfo> _userEquipItemAllList;	//所持アイテム全部
		private List<EquipItemInfo> _userEquipItemShowList;	//ソートして表示するアイテムリスト
		/// <summary>
		/// Base-typed copy of the shown list in the form InfiniteScroll.initialize takes; cleared
		/// and refilled on every initialize.
		/// </summary>
		private List<DataInfoBase> _userEquipEquipmentItemBaseList = new List<DataInfoBase>();
		private List<EquipItemInfo> _selectedItemList = new List<EquipItemInfo>();	//売却するために選択したアイテムリスト

		/// <summary>
		/// Set only by an initialize call that passes a non-null userData; once it is non-null,
		/// later calls skip registering the button and toggle listeners again.
		/// </summary>
		private UserBasicInfo _userData;

		private Color _enabledColor = new Color32(255, 247, 205, 255);
		private Color _disabledColor = new Color32(200, 200, 200, 128);

		private int _sumReitetsuAmount;

		private int _sumReishiAmount;

		private int _sumReijuAmount;

		/// <summary>
		/// Guards onClickSell so a second tap while the lock flush or decompose call is in flight
		/// is ignored; OnSellStart clears it on both its failure and its result path.
		/// </summary>
		private bool m_isCommunication = false;

		/// <summary>
		/// In initPopUp a total gets _overLimitColor when owned amount plus the sale total would
		/// pass the master NumLimit, otherwise _underLimitColor.
		/// </summary>
		[SerializeField]
		private Color _underLimitColor;

		[SerializeField]
		private Color _overLimitColor;

		/// <summary>
		/// Rebuilds the list from userEquipDataList and, on the first call with user data, wires
		/// the buttons and sort controls. The order toggle, the sort popup, the clear button and
		/// sellSuccess all call it again after OnDestroyColumn, so it must work with only the list
		/// argument. It always ends with the sell button disabled.
		/// </summary>
		public void initialize(List<EquipItemInfo> userEquipDataList, UserBasicInfo userData = null, Action requestUpdate = null)
		{
			// The pending lock list and its timer are set up once and kept across later calls.
			if (m_changedLockEquipments == null)
			{
				// DateTime.MinValue means no lock changes are pending; Update and OnDestroy send
				// only when the time differs from it.
				m_lastLockedTime = DateTime.MinValue;
				m_changedLockEquipments = new List<long>();
			}

			if (_userData == null)
			{
				_userData = userData;
				this.requestUpdate = requestUpdate;

				_sellBtn.onClick.AddListener(() =>
				{  //売却ボタンをタップされたとき

					onClickSellBtn(); //popUP生成する

				});

				_clearBtn.onClick.AddListener(onClickClearBtn);
				resetSelectingEquipmentItemInfo();

				// The toggle and arrow visuals start from the saved order of the decompose sort
				// scene, which dataSort also reads.
				UserSortInfo.SortCondition sortCond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.decompose);
				_orderToggle.isOn = sortCond.isAsc;
				_orderToggle.targetGraphic.enabled = !sortCond.isAsc;
				_descObj.SetActive(!sortCond.isAsc);
				_ascObj.SetActive(sortCond.isAsc);

				// Flipping the order swaps the arrow objects, stores the new order in the
				// condition and rebuilds the scroll through initialize.
				_orderToggle.onValueChanged.AddListener((bool isAsc) =>
				{
					if (isAsc)
					{
						_orderToggle.targetGraphic.enabled = false;
						_descObj.SetActive(false);
						_ascObj.SetActive(true);
					}
					else
					{
						_orderToggle.targetGraphic.enabled = true;
						_descObj.SetActive(true);
						_ascObj.SetActive(false);
					}
					sortCond.isAsc = isAsc;
		
					dataSort();
					_infinityScroll.OnDestroyColumn();
					//売却ボタンの選択状態を解除
					//売却ボタンを非活性の状態にする

					initialize(_userEquipItemAllList);	//イニシャライズメソッドの呼び出し

				});




				_sortBtn.onClick.AddListener(() =>
				{
					// The sort popup is parented to the canvas named UIFrontCanvas in the common
					// layer set.
					var parent = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();

					UISortPopUp sortPopup = UISortPopUp.create(parent.transform, Vector3.zero);
				

					// After the popup's condition is applied, the scroll is rebuilt and the
					// selection and side panel are cleared, since the picked items may no longer
					// be shown.
					sortPopup.initialize("装備ソート", UserSortInfo.SORT_SCENE.decompose, () => {
						

						_infinityScroll.OnDestroyColumn();
						dataSort();
						_selectedItemList.Clear();
						resetSelectingEquipmentItemInfo();
						initialize(_userEquipItemAllList);

					
					}, UISortUtility.decimateEquipmentSortTypeList, UISortUtility.decimateJobTypeList);
				});

			}

			_userEquipEquipmentItemBaseList.Clear();

			_userEquipItemAllList = userEquipDataList;
			_labelText.text = UISortUtility.sortTypeDic[GameManager.getInstance.user.userSortInfo.GetSortType(UserSortInfo.SORT_SCENE.decompose)];

			dataSort();

			for (int i = 0; i < _userEquipItemShowList.Count; i++)
			{
				_userEquipEquipmentItemBaseList.Add(_userEquipItemShowList[i]);
			}



			// Lines needed for ROWCOUNT icons each: 10 items give 10 / 4 = 2 with remainder 2, so
			// 3 lines; 8 items give exactly 2; an empty list still gets 1 line.
			_columCount = userEquipDataList.Count / ROWCOUNT;

			if (_columCount == 0)
			{
				_columCount = 1;
			}
			else if (_userEquipItemShowList.Count % ROWCOUNT > 0)
			{
				_columCount = _columCount + 1;
			}

			_itemControllerLimited.setMax(_columCount);

			// The cell prefab is loaded on each call; setItemIconInit runs on each created cell to
			// attach the click, init and update actions.
			string wPrefabName = "Prefabs/UI/BlackSmith/UISellItemIcon";
			GameObject wResource = (GameObject)LoadManager.load(wPrefabName);
			_infinityScroll.initialize(wResource.GetComponent<UIBaseInfo>(), _userEquipEquipmentItemBaseList, ROWCOUNT, setItemIconInit);


			initBtnState();
		}

		//売却ボタンと売却ボタンに表記する文言を非活性の状態にする
		private void initBtnState()
		{
			_sellBtn.interactable = false;
			_sellBtnText.color = _disabledColor;
		}

		private Action requestUpdate = null;

		/// <summary>
		/// Sends pending lock changes once SEND_LOCK_STATE_MARGIN_TIME seconds have passed since
		/// the last toggle, so quick toggles go out as one request; a toggle at t and another at
		/// t+4 are sent at about t+14.
		/// </summary>
		private void Update()
		{
			if (m_lastLockedTime != DateTime.MinValue && Util.Now - m_lastLockedTime > TimeSpan.FromSeconds(SEND_LOCK_STATE_MARGIN_TIME))
			{
				sendLockState();
			}
		}

		/// <summary>
		/// Sends any changes still pending when the object is destroyed, since Update will no
		/// longer run to flush them.
		/// </summary>
		private void OnDestroy()
		{
			if (m_lastLockedTime != DateTime.MinValue)
			{
				sendLockState();
			}
		}

		//売却対象の隣に表示されるに選択アイテムの情報を非表示する
		private void resetSelectingEquipmentItemInfo()
		{
			_selectingEquipmentItemImage.enabled = false;
			_selectingEquipmentItemName.text = string.Empty;
			_obtainReitetsuText.text = string.Empty;
			_obtainReishiText.text = string.Empty;
			_obtainReijuText.text = string.Empty;
		}

		/// <summary>
		/// アイテムを選ぶリストに表示するアイテムをソートして_userEquipItemShowListに格納する
		/// </summary>
		private void dataSort()
		{
			UserSortInfo.SortCondition sortCond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.decompose);
			// Refine and sort work on the result of Clone, not on _userEquipItemAllList itself,
			// which stays the source for every later rebuild.
			_userEquipItemShowList = _userEquipItemAllList.Clone();

			_userEquipItemShowList = UISortUtility.refineEquipment(_userEquipItemShowList, sortCond);

			_userEquipItemShowList = UISortUtility.sortEquipment(_userEquipItemShowList, sortCond.sortType, sortCond.isAsc);

		}


		//アイテムアイコンにアイテム情報を設定するメソッド
		public void itemIconSet(UIBaseInfo icon, DataInfoBase data)
		{
			SellItemIcon itemIcon = (SellItemIcon)icon;
			itemIcon.itemData = data;

			EquipItemInfo itemData = (EquipItemInfo)itemIcon.itemData;

			// The image may still be loading; the callback applies it only if the cell still shows
			// the same equipmentId, otherwise a late load would paint another item's image on a
			// reused cell.
			var container = UIResourceStorage.getInstance().getImageWithLoad(itemData.equipmentId, UIResourceStorage.ImageResourceCategory.EquipmentIcon, () =>
			{
				if (itemIcon != null && itemData.equipmentId == ((EquipItemInfo)((SellItemIcon)icon).itemData).equipmentId)
				{
					var c = UIResourceStorage.getInstance().getImage(itemData.equipmentId, UIResourceStorage.ImageResourceCategory.EquipmentIcon);
					itemIcon.itemIcon.sprite = c.sprite;
					itemIcon.itemIcon.material = c.material;
				}
			});


			// Whatever the container holds now is shown until the load callback replaces it.
			itemIcon.itemIcon.sprite = container.sprite;
			itemIcon.itemIcon.material = container.material;

			itemIcon.itemName.text = itemData.name;
			itemIcon.reitetsuAmountText.text = itemData.reitetsuAmount.ToString();
			itemIcon.reishiAmountText.text = itemData.reishiAmount.ToString();
			itemIcon.reijuAmountText.text = itemData.reijuAmount.ToString();
			itemIcon.isEquipMark.SetActive(itemData.isEquipment);

			// Old listeners are removed before isOn is set, so this programmatic change neither
			// fires a handler bound to the cell's previous item nor records a lock change.
			itemIcon.lockToggle.onValueChanged.RemoveAllListeners();
			itemIcon.lockToggle.isOn = itemData.isProtect;
			itemIcon.lockToggle.targetGraphic.enabled = !itemIcon.lockToggle.isOn;
			// Locked or equipped items can't be tapped for sale.
			itemIcon.button.interactable = !itemIcon.lockToggle.isOn && !itemData.isEquipment;


			// A user toggle updates isProtect, drops the item from the selection if it was picked,
			// and queues its guid in changeLockState for a delayed send.
			itemIcon.lockToggle.onValueChanged.AddListener((bool isLock) =>
			{
				if (isLock)
				{
					itemIcon.lockToggle.targetGraphic.enabled = false;

					if (itemData != null)
					{
						itemData.isProtect = true;
					}

					itemIcon.button.interactable = false;
				}
				else
				{
					itemIcon.lockToggle.targetGraphic.enabled = true;

					if (itemData != null)
					{
						itemData.isProtect = false;
					}

					itemIcon.button.interactable = true && !itemData.isEquipment;
				}

				// A newly locked item must not stay in the sale selection.
				if (_selectedItemList.Contains(itemData))
				{
					_selectedItemList.Remove(itemData);
					_sellBtn.interactable = _selectedItemList.Count != 0;
					_infinityScroll.UpdateColumn();
				}

				changeLockState(itemData.guid);
			});

			itemIcon.refreshIcon();
		}

		//アイテムアイコンの初期設定をする
		public void setItemIconInit(UIBaseInfo icon)
		{
			SellItemIcon itemIcon = (SellItemIcon)icon;

			//アイコンをタップしたとき、ボタンをタップしたとき、アップデートしたとき、メソッドを実行する。
			icon.setOnClick(setOnClickItemIcon);
			icon.setInitIconAction(itemIconSet);
			icon.setStateChangeAction(onUpdate);
			itemIcon.button.onClick.AddListener(delegate { itemIcon.onClickItemIcon(); });
		}

		/// <summary>
		/// 売却するアイテムをタップしたとき、
		/// 選択済みなら選択を解除し、未選択なら選択上限まで選択に追加する。
		/// また、獲得素材数を表記するためのラベルを設定する。
		/// </summary>
		/// <param name="icon"></param>
		public void setOnClickItemIcon(UIBaseInfo icon)
		{
			SellItemIcon tappedIcon = (SellItemIcon)icon;
			EquipItemInfo tappedIconData = (EquipItemInfo)tappedIcon.itemData;

			// Membership is checked by guid, not by reference, so a different EquipItemInfo object
			// for the same piece still counts as selected.
			bool isCheckEquipItem = _selectedItemList.Any(n => n.guid == tappedIconData.guid);
			bool isCanSelect = _selectedItemList.Count < CANSELECTITEMMAXCOUNT;

			// Deselecting clears the side panel entirely even if other items remain picked, while
			// selecting shows the tapped item there.
			if (isCheckEquipItem)
			{
				resetSelectingEquipmentItemInfo();
				var notSelectingEquipment = _selectedItemList.FirstOrDefault(n => n.guid == tappedIconData.guid);
				_selectedItemList.Remove(notSelectingEquipment);

			}
			else if (isCanSelect)
			{
				_selectedItemList.Add(tappedIconData);

				_selectingEquipmentItemImage.enabled = true;
				var c = UIResourceStorage.getInstance().getImage(tappedIconData.equipmentId, UIResourceStorage.ImageResourceCategory.EquipmentIcon);
				_selectingEquipmentItemImage.sprite = c.sprite;
				_selectingEquipmentItemImage.material = c.material;

				_selectingEquipmentItemName.text = tappedIconData.name;
				_obtainReitetsuText.text = "×" + tappedIconData.reitetsuAmount.ToString();
				_obtainReishiText.text = "×" + tappedIconData.reishiAmount.ToString();
				_obtainReijuText.text = "×" + tappedIconData.reijuAmount.ToString();
			}

			// Refreshes the visible cells so onUpdate can redraw their selected marks.
			_infinityScroll.UpdateColumn();

			//売却のボタンと売却ボタン内に書かれているテキストのカラー、選択状態を変える
			//トグルの選択数が0のとき、売却ボタンと文字の色を非活性状態にする
			bool isSelected = _selectedItemList.Count > 0;
			_sellBtn.interactable = isSelected;
			_sellBtnText.color = isSelected ? _enabledColor : _disabledColor;



		}



		//ロックボタンをタップしたときのメソッド。ロックのON/OFの切り替え
		public void onLockItem()
		{
			// Copies each shown item's isProtect2 into isProtect; items filtered out of the shown
			// list keep their value.
			for (int i = 0; i < _userEquipItemShowList.Count; i++)
			{
				_userEquipItemShowList[i].isProtect = _userEquipItemShowList[i].isProtect2;
			}
		}

		//ロックメニューボタンをタップしたとき、売却を選択するボタンと選択数を0にする。
		public void onClickProtectMenu(bool isFlag)
		{
			// isFlag is not read here; the selection is dropped and the visible cells are redrawn.
			_selectedItemList.Clear();
			_infinityScroll.UpdateColumn();
		}

		//ロックメニューボタンをタップしたとき、その中のボタンで全解除ボタンを押したとき
		//選択を全て解除する
		public void onClickSelectCollectively(bool isFlag)
		{
			// Both values of isFlag take the same path; sellSuccess calls it with false.
			if (isFlag)
			{
				_selectedItemList.Clear();
				_infinityScroll.UpdateColumn();
			}
			else
			{
				_selectedItemList.Clear();
				_infinityScroll.UpdateColumn();
			}
		}




		//アップデートする毎に実行されるメソッド
		public void onUpdate(UIBaseInfo icon)
		{
			// Called for each cell refresh; the icon sets its own button state and selected look
			// from the passed selection list.
			SellItemIcon tappedIcon = (SellItemIcon)icon;
			EquipItemInfo tappedIconData = (EquipItemInfo)tappedIcon.itemData;
			tappedIcon.changeButtonInteractable();
			tappedIcon.selectedIcon(_selectedItemList);
		}

		/// <summary>
		/// Entry point from the popup's sell button; the stored popup is closed once OnSellStart
		/// finishes.
		/// </summary>
		public void onClickSell(SellPopUpWindow popUpWindow)
		{
			if (m_isCommunication)
			{
				return;
			}
			m_isCommunication = true;

			_popUpWindow = popUpWindow;
			StartCoroutine(OnSellStart());
		}

		private SellPopUpWindow _popUpWindow = null;

		/// <summary>
		/// Holds the loading overlay across two server calls: pending lock changes are flushed
		/// first, and isComplete is polled each frame, so the decompose request goes out only after
		/// the lock send reports back.
		/// </summary>
		private IEnumerator OnSellStart()
		{
			APIManager.instance.ShowLoading();

			bool isSuccess = false;
			bool isComplete = false;

			sendLockState(() =>
			{
				isSuccess = true;
				isComplete = true;
			}, () =>
			{
				isSuccess = false;
				isComplete = true;
			});

			while (!isComplete)
			{
				yield return null;
			}

			// If the lock send fails, nothing is decomposed; the guard, the overlay and the popup
			// are reset and the failure message is shown.
			if (!isSuccess)
			{
				m_isCommunication = false;
				APIManager.instance.CloseLoading();

				if (null != _popUpWindow)
				{
					_popUpWindow.onClickBackBtn();
				}

				showSellFailPopup();
				yield break;
			}

			UnityAction<APIResult> _finishCallback = new UnityAction<APIResult>((APIResult _result) =>
			{
				if (_result.isError)
				{
					showSellFailPopup();
				}
				else
				{
					// The response lists changed materials by category; for each of the three
					// category codes the first entry's Detail counts are summed, and a missing
					// category leaves that total at 0.
					List<DecomposeEquipmentRcvMessage.MaterialSubMessage> l = ((DecomposeEquipmentRcvMessage)_result.ResultMessage).ModifiedMaterial;
					DecomposeEquipmentRcvMessage.MaterialSubMessage materialReitetsuInfo = l.Where(x => x.MaterialCategory == 6000).FirstOrDefault();
					DecomposeEquipmentRcvMessage.MaterialSubMessage materialReishiInfo = l.Where(x => x.MaterialCategory == 6100).FirstOrDefault();
					DecomposeEquipmentRcvMessage.MaterialSubMessage materialReijuInfo = l.Where(x => x.MaterialCategory == 6200).FirstOrDefault();
					int reitetsuNum = 0;
					int reishiNum = 0;
					int reijuNum = 0;

					if (materialReitetsuInfo != null)
					{
						reitetsuNum = materialReitetsuInfo.Detail.Sum(x => x.Num);
					}

					if (materialReishiInfo != null)
					{
						reishiNum = materialReishiInfo.Detail.Sum(x => x.Num);
					}

					if (materialReijuInfo != null)
					{
						reijuNum = materialReijuInfo.Detail.Sum(x => x.Num);
					}

					var parent = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();

					if (parent != null)
					{
						// sellSuccess is handed to the result popup, which gets the three summed
						// totals.
						StartCoroutine(BlacksmithSellResultPopup.loadAndCreatePopup(parent.transform, reitetsuNum, reishiNum, reijuNum, sellSuccess));
					}
					else
					{
						DialogUtility.ShowErrorDialogBackTitle();
					}
				}

				// Reached after both error and success, so the guard and the overlay are released
				// once the server answers.
				m_isCommunication = false;
				APIManager.instance.CloseLoading();

				if(null != _popUpWindow)
				{
					_popUpWindow.onClickBackBtn();
				}
			});

			{
				// The guids of the picked items form the decompose request; the yield waits for
				// the call's coroutine.
				List<long> equipments = new List<long>();
				foreach (EquipItemInfo wItem in _selectedItemList)
				{
					equipments.Add(wItem.guid);
				}
				yield return APICall.DecomposeEquipment(_finishCallback, equipments);
			}
		}

		/// <summary>
		/// Resets the selection and the side panel, rebuilds the scroll from the user's current
		/// equipment list, and notifies the owner through requestUpdate.
		/// </summary>
		private void sellSuccess()
		{
			GameManager.getInstance.UI.HUD.requestUpdate();
			onClickSelectCollectively(false);
			_infinityScroll.OnDestroyColumn();
			_selectedItemList.Clear();
			resetSelectingEquipmentItemInfo();
			
			_userEquipItemAllList = GameManager.getInstance.user.userItemInfo.equipmentList;
			initialize(_userEquipItemAllList);

			if(requestUpdate != null)
			{
				requestUpdate();
			}
		}

		/// <summary>
		/// Falls back to the title-return error dialog when UIFrontCanvas can't be found.
		/// </summary>
		private void showSellFailPopup()
		{
			var parent = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
			if (parent != null)
			{
				DialogUtility.ShowCommmonMiniPopup(parent.transform, "解体に失敗しました", null);
			}
			else
			{
				DialogUtility.ShowErrorDialogBackTitle();
			}
		}

		//売却実行ボタンをタップしたとき、ポップアップを生成して情報をアップデートする。
		//もしポップアップが生成されていたら、そのポップアップをアップデートする。
		public void onClickSellBtn()
		{
			// The confirm popup is kept in UIBlackSmithManager.popUpWindow and built once; later
			// opens refill it and call Reopen, so its button listeners are added only at creation.
			if (UIBlackSmithManager.popUpWindow == null)
			{
				// Unlike the other popups, this one is parented to FrontCanvas of myPageLayerSet.
				var parent = GameManager.getInstance.UI.myPageMapMain.myPageLayerSet.m_Canvases.Where(x => x.name == "FrontCanvas").FirstOrDefault();
				if (parent != null)
				{
					StartCoroutine(SellPopUpWindow.loadAndCreatePopup(parent.transform, false, (SellPopUpWindow popup) => 
					{
						UIBlackSmithManager.popUpWindow = popup;
						initPopUp();
						popUpBtnSet();
					}));
				}
				else
				{
					DialogUtility.ShowErrorDialogBackTitle();
				}
			}
			else
			{
				initPopUp();
				UIBlackSmithManager.popUpWindow.Reopen();
			}
		}

		//クリアボタンをタップしたとき、売却対象のリストを削除して、全て選択解除する
		//\売却対象の隣に表示されるに選択アイテムの情報を非表示する
		//売却ボタンを解除する。
		private void onClickClearBtn()
		{
			_selectedItemList.Clear();
			resetSelectingEquipmentItemInfo();
			_infinityScroll.OnDestroyColumn();

			initialize(_userEquipItemAllList);

			//売却ボタンの選択状態を解除
			//売却ボタンを非活性の状態にする
			_sellBtn.interactable = false;
			_sellBtnText.color = _disabledColor;
		}

		/// <summary>
		/// Each call adds another listener to both popup buttons, so it runs only when the popup is
		/// first created.
		/// </summary>
		public void popUpBtnSet()
		{
			UIBlackSmithManager.popUpWindow.sellBtn.onClick.AddListener(() => { onClickSell(UIBlackSmithManager.popUpWindow); });
			UIBlackSmithManager.popUpWindow.backBtn.onClick.AddListener(() => { UIBlackSmithManager.popUpWindow.onClickBackBtn(); });
		}

		public void initPopUp()
		{
			// Rebuilds the popup contents from _selectedItemList; onClickSellBtn calls it before
			// each showing.
			SellPopUpWindow popUp = UIBlackSmithManager.popUpWindow;
			popUp.setContentInfo(false);

			// All slots are hidden first, then one slot per picked item is shown in order, so each
			// picked item needs a slot; CANSELECTITEMMAXCOUNT keeps the count at ten or fewer.
			for (int i = 0; i < popUp.sellMultipleInfoItemIcon.Length; i++)
			{
				popUp.sellMultipleInfoItemIcon[i].enabled = false;
			}

			_sumReitetsuAmount = 0;
			_sumReishiAmount = 0;
			_sumReijuAmount = 0;

			for (int i = 0; i < _selectedItemList.Count; i++)
			{
				popUp.sellMultipleInfoItemIcon[i].enabled = true;
				// wIndex is a per-iteration copy for the load callback; the callback also checks
				// that the slot is still active and still holds the same equipmentId, since the
				// selection may change before the image arrives.
				int wIndex = i;
				// リソース読み込み
				string wEquipmentId = _selectedItemList[i].equipmentId;
				ImageContainer c = UIResourceStorage.getInstance().getImageWithLoad(wEquipmentId, UIResourceStorage.ImageResourceCategory.EquipmentIcon, () =>
				{
					if (popUp.sellMultipleInfoItemIcon[wIndex].IsActive() && _selectedItemList.Count() > wIndex && _selectedItemList[wIndex].equipmentId == wEquipmentId)
					{
						var container = UIResourceStorage.getInstance().getImage(wEquipmentId, UIResourceStorage.ImageResourceCategory.EquipmentIcon);
						if (container != null)
						{
							popUp.sellMultipleInfoItemIcon[wIndex].sprite = container.sprite;
							popUp.sellMultipleInfoItemIcon[wIndex].material = container.material;
						}
					}
				});

				if (c != null)
				{
					popUp.sellMultipleInfoItemIcon[i].sprite = c.sprite;
					popUp.sellMultipleInfoItemIcon[i].material = c.material;
				}

				// Totals add each picked item's amounts; three items with 5, 2 and 4 reitetsu show
				// 11.
				_sumReitetsuAmount += _selectedItemList[i].reitetsuAmount;
				_sumReishiAmount += _selectedItemList[i].reishiAmount;
				_sumReijuAmount += _selectedItemList[i].reijuAmount;
			}

			System.Collections.Generic.Dictionary<string, MasterItemInfo> wItems = GameManager.getInstance.master.dicItemInfo;

			popUp.reitetsuAmountText.text = _sumReitetsuAmount.ToString();

			// With a NumLimit of 100, 95 already owned and 11 incoming, 106 > 100 picks
			// _overLimitColor; a missing master entry counts as under the limit.
			if (wItems.ContainsKey("60001") && (wItems["60001"].NumLimit < GameManager.getInstance.user.userBaseInfo.userEquipReitetsuAmount + _sumReitetsuAmount))
			{
				popUp.reitetsuAmountText.color = _overLimitColor;
			}
			else
			{
				popUp.reitetsuAmountText.color = _underLimitColor;
			}

			popUp.reishiAmountText.text = _sumReishiAmount.ToString();

			if (wItems.ContainsKey("61001") && (wItems["61001"].NumLimit < GameManager.getInstance.user.userBaseInfo.userEquipReishiAmount + _sumReishiAmount))
			{
				popUp.reishiAmountText.color = _overLimitColor;
			}
			else
			{
				popUp.reishiAmountText.color = _underLimitColor;
			}

			popUp.reijuAmountText.text = _sumReijuAmount.ToString();

			if (wItems.ContainsKey("62001") && (wItems["62001"].NumLimit < GameManager.getInstance.user.userBaseInfo.userEquipReijuAmount + _sumReijuAmount))
			{
				popUp.reijuAmountText.color = _overLimitColor;
			}
			else
			{
				popUp.reijuAmountText.color = _underLimitColor;
			}
		}

		private List<long> m_changedLockEquipments;	// ロック状態変更があったところ
		private DateTime m_lastLockedTime;	// ロック状態を最後に変更した時刻

		/// <summary>
		/// Tracks net changes: toggling the same guid a second time removes it from the list again.
		/// Each change restarts the wait before sending, and when the list empties the wait is
		/// disarmed.
		/// </summary>
		private void changeLockState(long userEquipmentId)
		{
			if(m_changedLockEquipments.Contains(userEquipmentId))
			{
				// ロック状態を元に戻した場合は配列から削除
				m_changedLockEquipments.Remove(userEquipmentId);

				// 配列がなくなったら送信できそうなタイミングをなくしておく
				if(m_changedLockEquipments.Count == 0)
				{
					m_lastLockedTime = DateTime.MinValue;
				}
				else
				{
					m_lastLockedTime = Util.Now;
				}
			}
			else
			{
				// ロック状態を変更した場合は配列に格納
				m_changedLockEquipments.Add(userEquipmentId);
				m_lastLockedTime = Util.Now;
			}
		}

		/// <summary>
		/// With no callbacks the send doesn't wait and the list is cleared at once; with callbacks
		/// it waits in a coroutine. An empty list counts as success right away, which lets
		/// OnSellStart go straight to the decompose call.
		/// </summary>
		private void sendLockState(Action sendSuccessCallback = null, Action sendFailCallback = null)
		{
			if(m_changedLockEquipments.Count > 0)
			{
				if(sendSuccessCallback == null && sendFailCallback == null)
				{
					// 成功といった途中結果を知る必要時がない場合は待たずに送ってしまう
					APICall.UpdateProtectEquipmentNoWait(null, m_changedLockEquipments);
					m_changedLockEquipments.Clear();
					m_lastLockedTime = DateTime.MinValue;
				}
				else
				{
					// 成功と言った途中結果を知る必要がある場合はコルーチンで待つ必要がある
					StartCoroutine(APICall.UpdateProtectEquipment((APIResult _result) =>
					{
						if (_result.isError)
						{
							// ロック状態を送れなかった場合はもう一度送る必要があるので
							// もう一度送れるようにロック状態を送信可能時刻に設定してindexをそのまま保持しておく
							m_lastLockedTime = Util.Now;

							APIManager.instance.CloseLoading();


							var parent = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();

							if (parent != null)
							{

								DialogUtility.ShowCommmonMiniPopup(transform, "解体に失敗しました", null);
							}
							else
							{
								DialogUtility.ShowErrorDialogBackTitle();
							}

							if (sendFailCallback != null)
							{
								sendFailCallback();
							}
						}
						else
						{
							m_changedLockEquipments.Clear();

							// 送れた場合は配列やロック状態送信可能時刻を消去する
							if (sendSuccessCallback != null)
							{
								sendSuccessCallback();
							}
						}
					}, m_changedLockEquipments));
					// Set as soon as the coroutine starts, so Update won't send the same list
					// again while waiting; the error branch rearms the timer and keeps the list,
					// so a retry follows about ten seconds later.
					m_lastLockedTime = DateTime.MinValue;
				}
			}
			else 
			{
				if (sendSuccessCallback != null)
				{
					sendSuccessCallback();
				}
			}
		}

		/// <summary>
		/// Seconds Update waits after the last lock change before sending.
		/// </summary>
		private const double SEND_LOCK_STATE_MARGIN_TIME = 10d;	// ロック状態情報の送信までの猶予時間
	}
}
