/*
 * Drives a friends menu with four mutually exclusive tabs: three scrolling lists of UserFriendInfo
 * entries and a search tab. initialize must run first. It wires every tab button on all four views
 * to changeTab, sets up the sort-order toggle of the first list, stores the three data lists and
 * builds each tab through tabInit. tabInit copies a data list into a DataInfoBase list and hands
 * it to the view's infinite scroll with a per-banner setup callback. Each banner action shows the
 * shared dialog, removes entries with that userId from its list and rebuilds that tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Linq;
using TMPro;

namespace Lambda {
    public class UIMenuFriendsController : MonoBehaviour {
        /// <summary>
        /// Tab identifiers, used as they stand; changeTab maps each one to one of the four
        /// serialized views.
        /// </summary>
        private enum FriendTab {
            一覧,
            申請中,
            承認,
            検索
        }

        [Header("SetObj")]
        [SerializeField] private UIFriendsListTabViewBase _myFriendsListTabView              = default;
        [SerializeField] private UIFriendsListTabViewBase _applyingFriendsListTabView        = default;
        [SerializeField] private UIFriendsListTabViewBase _approvalFriendsListTabView        = default;
        [SerializeField] private UIMenuFindFriendsTabView _findFriendsTabView                = default;

        /// <summary>
        /// Lists handed to the infinite scrolls. tabInit clears and refills them on every rebuild,
        /// so each mirrors its data list.
        /// </summary>
        private List<DataInfoBase> _myFriendsBaseList       = new List<DataInfoBase>();
        private List<DataInfoBase> _applyingFriendsBaseList = new List<DataInfoBase>();
        private List<DataInfoBase> _approvalFriendsBaseList = new List<DataInfoBase>();

        /// <summary>
        /// Set by initialize. The removal handlers edit these lists in place, while dataSort
        /// replaces the first one with a new sorted list.
        /// </summary>
        private List<UserFriendInfo> _myFriendsDataList;
        private List<UserFriendInfo> _applyingFriendsDataList;
        private List<UserFriendInfo> _approvalFriendsDataList;

        private FriendTab            _nowSelectTab;
        private string               _buttonName;
        /// <summary>
        /// True means ascending userId order for the first list, so the toggle starts in the
        /// ascending state.
        /// </summary>
        private bool                 _orderFlg = true;

        /// <summary>
        /// Activates only the view for friendTab, hides the other three, then records the tab. An
        /// out-of-range value leaves visibility unchanged but is still stored in _nowSelectTab.
        /// </summary>
        private void changeTab(FriendTab friendTab) {
            switch (friendTab) {
            case FriendTab.一覧:
                _myFriendsListTabView.gameObject.SetActive(true);
                _applyingFriendsListTabView.gameObject.SetActive(false);
                _approvalFriendsListTabView.gameObject.SetActive(false);
                _findFriendsTabView.gameObject.SetActive(false);
                break;
            case FriendTab.申請中:
                _myFriendsListTabView.gameObject.SetActive(false);
                _applyingFriendsListTabView.gameObject.SetActive(true);
                _approvalFriendsListTabView.gameObject.SetActive(false);
                _findFriendsTabView.gameObject.SetActive(false);
                break;
            case FriendTab.承認:
                _myFriendsListTabView.gameObject.SetActive(false);
                _applyingFriendsListTabView.gameObject.SetActive(false);
                _approvalFriendsListTabView.gameObject.SetActive(true);
                _findFriendsTabView.gameObject.SetActive(false);
                break;
            case FriendTab.検索:
                _myFriendsListTabView.gameObject.SetActive(false);
                _applyingFriendsListTabView.gameObject.SetActive(false);
                _approvalFriendsListTabView.gameObject.SetActive(false);
                _findFriendsTabView.gameObject.SetActive(true);
                break;
            }

            _nowSelectTab = friendTab;
        }

        public void initialize(List<UserFriendInfo> myFriendsDataList, List<UserFriendInfo> applyingFriendsDataList, List<UserFriendInfo> approvalFriendsDataList) {
            _nowSelectTab = FriendTab.一覧;
            changeTab(_nowSelectTab);

            // Each view carries its own four tab buttons, all wired to the same changeTab targets,
            // so the visible view's buttons can reach any tab.
            _myFriendsListTabView.myFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.一覧);
            });

            _myFriendsListTabView.applyingFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.申請中);
            });

            _myFriendsListTabView.approvalFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.承認);
            });

            _myFriendsListTabView.findFriendsTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.検索);
            });

            // Seeds the toggle and its arrow objects from _orderFlg before the listener is
            // attached, so this setup triggers no sort. The ascending state shows upObj and hides
            // the toggle's target graphic.
            _myFriendsListTabView.orderToggle.isOn = _orderFlg;
            _myFriendsListTabView.orderToggle.targetGraphic.enabled = !_orderFlg;
            _myFriendsListTabView.downObj.SetActive(!_orderFlg);
            _myFriendsListTabView.upObj.SetActive(_orderFlg);

            // On a change, the flag is stored before dataSort reads it. The first tab's columns
            // are destroyed before tabInit rebuilds them from the newly sorted list.
            _myFriendsListTabView.orderToggle.onValueChanged.AddListener((isAsc) => {

                if (isAsc) {
                    _myFriendsListTabView.orderToggle.targetGraphic.enabled = false;
                    _myFriendsListTabView.downObj.SetActive(false);
                    _myFriendsListTabView.upObj.SetActive(true);
                } else {
                    _myFriendsListTabView.orderToggle.targetGraphic.enabled = true;
                    _myFriendsListTabView.downObj.SetActive(true);
                    _myFriendsListTabView.upObj.SetActive(false);
                }

                _orderFlg = isAsc;
                dataSort();
                _myFriendsListTabView.infiniteScroll.OnDestroyColumn();
                tabInit(_myFriendsBaseList, _myFriendsDataList, _myFriendsListTabView, setMyfriendsBunnerInit);
            });

            _myFriendsListTabView.sortPopupBtn.onClick.AddListener(() => {

            });

            _applyingFriendsListTabView.myFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.一覧);
            });

            _applyingFriendsListTabView.applyingFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.申請中);
            });

            _applyingFriendsListTabView.approvalFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.承認);
            });

            _applyingFriendsListTabView.findFriendsTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.検索);
            });

            _approvalFriendsListTabView.myFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.一覧);
            });

            _approvalFriendsListTabView.applyingFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.申請中);
            });

            _approvalFriendsListTabView.approvalFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.承認);
            });

            _approvalFriendsListTabView.findFriendsTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.検索);
            });

            _findFriendsTabView.myFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.一覧);
            });

            _findFriendsTabView.applyingFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.申請中);
            });

            _findFriendsTabView.approvalFriendsListTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.承認);
            });

            _findFriendsTabView.findFriendsTabBtn.onClick.AddListener(() => {
                changeTab(FriendTab.検索);
            });

            // The lists are stored before any tabInit call because tabInit reads them; findTabInit
            // then wires the search tab.
            _myFriendsDataList       = myFriendsDataList;
            _applyingFriendsDataList = applyingFriendsDataList;
            _approvalFriendsDataList = approvalFriendsDataList;
            tabInit(_myFriendsBaseList, _myFriendsDataList, _myFriendsListTabView, setMyfriendsBunnerInit);
            tabInit(_applyingFriendsBaseList, _applyingFriendsDataList, _applyingFriendsListTabView, setApplyingFriendsBunnerInit);
            tabInit(_approvalFriendsBaseList, _approvalFriendsDataList, _approvalFriendsListTabView, setApprovalFriendsBunnerInit);
            findTabInit();
        }

        /// <summary>
        /// Sorts only the first list by userId. For ids 3, 1, 2, ascending gives 1, 2, 3 and
        /// descending gives 3, 2, 1. Entries with equal ids keep their order because OrderBy is
        /// stable.
        /// </summary>
        private void dataSort() {
            if (_orderFlg) {
                _myFriendsDataList = _myFriendsDataList.OrderBy(n => n.userId).ToList();
            } else {
                _myFriendsDataList = _myFriendsDataList.OrderByDescending(n => n.userId).ToList();
            }
        }

        private void findTabInit() {
            // Search stays disabled until onEndEdit reports non-empty text, and the label color is
            // kept in step with interactable.
            _findFriendsTabView.findButton.interactable = false;
            _findFriendsTabView.changeDecideButtonTextColor(_findFriendsTabView.findButton.interactable);

            // The same literal fills the ID label and is what the copy button puts on the
            // clipboard.
            int userId = 810364364;

            _findFriendsTabView.userIdText.text = userId.ToString();

            // Copies the ID text to the system clipboard, then confirms through the shared
            // GameManager dialog with a single OK button and a null OK action.
            _findFriendsTabView.copyButton.onClick.AddListener(() => {
                GUIUtility.systemCopyBuffer = userId.ToString();

                UIDialog uiDialog = GameManager.getInstance.UI.uiDialog;
                uiDialog.setHeadString("ユーザーID");
                uiDialog.setMainString("ユーザーIDをコピーしました");
                uiDialog.setMainStringAlignment(TextAlignmentOptions.Center);
                uiDialog.setOKButtonString("はい");
                uiDialog.setActionOK(null);
                uiDialog.setOnlyOK();
                uiDialog.fadein();
            });

            // Clears the mirror label and focuses the real input field, which reports its final
            // text through onEndEdit.
            _findFriendsTabView.tapField.onClick.AddListener(() => {
                _findFriendsTabView.inputText.text = string.Empty;
                _findFriendsTabView.inputField.ActivateInputField();
            });

            // An empty entry restores the prompt label and disables search. Any other text is
            // mirrored into the label and enables search, so the button is usable only while the
            // field holds text.
            _findFriendsTabView.inputField.onEndEdit.AddListener((inputFieldText) => {
                if (inputFieldText == string.Empty) {
                    _findFriendsTabView.inputText.text = "タップで入力";
                    _findFriendsTabView.findButton.interactable = false;
                } else {
                    _findFriendsTabView.inputText.text = inputFieldText;
                    _findFriendsTabView.findButton.interactable = true;
                }

                _findFriendsTabView.changeDecideButtonTextColor(_findFriendsTabView.findButton.interactable);
            });

            // The message is built from inputField.text, not from the mirrored label.
            _findFriendsTabView.findButton.onClick.AddListener(() => {
                UIDialog uiDialog = GameManager.getInstance.UI.uiDialog;
                uiDialog.setHeadString("検索");
                uiDialog.setMainString(_findFriendsTabView.inputField.text + "のユーザーです");
                uiDialog.setMainStringAlignment(TextAlignmentOptions.Center);
                uiDialog.setOKButtonString("はい");
                uiDialog.setOnlyOK();
                uiDialog.fadein();
            });
        }

        /// <summary>
        /// Rebuilds one tab: baseList receives the data entries in the same order, the item
        /// controller gets the count as its maximum, and the banner prefab's UIBaseInfo goes to the
        /// infinite scroll as the template. bunnerInit is called for each banner the scroll
        /// creates. After initialize, callers run OnDestroyColumn on the scroll before calling
        /// this.
        /// </summary>
        private void tabInit(List<DataInfoBase> baseList, List<UserFriendInfo> dataList, UIFriendsListTabViewBase friendsListTab, Action<UIBaseInfo> bunnerInit) {
            baseList.Clear();

            for (int i = 0; i < dataList.Count; i++) {
                baseList.Add(dataList[i]);
            }

            int dataCount = dataList.Count;
            // With an empty data list the maximum is 0 and the scroll receives an empty list.
            friendsListTab.itemControllerLimited.setMax(dataCount);

            string     path   = "Prefabs/UI/Menu/UIFriendsBunner";
            GameObject origin = (GameObject)LoadManager.load(path);
            friendsListTab.infiniteScroll.initialize(origin.GetComponent<UIBaseInfo>(), baseList, 1, bunnerInit);
        }

        /// <summary>
        /// Runs for each banner the scroll creates. _buttonName is one field shared by all tabs,
        /// so each tab's icon action sets it just before setFriendsBunnerInfo reads it.
        /// </summary>
        public void setMyfriendsBunnerInit(UIBaseInfo bunner) {
            UIFriendsBunner friendBunner = bunner as UIFriendsBunner;
            // Routes a banner click to the first list's removal handler; the other two setup
            // methods differ only in handler and label.
            bunner.setOnClick(setOnClickRemoveMyfriend);
            _buttonName = "解除";
            bunner.setInitIconAction((b, d) => { _buttonName = "解除"; setFriendsBunnerInfo(b, d); });

            friendBunner.button.onClick.AddListener(() => {
                friendBunner.onClickButton();
            });

            friendBunner.informationButton.onClick.RemoveAllListeners();
            friendBunner.informationButton.onClick.AddListener(() => {

            });
        }

        public void setApplyingFriendsBunnerInit(UIBaseInfo bunner) {
            UIFriendsBunner friendBunner = bunner as UIFriendsBunner;
            bunner.setOnClick(setOnClickReleaseApplying);
            _buttonName = "申請解除";
            bunner.setInitIconAction((b, d) => { _buttonName = "申請解除"; setFriendsBunnerInfo(b, d); });

            friendBunner.button.onClick.AddListener(() => {
                friendBunner.onClickButton();
            });

            friendBunner.informationButton.onClick.RemoveAllListeners();
            friendBunner.informationButton.onClick.AddListener(() => {

            });
        }

        public void setApprovalFriendsBunnerInit(UIBaseInfo bunner) {
            UIFriendsBunner friendBunner = bunner as UIFriendsBunner;
            bunner.setOnClick(setOnClickApproval);
            _buttonName = "承認";
            bunner.setInitIconAction((b, d) => { _buttonName = "承認"; setFriendsBunnerInfo(b, d); });

            friendBunner.button.onClick.AddListener(() => {
                friendBunner.onClickButton();
            });

            friendBunner.informationButton.onClick.RemoveAllListeners();
            friendBunner.informationButton.onClick.AddListener(() => {

            });
        }

        /// <summary>
        /// Shows the dialog, then removes every entry that shares the clicked banner's userId and
        /// rebuilds the first tab, so all entries with that id disappear together. The banner's
        /// friendsData comes from setFriendsBunnerInfo and must be a UserFriendInfo.
        /// </summary>
        private void setOnClickRemoveMyfriend(UIBaseInfo bunner) {
            Debug.Log("戦友解除");

            UIDialog dialog = GameManager.getInstance.UI.uiDialog;
            dialog.setHeadString("戦友解除");
            dialog.setMainString("戦友を解除しました");
            dialog.setMainStringAlignment(TextAlignmentOptions.Center);
            dialog.setOKButtonString("はい");
            dialog.setOnlyOK();
            dialog.fadein();

            UIFriendsBunner        friendBunner = bunner as UIFriendsBunner;
            UserFriendInfo friendsData   = friendBunner.friendsData as UserFriendInfo;
            _myFriendsDataList.RemoveAll(n => n.userId == friendsData.userId);

            _myFriendsListTabView.infiniteScroll.OnDestroyColumn();
            tabInit(_myFriendsBaseList, _myFriendsDataList, _myFriendsListTabView, setMyfriendsBunnerInit);
        }

        /// <summary>
        /// Same flow as setOnClickRemoveMyfriend, applied to the second list and its view.
        /// </summary>
        private void setOnClickReleaseApplying(UIBaseInfo bunner) {
            UIDialog dialog = GameManager.getInstance.UI.uiDialog;
            dialog.setHeadString("申請解除");
            dialog.setMainString("申請を解除しました");
            dialog.setMainStringAlignment(TextAlignmentOptions.Center);
            dialog.setOKButtonString("はい");
            dialog.setOnlyOK();
            dialog.fadein();

            UIFriendsBunner        friendBunner = bunner as UIFriendsBunner;
            UserFriendInfo friendsData   = friendBunner.friendsData as UserFriendInfo;
            _applyingFriendsDataList.RemoveAll(n => n.userId == friendsData.userId);

            _applyingFriendsListTabView.infiniteScroll.OnDestroyColumn();
            tabInit(_applyingFriendsBaseList, _applyingFriendsDataList, _applyingFriendsListTabView, setApplyingFriendsBunnerInit);
        }

        /// <summary>
        /// Same flow for the third list; the entry is removed from that list only and is not added
        /// to the first.
        /// </summary>
        private void setOnClickApproval(UIBaseInfo bunner) {
            UIDialog dialog = GameManager.getInstance.UI.uiDialog;
            dialog.setHeadString("承認");
            dialog.setMainString("承認しました");
            dialog.setMainStringAlignment(TextAlignmentOptions.Center);
            dialog.setOKButtonString("はい");
            dialog.setOnlyOK();
            dialog.fadein();

            UIFriendsBunner friendBunner = bunner as UIFriendsBunner;
            UserFriendInfo friendsData   = friendBunner.friendsData as UserFriendInfo;
            _approvalFriendsDataList.RemoveAll(n => n.userId == friendsData.userId);

            _approvalFriendsListTabView.infiniteScroll.OnDestroyColumn();
            tabInit(_approvalFriendsBaseList, _approvalFriendsDataList, _approvalFriendsListTabView, setApprovalFriendsBunnerInit);
        }

        /// <summary>
        /// Stores the entry on the banner so click handlers can find it later. The button label
        /// comes from _buttonName, which the icon action sets just before this call.
        /// </summary>
        private void setFriendsBunnerInfo(UIBaseInfo bunner, DataInfoBase friendsData) {
            UIFriendsBunner friendBunner = bunner as UIFriendsBunner;
            friendBunner.friendsData          = friendsData;
            UserFriendInfo userFriendInfo       = friendBunner.friendsData as UserFriendInfo;
            friendBunner.charaNameText.text   = userFriendInfo.charaName;
            // Levels get fixed prefixes, e.g. a charaLevel of 12 shows as LV12.
            friendBunner.charaLevelText.text  = "LV" + userFriendInfo.charaLevel;
            friendBunner.friendNameText.text  = userFriendInfo.name;
            friendBunner.friendLevelText.text = "段位" + userFriendInfo.level;
            friendBunner.userCommentText.text = userFriendInfo.comment;
            friendBunner.buttonText.text      = _buttonName;
            // Uses the local clock, and the int cast truncates toward zero. 5 hours 59 minutes
            // shows 5, and a login time ahead of now gives zero or a negative count.
            var        timeSpan      = DateTime.Now - userFriendInfo.lastLoginTime;
            int hour = (int)timeSpan.TotalHours;
            friendBunner.lastLoginTimeText.text = hour.ToString() + "時間前";
        }

        /// <summary>
        /// Loads the UIMenuFriends prefab, parents a clone at local origin with worldPositionStays
        /// false and returns its controller. The caller must then call initialize with the three
        /// lists.
        /// </summary>
        public static UIMenuFriendsController createInstance(GameObject parent) {

            string     path   = "Prefabs/UI/Menu/UIMenuFriends";
            GameObject origin = (GameObject)LoadManager.load(path);
            GameObject clone  = Instantiate(origin);
            clone.transform.SetParent(parent.transform, false);
            clone.transform.localPosition = Vector3.zero;

            return clone.GetComponent<UIMenuFriendsController>();
        }

        public void OnDestroy() { }
    }
}
