/*
 * Runs the shop screen. On Start it shows the zeni tab, fetches the shop list, splits the items by
 * shop id into the event, zeni and koban tabs, then switches to a requested tab if one was set.
 * The three tab controllers receive updateTabs, which redraws them after a purchase, and
 * updateShopItemList, which clears them and fetches the list again after a confirmation popup.
 * m_isUpdateList keeps a second refresh from starting until the fetch callback finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Lambda.Net;
using Lambda.UGUILibrary;

namespace Lambda
{
    /// <summary> ショップマネージャー</summary>
    public class UIShopManager : MonoBehaviour
    {
        [SerializeField]
        [Header("<Shop Tabs>")]
        private ShopItemTabController _eventTab;
        [SerializeField]
        private ShopItemTabController _zeniTab;
        [SerializeField]
        private ShopItemTabController _kobanTab;       
        [SerializeField]
        private KobanBuyTabController _kobanBuyTab;

        [SerializeField]
        [Header("<Change Tab Btns>")]
        private GameObject _eventMask;
        [SerializeField]
        private GameObject _zeniMask;
        [SerializeField]
        private GameObject _kobanMask;

        /// <summary>
        /// Last tab set by changeTab; it is left unchanged when the koban buy tab is requested.
        /// </summary>
        private menuTab _selectedmenuTab;

        /// <summary>
        /// Single purchase popup shared by all tabs; ShopItemTabController creates it on the first
        /// icon click and nulls it on destroy.
        /// </summary>
        public static ShopPopUpWindow popUpWindow;

        /// <summary>アイテム更新中</summary>
        private bool m_isUpdateList;
        /// <summary>
        /// none means no tab was requested.
        /// </summary>
        private menuTab m_targetTransitionMenuTab = menuTab.none;

        public enum menuTab
        {
            /// <summary>
            /// none is -1, so the others are 0 to 3, the ints changeTab maps back to members.
            /// </summary>
            none = -1,
            eventTab,
            zeniTab,
            kobanTab,
            kobanBuyTab,
        }

        /// <summary>
        /// 起動時のエフェクトタブの指定
        /// </summary>
        public void setTargetTransitionMenuTab(menuTab menuTab)
        {
            // Only stored here; startMain's callback applies it once the list has loaded.
            m_targetTransitionMenuTab = menuTab;
        }

        void Start()
        {
            // The zeni tab shows at once, before any items arrive; startMain fills the tabs when
            // the response comes back.
            init();
            StartCoroutine(startMain());
            return;
        }

        private void init()
        {
            //デフォルトとして銭タブを開く
            changeTab((int)menuTab.zeniTab);
        }

        /// <summary>
        /// 開始用
        /// </summary>
        private IEnumerator startMain()
        {
            UnityAction<APIResult> onResult =
                _result =>
                {
                    if (_result.isError)
                    {
                        UIController.fadeoutAllUI();
                    }
                    else
                    {
                        // shopIDで仕分ける
                        GetShopItemRcvMessage message = (GetShopItemRcvMessage)_result.ResultMessage;
                        List<GetShopItemRcvMessage.ShopItemSubMessage> itemList =
                            message.ShopItem;
                        var eventShopList = new List<ShopItemInfo>();
                        var zeniShopList = new List<ShopItemInfo>();
                        var kobanShopList = new List<ShopItemInfo>();
                        itemList.ForEach(item =>
                        {
                            ShopItemInfo newItem = item.ToShopItemInfo();
                            // Items with no reset, a limit of zero or more and nothing left to buy
                            // are dropped; e.g. resetType NONE, limitNum 1, canBuyNum 0 never
                            // reaches a tab.
                            if (newItem.resetType == ShopItemInfo.RESETTYPE.NONE
                                && newItem.limitNum >= 0
                                && newItem.canBuyNum == 0)
                            {
                                // 再購入不可
                                return;
                            }
                            // Shop ids other than EVENT, KOBAN and MONEY fall through and are not
                            // listed.
                            switch (newItem.shopId)
                            {
                                case ShopItemInfo.SHOPID.EVENT:
                                    eventShopList.Add(newItem);
                                    break;

                                case ShopItemInfo.SHOPID.KOBAN:
                                    kobanShopList.Add(newItem);
                                    break;

                                case ShopItemInfo.SHOPID.MONEY:
                                    zeniShopList.Add(newItem);
                                    break;
                            }
                        });
                        _eventTab.initialize(eventShopList, updateTabs, updateShopItemList);
                        _zeniTab.initialize(zeniShopList, updateTabs, updateShopItemList);
                        _kobanTab.initialize(kobanShopList, updateTabs, updateShopItemList);
                        _kobanBuyTab.initialize(updateTabs);

                        // A requested event tab is skipped when no event items arrived, leaving
                        // the current tab in place.
                        if (m_targetTransitionMenuTab != menuTab.none)
                        {
                            //イベントがない時は切り替えない
                            if (m_targetTransitionMenuTab != menuTab.eventTab
                                || eventShopList.Count != 0)
                            {
                                changeTab((int)m_targetTransitionMenuTab);
                            }
                        }
                    }
                    // Cleared on success and on error, ending the guard set by updateShopItemList.
                    m_isUpdateList = false;
                };
            yield return APICall.GetShopItem(onResult);
        }

        /// <summary>
        /// 商品情報およびタブの表示を更新する
        /// </summary>
        private void updateShopItemList()
        {
            // アイテム報酬更新時にタブのリスト更新
            // ポップアップ表示中は反応しないようにする
            if (popUpWindow != null && popUpWindow.gameObject.activeSelf == true)
            {
                return;
            }
            // 更新中は動作させない
            if (m_isUpdateList == true)
            {
                return;
            }
            // Requests are dropped while the purchase popup is visible or a refresh is pending;
            // from here until startMain's callback runs, further requests are ignored.
            m_isUpdateList = true;
            //ダイアログの生成

            var parent = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases
            .Where(canv => canv.name == "UIFrontCanvas").FirstOrDefault();
            if (parent != null)
            {
                // The tabs are emptied and the list is fetched again only after the mini popup
                // under UIFrontCanvas is confirmed.
                DialogUtility.ShowCommmonMiniPopup(parent.transform, "商店情報の更新をします",
                 delegate
                 {
                     _eventTab.deleteItems();
                     _zeniTab.deleteItems();
                     _kobanTab.deleteItems();
                     StartCoroutine(startMain());
                 });
            }
            else
            {
                DialogUtility.ShowErrorDialogBackTitle();
            }
        }

        /// <summary>
        /// 現在のタブ状況を変更する
        /// </summary>
        public void changeTab(int states)
        {
            // The koban buy tab is never selected: it opens the header's koban purchase popup and
            // returns. A none result is stored, and the method returns without touching tabs or
            // masks.
            var menuTabType = Util.TryParseToEnum<menuTab>(states, menuTab.none);
            if (menuTabType == menuTab.kobanBuyTab)
            {
                GameManager.getInstance.UI.uiCommonHeader.openBuyKobanPopup(null, false);
                return;
            }
            _selectedmenuTab = menuTabType;
            if (_selectedmenuTab == menuTab.none)
            {
                return;
            }
            // Exactly one tab and its mask end up active; kobanBuyTab's object is always
            // deactivated here, since that case returned earlier.
            _eventTab.gameObject.SetActive(_selectedmenuTab == menuTab.eventTab);
            _zeniTab.gameObject.SetActive(_selectedmenuTab == menuTab.zeniTab);
            _kobanTab.gameObject.SetActive(_selectedmenuTab == menuTab.kobanTab);
            _kobanBuyTab.gameObject.SetActive(_selectedmenuTab == menuTab.kobanBuyTab);

            _eventMask.SetActive((_selectedmenuTab == menuTab.eventTab) ? true : false);
            _zeniMask.SetActive((_selectedmenuTab == menuTab.zeniTab) ? true : false);
            _kobanMask.SetActive((_selectedmenuTab == menuTab.kobanTab) ? true : false);
            if (popUpWindow != null)
            {
                Destroy(popUpWindow.gameObject);
            }
        }

        /// <summary>
        /// 各タブの表示更新処理
        /// </summary>
        private void updateTabs()
        {
            // Asks the HUD to update, then the three tabs redraw from their stored lists without a
            // new fetch.
            GameManager.getInstance.UI.HUD.requestUpdate();

            _eventTab.updateTab();
            _zeniTab.updateTab();
            _kobanTab.updateTab();
        }
    }
}
