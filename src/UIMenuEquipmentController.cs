/*
 * Drives the equipment tab. It builds a filtered and sorted grid of the user's equipment in an
 * infinite scroll, tracks the selected item for the info plate, lets each icon toggle the item's
 * lock, and runs the sell flow through the decompose request. Lock toggles are collected as
 * pending guids and sent to the server in three cases: from Update after 10 quiet seconds, from
 * OnDestroy, or, with callbacks, right before a sell, so that protection is current. initialize
 * must run first, because it creates the pending list and wires the buttons. scrollInit re-reads
 * the user's list, refines and sorts it, and binds icons through setItemIconInit, itemIconSet and
 * onUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Lambda.Net;

namespace Lambda
{
    /// <summary>
    /// マイメニューの装備タブ　メインビューコントローラー
    /// </summary>
    public class UIMenuEquipmentController : MonoBehaviour
    {
        /// <summary>
        /// Scene-assigned view; every widget the controller touches is reached through it.
        /// </summary>
        [Header("SetObj")]
        [SerializeField]
        private UIMenuEquipmentView _equipmentView;
        public UIMenuEquipmentView equipmentView
        {
            get { return _equipmentView; }
        }

        /// <summary>
        /// Refers to the user's live equipment list and is reassigned in initialize and scrollInit;
        /// dataRefine works on a clone of it, so refinement does not reorder or shrink this list.
        /// </summary>
        private List<EquipItemInfo> _userEquipmentList;
        /// <summary>
        /// The same list instance is handed to the infinite scroll; scrollInit clears and refills
        /// it with the refined, sorted items.
        /// </summary>
        private List<DataInfoBase> _userEquipmentBaseList = new List<DataInfoBase>();

        /// <summary>
        /// Item shown in the info plate and sent by the sell request; null means nothing is
        /// selected, and it is reset after a successful sell and when a sort is decided.
        /// </summary>
        private EquipItemInfo _selectedItemData;
        /// <summary>
        /// ロックの変化を通信していない装備
        /// </summary>
        private List<long> m_changedLockEquipments;
        /// <summary>
        /// 最終ロック通信時間
        /// </summary>
        DateTime m_lastLockedTime = DateTime.MinValue;
        /// <summary>
        /// Icons per row; used both for the row-count calculation and when initializing the scroll.
        /// </summary>
        private const int ROWCOUNT = 4;
        /// <summary>
        /// Output of dataRefine, then replaced by the sorted list from dataSort; both assign a new
        /// list rather than editing this one.
        /// </summary>
        private List<EquipItemInfo> _refineItemList = new List<EquipItemInfo>();
        /// <summary>
        /// Created lazily on the first setInitEquipmentUpperLimit call and reused afterwards.
        /// </summary>
        private UpperLimitViewer _equipmentUpperLimitViewer;

        /// <summary>
        /// 通信中かどうか
        /// </summary>
        bool m_isCommunication = false;
        /// <summary>
        /// ロック変化を通信に送るかどうか判定するための、最小時間
        /// </summary>
        private const double LOCK_COMMUNICATION_MARGIN_TIME = 10.0;

        /// <summary>
        /// m_lastLockedTime equal to MinValue means no lock change is pending. Each toggle restarts
        /// the timer, so bursts are batched: toggles at t=0 and t=4 are sent together once more
        /// than 10 seconds pass after t=4, at about t=14.
        /// </summary>
        void Update()
        {
            if (m_lastLockedTime != DateTime.MinValue)
            {
                if (Util.Now - m_lastLockedTime > TimeSpan.FromSeconds(LOCK_COMMUNICATION_MARGIN_TIME))
                {
                    sendLockState();
                }
            }
        }

        /// <summary>
        /// Sends pending lock changes without waiting, so toggles made within the last 10 seconds
        /// are not dropped when the tab is destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (m_lastLockedTime != DateTime.MinValue)
            {
                sendLockState();
            }
        }

        #region function
        /// <summary>
        /// 初期化
        /// </summary>
        public void initialize()
        {
            var game = GameManager.getInstance;

            var userGameInfo = game.user;
            _userEquipmentList = userGameInfo.userItemInfo.equipmentList;
            // Clears the selection flag on every item so no stale selection survives re-entering
            // the tab.
            foreach (EquipItemInfo iteminfo in _userEquipmentList)
            {
                iteminfo.isSelected = false;
            }

            // The pending-lock list must exist before any icon handler calls changeLockState or
            // sendLockState.
            m_changedLockEquipments = new List<long>();
            m_isCommunication = false;

            scrollInit();
            setInitEquipmentUpperLimit();
            resetSelectingEquipment();
            // Declared outside the lambdas so that the confirm and cancel callbacks both reach the
            // dialog returned by ShowEquipmentDialog.
            UIEquipmentDialog dlg = null;

            _equipmentView.equipmentInfoPlate.equipSellBtn.onClick.AddListener(() =>
            {
                dlg = DialogUtility.ShowEquipmentDialog(_selectedItemData, () =>
                {
                    // The flag stops a second confirm from starting a second sell coroutine. The
                    // back button, header and footer stay disabled until the sell result callback
                    // or the failure popup's close callback enables them again.
                    if (!m_isCommunication)
                    {
                        m_isCommunication = true;
                        UIManager ui = game.UI;
                        ui.setInteractableBackButton(false);
                        ui.setInteractableCommonHeader(false);
                        ui.setInteractiveMypageFooter(false);

                        StartCoroutine(SellCommunication(dlg));
                    }
                }, () => {
                    // Cancel is ignored while a request is in flight, so the dialog stays open
                    // until the sell result closes it.
                    if (!m_isCommunication && dlg != null)
                        dlg.OnClose();
                });
            });

            // isAsc on shows the up arrow and hides the toggle graphic. The preference is stored
            // before the grid is rebuilt, because scrollInit reads the stored order back.
            _equipmentView.orderToggle.onValueChanged.AddListener((isAsc) =>
            {
                _equipmentView.upObj.SetActive(isAsc);
                _equipmentView.downObj.SetActive(!isAsc);
                _equipmentView.orderToggle.targetGraphic.enabled = !isAsc;
                game.user.userSortInfo.SetIsASC(UserSortInfo.SORT_SCENE.userEquipment, isAsc);
                _equipmentView.infiniteScroll.OnDestroyColumn();
                scrollInit();
            });

            _equipmentView.sortBtn.onClick.AddListener(() =>
            {
                // Popups are parented to the front canvas, found by name among the common layer
                // canvases.
                var Popups = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
                UISortPopUp sortPopup = UISortPopUp.create(Popups.transform);
                sortPopup.initialize("装備ソート", UserSortInfo.SORT_SCENE.userEquipment, () =>
                {
                    onClickDecide(sortPopup);
                }, UISortUtility.decimateEquipmentSortTypeList, UISortUtility.decimateJobTypeList);
            });
        }

        /// <summary>
        /// Runs in two phases. First it sends any pending lock changes with callbacks and polls
        /// once per frame until one of them fires. A failed lock update aborts before the decompose
        /// request, so an item unlocked locally but not on the server is never sold. The second
        /// phase decomposes only the selected item, and finish restores the UI.
        /// </summary>
        IEnumerator SellCommunication(UIEquipmentDialog dlg)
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
            while (isComplete == false)
            {
                yield return null;
            }
            // On this path, sendLockState has already closed the loading indicator and shown the
            // failure popup; the flag is cleared so the user can try again.
            if( !isSuccess)
            {
                APIManager.instance.CloseLoading();

                m_isCommunication = false;
                sellFail(dlg);
                yield break;
            }

            // Shared completion for the decompose request: it picks success or failure, clears the
            // in-flight flag, hides loading and re-enables navigation if the UI manager still
            // exists.
            UnityEngine.Events.UnityAction<APIResult> finish = delegate (APIResult _result) {
                if (_result.isError)
                {
                    sellFail(dlg);
                }
                else
                {
                    sellSuccess(_result, dlg);
                }
                m_isCommunication = false;

                APIManager.instance.CloseLoading();

                //ローディング終了と同時にボタンを有効化
                UIManager ui = GameManager.getInstance.UI;
                if (ui != null)
                {
                    ui.setInteractableBackButton(true);
                    ui.setInteractableCommonHeader(true);
                    ui.setInteractiveMypageFooter(true);
                }
            };

            //通信
            var list = new List<long>();
            // The request list always holds exactly one guid, the currently selected item.
            list.Add(_selectedItemData.guid);
            yield return APICall.DecomposeEquipment(finish, list);
        }

        /// <summary>
        /// 売却成功
        /// </summary>
        private void sellSuccess(APIResult result, UIEquipmentDialog dlg)
        {
            //ダイアログを閉じる
            dlg.OnClose();

            //結果表示用に獲得した素材量を取得
            var resultMessage = (DecomposeEquipmentRcvMessage)result.ResultMessage;
            // Three material categories, matched by fixed category codes, are each looked up once,
            // and their detail counts are summed. For example, details with Num 2 and 3 give 5,
            // and a category absent from the response stays 0.
            var materialList = resultMessage.ModifiedMaterial;
            var model_5000 = materialList.Where(x => x.MaterialCategory == 6000).FirstOrDefault();
            var model_4000 = materialList.Where(x => x.MaterialCategory == 6100).FirstOrDefault();
            var model_3000 = materialList.Where(x => x.MaterialCategory == 6200).FirstOrDefault();

            int getModel_5000 = 0;
            int getModel_4000 = 0;
            int getModel_3000 = 0;

            //取得した素材がなければスルーする
            if (model_5000 != null)
            {
                getModel_5000 = model_5000.Detail.Sum(x => x.Num);
            }
            if (model_4000 != null)
            {
                getModel_4000 = model_4000.Detail.Sum(x => x.Num);
            }
            if (model_3000 != null)
            {
                getModel_3000 = model_3000.Detail.Sum(x => x.Num);
            }

			// Without the front canvas, the error dialog that returns to title is shown, and the
			// result popup and grid refresh are skipped.
			var Popups = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
			if (Popups == null) {
				DialogUtility.ShowErrorDialogBackTitle();
				return;
			}

			// When the result popup finishes, the selection is dropped and the grid is rebuilt, so
			// the decomposed item disappears and the upper-limit count is refreshed.
			StartCoroutine(BlacksmithSellResultPopup.loadAndCreatePopup(Popups.transform,getModel_5000, getModel_4000, getModel_3000, () =>
            {
                _selectedItemData = null;
                //スクロール位置まで初期化される可能性があるためスクロールを再生成 ページ読み込みと同時にそこまで処理を続行してしまうのでコルーチンでの実装を考える意味はない
                _equipmentView.infiniteScroll.OnDestroyColumn();
                scrollInit();
                setInitEquipmentUpperLimit();
                resetSelectingEquipment();
            }));
            
        }

        /// <summary>
        /// 売却失敗
        /// </summary>
        private void sellFail(UIEquipmentDialog dlg)
        {
            // The dialog closes on both outcomes; on failure a popup follows.
            dlg.OnClose();
            showSellFailedPopup();
        }

        /// <summary>
        /// 装備売却失敗ポップアップを表示
        /// </summary>
        private void showSellFailedPopup()
        {
			// The front canvas is only checked here, while the popup itself is parented to this
			// component's transform. Closing it re-enables the navigation that the sell flow
			// disabled.
			var Popups = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
			if( Popups == null) {
				DialogUtility.ShowErrorDialogBackTitle();
				return;
			}
			DialogUtility.ShowCommmonMiniPopup(
                transform,
                "装備の解体に失敗しました",
                () =>
                {
                    UIManager ui = GameManager.getInstance.UI;
                    ui.setInteractableBackButton(true);
                    ui.setInteractableCommonHeader(true);
                    ui.setInteractiveMypageFooter(true);
                }
            );
        }

        /// <summary>
        /// 決定ボタンが押された時のイベントをセット
        /// </summary>
        /// <param name="popUp"></param>
        private void onClickDecide(UISortPopUp popUp)
        {
            // Clears any selection, because the selected item may be filtered out or moved by the
            // new sort condition.
            if(_selectedItemData != null)
            {
                _selectedItemData = null;
            }
            // scrollInit below refines and sorts again from the user's list, so the grid ends up
            // built from its own pass.
            dataRefine();
            dataSort();
            //スクロール位置まで初期化される可能性があるためスクロールを再生成
            _equipmentView.infiniteScroll.OnDestroyColumn();
            scrollInit();
            setInitEquipmentUpperLimit();
            resetSelectingEquipment();
        }

        //上限値更新後の数値取得　装備画面ではこれは必要。
        private void setInitEquipmentUpperLimit()
        {
            // Created once, parented under the view's anchor without keeping world position, and
            // centered; later calls only refresh the displayed count.
            if (_equipmentUpperLimitViewer == null)
            {
                _equipmentUpperLimitViewer = UpperLimitViewer.create(UpperLimitViewer.UpperLimitType.Equipment);
                _equipmentUpperLimitViewer.transform.SetParent(_equipmentView.equipmentUpperLimitPosition.transform, false);
                _equipmentUpperLimitViewer.transform.localPosition = new Vector3(0, 0, 0);
            }
            //上限値表示初期化(更新も行っている)
            _equipmentUpperLimitViewer.update();
        }
        #endregion

        #region 共通スクロール処理
        /// <summary>
        /// スクロールの初期化
        /// </summary>
        private void scrollInit()
        {
            var user = GameManager.getInstance.user;
            // The base list is cleared before the user's current list is re-read, so items removed
            // by a sell are not shown again.
            _userEquipmentBaseList.Clear();
            _userEquipmentList = user.userItemInfo.equipmentList;
            
            dataRefine();
            dataSort();

            // Copied into the DataInfoBase list because that is the element type the infinite
            // scroll takes.
            for (int i = 0; i < _refineItemList.Count; i++)
            {
                _userEquipmentBaseList.Add(_refineItemList[i]);
            }

            var userGameInfo = GameManager.getInstance.user;
            // Keeps the toggle and its graphic in line with the stored sort order.
            _equipmentView.orderToggle.isOn = userGameInfo.userSortInfo.GetIsASC(UserSortInfo.SORT_SCENE.userEquipment);
            _equipmentView.orderToggle.targetGraphic.enabled = !_equipmentView.orderToggle.isOn;

            //--スクロールビューに表示する行数計算
            int line1 = _refineItemList.Count / ROWCOUNT;
            // Rows = ceiling(count / 4), at least 1. For example, 0 items give 1 row, 4 give 1, 5
            // give 2, 8 give 2 and 9 give 3.
            if (line1 == 0)
            {
                line1 = 1;
            }
            else
            {
                if (_refineItemList.Count % ROWCOUNT > 0)
                {
                    line1++;
                }
            }
            _equipmentView.itemControllerLimited.setMax(line1);
            //--

            string path = "Prefabs/UI/BlackSmith/UISellItemIcon";
            //アタッチされているスクリプトを取得
            GameObject obj = (GameObject)LoadManager.load(path);
            //初期化の呼び出し
            _equipmentView.infiniteScroll.initialize(obj.GetComponent<UIBaseInfo>(), _userEquipmentBaseList, ROWCOUNT, setItemIconInit);
            // Resets to the top after every rebuild.
            _equipmentView.initScrollPosition();
        }

        /// <summary>
        /// ソート処理
        /// </summary>
        private void dataSort()
        {
            // Sorts by the stored type and direction for the equipment scene.
            UserSortInfo.SortCondition condition = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.userEquipment);

            _refineItemList = UISortUtility.sortEquipment(_refineItemList, condition.sortType, condition.isAsc);

            // The label comes from sortTypeDic; a sort type missing from that dictionary throws
            // KeyNotFoundException.
            _equipmentView.sortText.text = UISortUtility.sortTypeDic[condition.sortType];
        }

        /// <summary>
        /// データ精査
        /// </summary>
        private void dataRefine()
        {
            _refineItemList.Clear();

            var user = GameManager.getInstance.user;
            UserSortInfo.SortCondition condition = user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.userEquipment);
            // Filters a clone of the user's list by the stored condition; the result replaces
            // _refineItemList.
            _refineItemList = UISortUtility.refineEquipment(_userEquipmentList.Clone(), condition);
        }

        /// <summary>
        /// アイコンの初期設定
        /// </summary>
        public void setItemIconInit(UIBaseInfo icon)
        {
            // Called for each icon the scroll creates. It registers the click, bind and refresh
            // callbacks, and the cast requires the prefab's component to be a SellItemIcon.
            var itemIcon = (SellItemIcon)icon;

            icon.setOnClick(setOnClickItemIcon);
            icon.setInitIconAction(itemIconSet);
            icon.setStateChangeAction(onUpdate);

            itemIcon.button.onClick.AddListener(() =>
            {
                itemIcon.onClickItemIcon();
            });
        }

        /// <summary>
        /// アイテムアイコンがクリックされたときの処理
        /// </summary>
        /// <param name="icon">クリックされたアイコン</param>
        private void setOnClickItemIcon(UIBaseInfo icon)
        {
            // Records the clicked item, then refreshes the visible columns so that onUpdate on
            // each icon redraws the highlight and preview.
            var itemIcon = (SellItemIcon)icon;
            EquipItemInfo iteminfo = (EquipItemInfo)itemIcon.itemData;
            _selectedItemData = iteminfo;

            _equipmentView.infiniteScroll.UpdateColumn();
        }

        /// <summary>
        /// 装備データをアイコンに設定
        /// </summary>
        /// <param name="icon">アイコン</param>
        /// <param name="data">装備データ</param>
        private void itemIconSet(UIBaseInfo icon, DataInfoBase data)
        {
            // Scroll icons are recycled, so each call rebinds an icon to new data and must replace
            // any state left from its previous item.
            var itemIcon = (SellItemIcon)icon;

            itemIcon.itemData = data;
            EquipItemInfo itemData = (EquipItemInfo)itemIcon.itemData;

            //アイコン読み込み
            ImageContainer ic = UIResourceStorage.getInstance().getImageWithLoad(itemData.equipmentId, UIResourceStorage.ImageResourceCategory.EquipmentIcon, () => {
                //読み込み完了時にまだ存在していて、かつ同じデータならステータス更新
                if( itemIcon.itemIcon != null && ((EquipItemInfo)itemIcon.itemData).equipmentId == itemData.equipmentId )
                {
                    // The load callback may run after the icon was recycled for another item, so
                    // the image is applied only if the icon still exists and still shows the same
                    // equipmentId.
                    ImageContainer tIc = UIResourceStorage.getInstance().getImage(itemData.equipmentId, UIResourceStorage.ImageResourceCategory.EquipmentIcon);
                    if( tIc != null )
                    {
                        itemIcon.itemIcon.sprite = tIc.sprite;
                        itemIcon.itemIcon.material = tIc.material;
                    }
                }
            });
            // A cached image is returned at once and applied without waiting for the callback.
            if( ic != null)
            {
                itemIcon.itemIcon.sprite = ic.sprite;
                itemIcon.itemIcon.material = ic.material;
            }

            //装備ステータス
            itemIcon.isEquipMark.SetActive(itemData.isEquipment);

            //解除状態
            itemIcon.lockToggle.onValueChanged.RemoveAllListeners();
            // Listeners were removed before this assignment, so the reused icon's old handler does
            // not fire for the new item and record a false lock change.
            itemIcon.lockToggle.isOn = itemData.isProtect;
            // The toggle graphic is hidden when the item is locked and shown when it is unlocked.
            itemIcon.lockToggle.targetGraphic.enabled = !itemIcon.lockToggle.isOn;
            // A user toggle updates isProtect at once, records the guid for a delayed send, and
            // refreshes the columns so that the preview and sell button reflect the new lock.
            itemIcon.lockToggle.onValueChanged.AddListener(delegate (bool isLock) {
                if (isLock == true)
                {
                    itemIcon.lockToggle.targetGraphic.enabled = false;
                    if (itemData != null)
                    {
                        itemData.isProtect = true;
                    }
                }
                else
                {
                    itemIcon.lockToggle.targetGraphic.enabled = true;
                    if (itemData != null)
                    {
                        itemData.isProtect = false;
                    }
                }
                
                // The guid is flipped in the pending list, so locking and then unlocking again
                // cancels out with nothing to send.
                changeLockState(itemData.guid);
                
                _equipmentView.infiniteScroll.UpdateColumn();
            });

            itemIcon.refreshIcon();
        }

        #region UI更新処理
        /// <summary>
        /// 状態変更時の処理
        /// </summary>
        private void onUpdate(UIBaseInfo icon)
        {
            // Runs on every column refresh: it syncs the lock toggle with the data, then either
            // clears the preview or highlights and previews the current selection.
            var itemIcon = (SellItemIcon)icon;

            EquipItemInfo itemInfo = (EquipItemInfo)itemIcon.itemData;
            itemIcon.lockToggle.isOn = itemInfo.isProtect;

            if (_selectedItemData == null)
            {
                resetSelectingEquipment();
            }
            else
            {
                itemIcon.selectedIcon(_selectedItemData);
                _equipmentView.equipmentInfoPlate.updatePreview(_selectedItemData);
            }
        }
        /// <summary>
        /// 新規装備選択解除時に装備情報を表示する関数
        /// </summary>
        private void resetSelectingEquipment()
        {
            // Passing null clears the info plate preview.
            _equipmentView.equipmentInfoPlate.updatePreview(null);
        }
        #endregion


        /// <summary>
        /// ロック状態を更新を送信しない
        /// </summary>
        /// <param name="userEquipmentId"></param>
        void changeLockState(long userEquipmentId)
        {
            // Tracks each guid whose lock differs from the server. Example: lock A gives [A] and
            // starts the timer; lock B gives [A,B]; unlock A gives [B] and restarts the timer;
            // unlock B empties the list and resets the time to MinValue, so Update sends nothing.
            if (m_changedLockEquipments.Contains(userEquipmentId) == true)
            {
                m_changedLockEquipments.Remove(userEquipmentId);
                if (m_changedLockEquipments.Count == 0)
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
                m_changedLockEquipments.Add(userEquipmentId);
                m_lastLockedTime = Util.Now;
            }
        }

        /// <summary>
        /// ロック状態を送信する
        /// </summary>
        void sendLockState(System.Action sendSuccessCallback = null, System.Action sendFailCallback = null)
        {
            // With nothing pending, the success callback runs at once, so a sell proceeds without
            // a lock request.
            if (m_changedLockEquipments.Count > 0)
            {
                // Without callbacks, such as from Update or OnDestroy, the request is sent without
                // waiting, and the list and timer are reset immediately.
                if (sendSuccessCallback == null && sendFailCallback == null)
                {
                    // 告知しないリクエスト
                    APICall.UpdateProtectEquipmentNoWait(null, m_changedLockEquipments);
                    m_changedLockEquipments.Clear();
                    m_lastLockedTime = DateTime.MinValue;
                }
                else
                {
                    // With callbacks, the request runs as a coroutine, and the timer is reset
                    // right away so Update does not resend while it is pending. On error, the list
                    // is kept and the timer restarted, so Update retries after 10 seconds; the
                    // list is cleared only on success.
                    StartCoroutine(
                        APICall.UpdateProtectEquipment(delegate (APIResult _result) {
                            if (_result.isError == true)
                            {
                                m_lastLockedTime = Util.Now;
                                //ローディング終了と同時にボタンを有効化
                                APIManager.instance.CloseLoading();
                                showSellFailedPopup();

                                if( sendFailCallback != null )
                                {
                                    sendFailCallback();
                                }
                            }
                            else
                            {
                                m_changedLockEquipments.Clear();
                                if (sendSuccessCallback != null)
                                {
                                    sendSuccessCallback();
                                }
                            }
                        
                        }, m_changedLockEquipments)
                    );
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
        #endregion
    }
}
