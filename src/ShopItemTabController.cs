/*
 * Fills one shop tab's infinite scroll with items ordered by dispPriority, and runs the shared
 * purchase popup for whichever icon is clicked. initialize must come first: it stores the two
 * refresh actions, builds the scroll list and registers initItemIcon. initItemIcon gives each cell
 * setItemIcon for binding, onClickIcon for clicks and the item-list refresh action. The popup's
 * buttons and slider are wired once, when a click first creates it. The +, − and slider handlers
 * all go through changeBuyValue to keep _buyCount, the total, the texts and the slider in step.
 * Buying checks currency and then runs StartPurchaseCommunication, while _isCommunication blocks
 * further input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Lambda
{
    /// <summary>
    /// ショップアイテム一覧を表示するタブコントローラー
    /// </summary>
    public class ShopItemTabController : MonoBehaviour
    {
        /// <summary>
        /// Given the item count: the list size by initialize and zero by deleteItems.
        /// </summary>
        [SerializeField]
        private ItemControllerLimited _itemControllerLimited;
        //リストスクロール
        [SerializeField]
        private InfiniteScroll _infinityScroll;
        /// <summary>交換アイテム情報格納用配列</summary>
        private List<ShopItemInfo> _exchangeItemList;
        /// <summary>交換アイテム情報格納用配列(スクロールリスト用)</summary>
        private List<DataInfoBase> _exchangeItemBaseList = new List<DataInfoBase>();
        /// <summary>現在選択中の商品情報</summary>
        private ShopItemInfo _selectedItemData;
        /// <summary>購入最大数</summary>
        private int _maxCount;
        /// <summary>購入数</summary>
        private int _buyCount;
        /// <summary> 合計金額</summary>
        private int _totalPrice;
        /// <summary>商品情報を更新するAction</summary>
        private Action _updateTabs;
        /// <summary>アイテムリストを更新するAction</summary>
        private Action _updateItemList;

        /// <summary>通信中</summary>
        private bool _isCommunication;

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void initialize(List<ShopItemInfo> exchangeItemList, Action updateTabs, Action updateItemList)
        {
            // Clearing the busy flag and the scroll source list lets this run again after
            // deleteItems without listing items twice.
            _isCommunication = false;
            _exchangeItemBaseList.Clear();

            _updateTabs = updateTabs;
            _updateItemList = updateItemList;
            // ソート
            _exchangeItemList = exchangeItemList.OrderByDescending(x => x.dispPriority).ToList();
            // スクロールリスト
            for (int i = 0; i < _exchangeItemList.Count; i++)
            {
                // Higher dispPriority comes first and equal priorities keep their order; e.g. 1,
                // 5, 3 becomes 5, 3, 1. Items are copied one by one because a List<ShopItemInfo>
                // cannot be passed as a List<DataInfoBase>.
                _exchangeItemBaseList.Add(_exchangeItemList[i]);
            }

            int nMax = _exchangeItemBaseList.Count;
            _itemControllerLimited.setMax(nMax);

            // Old cells are destroyed before the scroll is rebuilt from the prefab over
            // _exchangeItemBaseList; updateTab repeats the same steps.
            _infinityScroll.OnDestroyColumn();
            string path = "Prefabs/UI/Shop/ShopItemIcon";
            GameObject itemIconCell = (GameObject)LoadManager.load(path);
            _infinityScroll.initialize(itemIconCell.GetComponent<UIBaseInfo>(), _exchangeItemBaseList, 1, initItemIcon);
        }

        /// <summary>
        /// アイテムアイコンの初期設定アクションを追加するメソッド
        /// </summary>
        /// <param name="icon">アクションを追加するアイテムアイコンクラス</param>
        private void initItemIcon(UIBaseInfo icon)
        {
            // Setup callback handed to the scroll for each cell; the cast requires the loaded
            // prefab's UIBaseInfo to be a ShopItemIcon.
            var shopIcon = (ShopItemIcon)icon;
            icon.setInitIconAction(setItemIcon);
            icon.setOnClick(onClickIcon);
            shopIcon.setUpdateItemListAction(_updateItemList);
        }
        /// <summary>
        /// アイテムアイコンのセットアップメソッド
        /// </summary>
        /// <param name="icon">セットアップを行うアイコンクラス</param>
        /// <param name="data">アイテムデータ</param>
        private void setItemIcon(UIBaseInfo icon, DataInfoBase data)
        {
            var shopIcon = (ShopItemIcon)icon;
            var item = (ShopItemInfo)data;

            shopIcon.setItemIcon(item);
        }

        /// <summary>
        /// アイテムアイコンをアタッチし、クリックしたときのコールバック
        /// </summary>
        /// <param name="icon">クリックしたアイコンクラス</param>
        private void onClickIcon(UIBaseInfo icon)
        {
            // The popup is created lazily under the canvas named FrontCanvas, and listeners are
            // added only in this branch, so a reopened popup keeps the handlers attached when it
            // was created.
            if (UIShopManager.popUpWindow == null)
            {
                //ポップアップWindowの生成
                var parent = GameManager.getInstance.UI.myPageMapMain.myPageLayerSet.m_Canvases
                    .Where(x => x.name == "FrontCanvas")
                    .FirstOrDefault();
                if (parent != null)
                {
                    UIShopManager.popUpWindow = ShopPopUpWindow.createInstance(parent);
                }
                else
                {
                    DialogUtility.ShowErrorDialogBackTitle();
                }

                //ボタンアクション登録
                UIShopManager.popUpWindow.plusBtn.onClick.AddListener(() =>
                   {
                       onClickPlusBtn();
                   });
                UIShopManager.popUpWindow.minusBtn.onClick.AddListener(() =>
                   {
                       onClickMinusBtn();
                   });
                // The slider's float value is truncated to int.
                UIShopManager.popUpWindow.buyNumSlider.onValueChanged.AddListener(_changedNum =>
                   {
                       onChangeSliderValue(UIShopManager.popUpWindow, (int)_changedNum);
                   });
                UIShopManager.popUpWindow.buyBtn.onClick.AddListener(() =>
                   {
                       onClickBuyBtn(UIShopManager.popUpWindow);
                   });

                UIShopManager.popUpWindow.backBtn.onClick.AddListener(() =>
                {
                    UIShopManager.popUpWindow.OnClose();
                });
            }
            else {
                UIShopManager.popUpWindow.Reopen();
            }

            // The clicked icon's shopData becomes the item that changeBuyValue prices and the
            // purchase request sends.
            var shopIcon = (ShopItemIcon)icon;
            var popUpWindow = UIShopManager.popUpWindow;
            var item = (ShopItemInfo)shopIcon.shopData;
            _selectedItemData = item;

            // Every click starts at a count of 1.
            _buyCount = 1;
            changeBuyValue(popUpWindow);

            popUpWindow.kobanIcon.SetActive(item.currencyItemId == ShopItemInfo.CURRENCYITEMID.KOBAN);
            popUpWindow.zeniIcon.SetActive(item.currencyItemId == ShopItemInfo.CURRENCYITEMID.MONEY);
            popUpWindow.buyNumSlider.minValue = 1;
            // Range is 1 to canBuyNum when limitNum is above zero, else 1 to 999; e.g. limitNum 5
            // and canBuyNum 2 allow 1 or 2.
            popUpWindow.buyNumSlider.maxValue = (item.limitNum > 0) ? item.canBuyNum : 999;

            popUpWindow.shopItemIcon.setItemIcon(item);
            popUpWindow.shopItemIcon.buyButton.interactable = false;
        }

        /// <summary>
        /// ＋ボタンを押したとき
        /// </summary>
        private void onClickPlusBtn()
        {
            // Ignored during a request. The count wraps to 1 when it passes canBuyNum for limited
            // items or passes 999; e.g. canBuyNum 3 and count 3 steps to 4, then resets to 1.
            if (_isCommunication)
            {
                return;
            }
            var popUpWindow = UIShopManager.popUpWindow;
            _buyCount++;
            var item = (ShopItemInfo)popUpWindow.shopItemIcon.itemData;
            if ((item.limitNum > 0 && _buyCount > item.canBuyNum)
                || _buyCount > 999)
            {
                _buyCount = 1;
            }

            changeBuyValue(popUpWindow);
        }

        /// <summary>
        /// ー(マイナス）ボタンを押したとき
        /// </summary>
        private void onClickMinusBtn()
        {
            // Ignored during a request. Below 1 the count wraps to canBuyNum when limitNum is zero
            // or more, otherwise to 999.
            if (_isCommunication)
            {
                return;
            }
            var popUpWindow = UIShopManager.popUpWindow;
            _buyCount--;
            if (_buyCount < 1)
            {
                var item = (ShopItemInfo)popUpWindow.shopItemIcon.itemData;
                if (item.limitNum >= 0)
                {
                    _buyCount = item.canBuyNum;
                }
                else {
                    _buyCount = 999;
                }
            }

            changeBuyValue(popUpWindow);
        }

        /// <summary>
        /// スライダーの値が変更した時
        /// </summary>
        private void onChangeSliderValue(ShopPopUpWindow popUpWindow, int count)
        {
            if (_isCommunication)
            {
                return;
            }
            changeBuyValue(popUpWindow, count);
        }

        /// <summary>
        /// 交換する数を変更し、それに伴った処理を行う
        /// </summary>
        private void changeBuyValue(ShopPopUpWindow popUpWindow, int? count = null)
        {
            // With no count it re-renders the current _buyCount. Total is price × count, e.g. 1500
            // × 2 = 3000, shown with the current culture's group separators such as 3,000.
            if (count != null)
            {
                _buyCount = count.Value;
            }

            _totalPrice = _selectedItemData.price * _buyCount;

            popUpWindow.buyCountText.text = _buyCount.ToString();
            popUpWindow.totalPriceText.text = _totalPrice.ToString("N0");

            // Buy is disabled only at a count of 0; changeBtnColor reads interactable, so it must
            // run after this line.
            popUpWindow.buyBtn.interactable = (_buyCount == 0) ? false : true;
            popUpWindow.changeBtnColor(popUpWindow.buyBtn, popUpWindow.buyBtntext);

            // Changing the slider value fires onValueChanged, which routes back here through
            // onChangeSliderValue with the same count.
            popUpWindow.buyNumSlider.value = _buyCount;
        }

        /// <summary>
        /// 購入ボタンを押し実際にサーバーに通信をする
        /// </summary>
        private void onClickBuyBtn(ShopPopUpWindow popUpWindow)
        {
            // Ignored during a request. When isEnoughCurrency fails for the chosen count, a dialog
            // names the missing currency, and for koban it offers the koban purchase popup.
            if (_isCommunication)
            {
                return;
            }
            var item = (ShopItemInfo)popUpWindow.shopItemIcon.itemData;
            if (!item.isEnoughCurrency(_buyCount))
            {
                var uiDialog = GameManager.getInstance.UI.uiDialog;
                switch (item.currencyItemId)
                {
                    case ShopItemInfo.CURRENCYITEMID.MONEY:
                        DialogUtility.ShowCommonDialog("商店", "銭が不足してます");
                        break;
                    case ShopItemInfo.CURRENCYITEMID.KOBAN:
                        DialogUtility.ShowCommonDialog("商店", "小判が不足しています\n小判を購入しますか？",
            "小判を購入", delegate
            {
                GameManager.getInstance.UI.uiCommonHeader.openBuyKobanPopup(null, true);
            }, "戻る", null)
                        .SetMessageAlign(TMPro.TextAlignmentOptions.Midline);
                        break;
                    default:
                        break;
                }
            }
            else {
                // Set before the coroutine starts so every input handler is ignored until the
                // server callback clears it.
                _isCommunication = true;
                StartCoroutine(StartPurchaseCommunication(popUpWindow));
            }
        }

        /// <summary>
        /// タブの切り替え時に描画の更新などを行う
        /// </summary>
        public void updateTab()
        {
            // Redraws from the stored list without fetching, so local changes such as a reduced
            // canBuyNum are shown.
            _infinityScroll.OnDestroyColumn();
            string path = "Prefabs/UI/Shop/ShopItemIcon";
            GameObject itemIconCell = (GameObject)LoadManager.load(path);
            _infinityScroll.initialize(itemIconCell.GetComponent<UIBaseInfo>(), _exchangeItemBaseList, 1, initItemIcon);
        }

        /// <summary>
        /// 期間切れ時のアイテム削除処理
        /// </summary>
        public void deleteItems()
        {
            // Empties the view on expiry; the stored lists stay until the next initialize clears
            // them.
            _itemControllerLimited.setMax(0);
            _infinityScroll.OnDestroyColumn();
        }

        /// <summary>
        /// 商品を購入するときの通信メソッド
        /// </summary>
		private IEnumerator StartPurchaseCommunication(ShopPopUpWindow popUpWindow)
        {
            // ローディング開始
            APIManager.instance.ShowLoading();
            // SendItemBuy gets the shop id as the string of its numeric value, the item id and the
            // count; the callback closes the loading indicator.
            yield return Net.APICall.SendItemBuy((Net.APIResult _result) =>
            {
                // ローディング終了
                APIManager.instance.CloseLoading();
                if (_result.isError)
                {
                    // A failed purchase leaves canBuyNum unchanged and fades out all UI when its
                    // dialog is closed.
                    DialogUtility.ShowCommonDialog("商店", "購入に失敗しました", "閉じる", delegate { UIController.fadeoutAllUI(); });
                }
                else {
                    // The local remaining count drops by the amount bought, e.g. 5 − 2 leaves 3.
                    _selectedItemData.canBuyNum -= _buyCount;
                    popUpWindow.OnClose();
                    string message = null;
                    switch (_selectedItemData.itemCategory) {
                        case ITEMCATEGORY.ITEM_SET:
                            message = "購入しました\n※アイテムは贈り物へ送られています";
                            break;
                        case ITEMCATEGORY.HERO_HAS_LIMIT:
                            message = "購入しました\n※武将所持枠を拡張しました";
                            break;
                        case ITEMCATEGORY.EQUIPMENT_HAS_LIMIT:
                            message = "購入しました\n※装備所持枠を拡張しました";
                            break;
                        default:
                            message = "購入しました\n※アイテムは直接付与されます\n※所持上限を超える場合は贈り物へ送られます";
                            break;
                    }
                    DialogUtility.ShowCommonDialog("商店", message, "閉じる", delegate {
                        // Tabs are refreshed only after the result dialog is closed.
                        _updateTabs();
                    });
                }
                // Cleared on both outcomes so input resumes once the server answers.
                _isCommunication = false;
            }, ((int)_selectedItemData.shopId).ToString(), _selectedItemData.shopItemId, _buyCount);
        }

        /// <summary>
        /// The popup is static and shared, so destroying any tab destroys it and nulls the
        /// reference, leaving the next click to recreate it.
        /// </summary>
        void OnDestroy()
        {
            if (UIShopManager.popUpWindow != null)
            {
                Destroy(UIShopManager.popUpWindow.gameObject);
                UIShopManager.popUpWindow = null;
            }
        }
    }
}
