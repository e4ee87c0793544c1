/*
 * Shows the player's gift box as three tabs (unreceived items, unreceived heroes and souls, and
 * receive history), each split into pages of 30 rows shown in an infinite scroll. Start fetches
 * the whole gift list once into m_listUserGift, and every later view is derived from that list.
 * updateViews drives each refresh in a fixed order: filter and sort the list for the current tab,
 * rebuild the pager if asked, rebuild the scroll for the current page, then update the arrows and
 * texts. Receiving one gift or a whole page goes through rcvGift, which calls the server, updates
 * m_listUserGift in place and then refreshes the view.
 */
using System;
using System.Text;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

using Lambda.Net;
using Lambda.UGUILibrary;

namespace Lambda
{
    public class GiftController : MonoBehaviour
    {
        /// <summary>
        /// _itemControllerLimited is given the row count of the current page, and _infinityScroll
        /// is torn down and rebuilt on every refresh.
        /// </summary>
        [Header("Infinity Scroll Obj")]
        [SerializeField] private ItemControllerLimited _itemControllerLimited;
        [SerializeField] private InfiniteScroll _infinityScroll;

        // タブボタンオブジェクト
        [Header("Tab Btn Obj")]
        [SerializeField] private CustomButton _giftBtn;
        [SerializeField] private CustomButton _soulBtn;
        [SerializeField] private CustomButton _historyBtn;
        /// <summary>
        /// changeTabType turns on only the mask object of the selected tab and turns the other two
        /// off.
        /// </summary>
        [SerializeField] private GameObject _giftBtnMaskObj;
        [SerializeField] private GameObject _soulBtnMaskObj;
        [SerializeField] private GameObject _historyBtnMaskObj;


        // フッターオブジェクト
        [Header("Footter Obj")]
        [SerializeField] private GameObject _packageRcvBtnObj;
        [SerializeField] private CustomButton _packageRcvBtn;
        [SerializeField] private TextMeshProUGUI _packageRcvBtnText;
        [SerializeField] private TextMeshProUGUI _cautionText;
        [SerializeField] private GameObject _noGiftMessageObj;
        [SerializeField] private TextMeshProUGUI _noGiftMessageText;

        // ページャオブジェクト
        [Header("Pager Obj")]
        [SerializeField] private GameObject _pagerBtnBG;
        [SerializeField] private CustomButton _leftBtn;
        [SerializeField] private CustomButton _rightBtn;
        /// <summary>
        /// Cloned once for each visible page button, up to MAX_PAGER_BTN_NUM, and parented under
        /// _pagerBtnBG.
        /// </summary>
        [SerializeField] private GameObject _giftPagerBtnPref;


        // 表示するDataInfoBaseのリスト
        private List<DataInfoBase> _scrollGiftList;
        // タブで絞り込んだ贈り物リスト
        private List<UserGiftInfo> _tabRefineGiftList;
        // 受け取りアクション中かどうか
        private bool _isRcvAction;

        private enum TABTYPE
        {
            GIFT = 0,   //!< 贈り物
            SOUL = 1,   //!< 将魂
            HISTORY = 2 //!< 履歴
        }
        // 現在のタブ
        private TABTYPE _nowTabType;

        /// <summary>
        /// Master list from the server, shared by all tabs; rcvGift changes it in place rather than
        /// fetching it again.
        /// </summary>
        private List<UserGiftInfo> m_listUserGift; //!< ユーザ贈り物リスト
        /// <summary>
        /// 1-based page number; page 1 covers rows 0 to 29 of _tabRefineGiftList.
        /// </summary>
        private int _nowPageNum;
        /// <summary>
        /// Always at least 1, even when the tab is empty, so the pager always has one button.
        /// </summary>
        private int _maxPageNum;
        /// <summary>
        /// The page buttons now on screen; initPagerButtons destroys and recreates them.
        /// </summary>
        private List<GiftPagerButton> _pagerBtns;
        private const int PAGER_BUTTON_NUM = 5;                 //!< ページ切り替えボタン数
        private const int SCROLL_ITEM_MAX = 30;                 //!< スクロールアイテム数
        private const int MAX_PAGER_BTN_NUM = 4;                //!< ページ遷移ボタン表示数
        private const float PAGER_POSITION_WIDTH = 102f;        //!< ページ遷移ボタン表示位置幅
        private const int MAX_NAME_NUM = 18;                    //!< 贈り物名表示文字数上限
        private const int MAX_DESC_NUM = 44;                    //!< 贈り物説明表示文字数上限

        //
        /**
         *  @brief  開始処理
         */
        IEnumerator Start()
        {
            // The first view is the gift tab, which matches the caution text that initCautionText
            // sets at the end of Start.
            _nowTabType = TABTYPE.GIFT;
            _scrollGiftList = new List<DataInfoBase>();
            // The coroutine waits for the gift list before building any UI; if the call fails,
            // m_listUserGift stays null and updateData treats it as empty.
            yield return APICall.GetGiftData((APIResult _result) =>
            {
                if (_result.isError)
                {
                    DialogUtility.ShowCommonDialog(
                        "贈り物", "贈り物一覧が取得できませんでした", "閉じる",
                        () => UIController.fadeoutAllUI());
                }
                else
                {
                    var messageContainer = _result.ResultMessage as GetGiftDataRcvMessage;

                    // Each server entry is converted to a UserGiftInfo, which is the type the tab
                    // filters and the scroll rows work with.
                    m_listUserGift = messageContainer.UserGift
                        .Select((UserGiftSubMessage gift) => gift.toUserGiftInfo()).ToList();
                }
            });


            _nowPageNum = 1; //ページ番号初期化

            // Must exist before updateViews(true), because initPagerButtons loops over it to
            // destroy the old buttons.
            _pagerBtns = new List<GiftPagerButton>();
            //ボタンアクション登録
            _leftBtn.onClick.AddListener(downPagerButtons);
            _rightBtn.onClick.AddListener(upPagerButtons);
            _packageRcvBtn.onClick.AddListener(onClickPackageRcvBtn);

            _isRcvAction = false;

            // Listeners are added only here; Start runs once, so each button gets each handler
            // once.
            initTabButtons();
            updateViews(true);
            initCautionText();
        }


        //! 表示更新処理
        void updateViews(bool isPagerBtnUpdate)
        {
            // Must run first, because the pager, scroll and texts all read the _tabRefineGiftList
            // and _maxPageNum it sets.
            updateData();

            // ページャボタン更新
            if (isPagerBtnUpdate) { initPagerButtons(); }

            updateScroll();
            updatePager();
            updateText();
        }

        //! データ更新
        void updateData()
        {
            // The null case happens when the first fetch failed; every tab then shows empty.
            List<UserGiftInfo> sortGiftList = m_listUserGift ?? new List<UserGiftInfo>();

            // 引き出し可能タイプ
            var refineTarget = new List<ITEMCATEGORY>() { ITEMCATEGORY.HERO, ITEMCATEGORY.SOUL };

            // GIFT keeps unreceived gifts that are neither HERO nor SOUL. SOUL keeps unreceived
            // gifts that are HERO or SOUL. Both are sorted newest giftId first.
            switch (_nowTabType)
            {
                case TABTYPE.GIFT:
                    _tabRefineGiftList = sortGiftList
                        .Where(x => !x.isOpen && !refineTarget.Any(y => y == x.itemCategory))
                        .OrderByDescending(gift => gift.giftId).ToList();

                    break;

                case TABTYPE.SOUL:
                    _tabRefineGiftList = sortGiftList
                        .Where(x => !x.isOpen && refineTarget.Any(y => y == x.itemCategory))
                        .OrderByDescending(gift => gift.giftId).ToList();
                    break;

                // History shows only received gifts, latest openDate first; ties are ordered by
                // giftId, highest first.
                case TABTYPE.HISTORY:
                    _tabRefineGiftList = sortGiftList
                        .Where(x => x.isOpen)
                        .OrderByDescending(gift => gift.openDate)
                        .ThenByDescending(gift => gift.giftId).ToList();
                    break;

                default:
                    _tabRefineGiftList = new List<UserGiftInfo>();
                    break;
            }

            // Rounds up to whole pages, so 65 gifts give ceil(65/30) = 3 pages. Zero gifts give 0,
            // which the next line turns into 1.
            _maxPageNum = (int)Mathf.Ceil((float)_tabRefineGiftList.Count / (float)SCROLL_ITEM_MAX);
            if (_maxPageNum == 0) { _maxPageNum = 1; }
        }

        //! スクロール更新処理
        void updateScroll()
        {
            // The old columns are destroyed and the shared list is cleared before refilling, so
            // rows from the previous page or tab never stay behind.
            _infinityScroll.OnDestroyColumn();
            _scrollGiftList.Clear();


            var pagerItemList = getPagerGiftList();

            foreach (var item in pagerItemList)
            {
                _scrollGiftList.Add(item);
            }


            // Loads the row prefab from resources each time. initItemIcon is passed in so that
            // each created row gets its fill and click handlers.
            var listLen = pagerItemList.Count;
            _itemControllerLimited.setMax(listLen);
            const string giftItemIconPrefab = "Prefabs/UI/Gift/GiftItemIcon";
            var prefab = LoadManager.load(giftItemIconPrefab) as GameObject;
            this._infinityScroll.initialize(prefab.GetComponent<UIBaseInfo>(), _scrollGiftList, 1, this.initItemIcon);
        }

        //! 現在のページの贈り物リスト取得
        List<UserGiftInfo> getPagerGiftList()
        {
            // Page 2 skips 30 and takes up to 30, which gives rows 31 to 60. The last page may
            // hold fewer rows.
            return _tabRefineGiftList
                .Skip((_nowPageNum - 1) * SCROLL_ITEM_MAX)
                .Take(SCROLL_ITEM_MAX).ToList();
        }

        //! ページャー更新処理
        void updatePager()
        {
            // With one page both arrows are disabled, because _nowPageNum equals both 1 and
            // _maxPageNum.
            _leftBtn.interactable = !(_nowPageNum == 1);
            _rightBtn.interactable = !(_nowPageNum == _maxPageNum);
        }


        //! 文章更新処理
        void updateText()
        {
            // Counts only the current page, so the bulk button label matches exactly what
            // onClickPackageRcvBtn will send.
            int giftNum = getPagerGiftList().Count;

            _noGiftMessageObj.SetActive(giftNum == 0);
            // A page of 12 gifts shows "12件一括受取". An empty page also disables the button below.
            _packageRcvBtnText.text = ((giftNum > SCROLL_ITEM_MAX ? SCROLL_ITEM_MAX : giftNum)) + "件一括受取";
            if (giftNum == 0)
            {
                _packageRcvBtn.interactable = false;
            }
            else
            {
                _packageRcvBtn.interactable = true;
            }
        }

        //! アイテムアイコン初期化
        void initItemIcon(UIBaseInfo icon)
        {
            GiftItemIcon itemIcon = icon as GiftItemIcon;

            // setItemIcon becomes the action the row calls in its own setItemIcon to fill itself
            // with data. The receive button forwards to the row's onClickItemIcon.
            icon.setInitIconAction(setItemIcon);
            icon.setOnClick(onClickIcon);
            itemIcon.rcvBtn.onClick.AddListener(() => { itemIcon.onClickItemIcon(); });
        }

        //! アイテムアイコンを設定
        void setItemIcon(UIBaseInfo icon, DataInfoBase data)
        {
            GiftItemIcon giftIcon = icon as GiftItemIcon;
            UserGiftInfo giftInfo = data as UserGiftInfo;

            giftIcon.data = data;

            // getIconWithLoad returns an image at once and calls the callback once loading ends.
            // The callback fetches the icon again and applies it if the row still exists; Unity's
            // overloaded null check also fails for a destroyed object.
            ImageContainer imgContainer =
                UIResourceUtility.getIconWithLoad(
                    giftInfo.itemCategory, giftInfo.itemId, () =>
                    {
                        if (giftIcon != null)
                        {
                            ImageContainer imageContainer =
                                UIResourceUtility.getIcon(giftInfo.itemCategory, giftInfo.itemId);
                            giftIcon.itemThumnail.sprite = imageContainer.sprite;
                            giftIcon.itemThumnail.material = imageContainer.material;
                        }
                    });
            giftIcon.itemThumnail.sprite = imgContainer.sprite;
            giftIcon.itemThumnail.material = imgContainer.material;

            string itemName = UIResourceUtility.getItemName(giftInfo.itemCategory, giftInfo.itemId);
            // A single item shows up to MAX_NAME_NUM characters. With a count, the name is cut to
            // 15 characters before "×" and the count are added, so a 20-character name with num 3
            // shows its first 15 characters followed by "×3".
            if (giftInfo.num == 1)
            {
                if (itemName.Length > MAX_NAME_NUM)
                {
                    itemName = itemName.Substring(0, MAX_NAME_NUM);
                }
                giftIcon.nameText.text = itemName;
            }
            else
            {
                if (itemName.Length > 15)
                {
                    itemName = itemName.Substring(0, 15);
                }
                giftIcon.nameText.text = itemName + "×" + giftInfo.num;
            }

            string desc = giftInfo.desc;
            // The description is cut to MAX_DESC_NUM characters without any ellipsis.
            if (desc.Length > MAX_DESC_NUM)
            {
                desc = desc.Substring(0, MAX_DESC_NUM);
            }
            giftIcon.desc.text = desc;

            //受け取り未受け取りで文章とボタンの表示を変える
            if (!giftInfo.isOpen)
            {
                giftIcon.dateTitle.text = "受取期限";
                //受取期限
                if (giftInfo.openLimit != null)
                {   //期限が存在するときは日時表示
                    // Shows a deadline with minutes, for example 2030/01/05 09:30, and shows the
                    // limit label only when a deadline exists.
                    giftIcon.date.text = giftInfo.openLimit.Value.ToString("yyyy/MM/dd HH:mm");
                    giftIcon.limitText.SetActive(true);
                }
                else
                {   //期限がないときは無期限表示
                    giftIcon.date.text = "無期限";
                    giftIcon.limitText.SetActive(false);
                }
                giftIcon.rcvBtn.gameObject.SetActive(true);
                giftIcon.receivedObj.SetActive(false);
            }
            else
            {
                giftIcon.dateTitle.text = "受取日時";
                //受け取り日時
                if (giftInfo.openDate != null)
                {
                    giftIcon.date.text = giftInfo.openDate.Value.ToString("yyyy/MM/dd HH:mm");
                }
                else
                {
                    giftIcon.date.text = string.Empty;
                }
                giftIcon.limitText.SetActive(false);
                giftIcon.rcvBtn.gameObject.SetActive(false);
                giftIcon.receivedObj.SetActive(true);
            }
        }

        //! アイコンタップ時処理
        void onClickIcon(UIBaseInfo icon)
        {
            // _isRcvAction blocks a second request while one is running; the OpenGift callback
            // clears it.
            if (_isRcvAction != true)
            {
                _isRcvAction = true;

                GiftItemIcon clickIcon = icon as GiftItemIcon;

                UserGiftInfo clickGiftData = clickIcon.data as UserGiftInfo;

                StartCoroutine(rcvGift(clickGiftData.giftId));
            }
        }

        //! タブボタン初期化
        void initTabButtons()
        {
            // 贈り物タブ
            _giftBtn.onClick.AddListener(() => { changeTabType(TABTYPE.GIFT); });

            // 将魂タブ
            _soulBtn.onClick.AddListener(() => { changeTabType(TABTYPE.SOUL); });

            // 履歴タブ
            _historyBtn.onClick.AddListener(() => { changeTabType(TABTYPE.HISTORY); });
        }

        //! 一括受け取りボタン
        void onClickPackageRcvBtn()
        {
            if (_isRcvAction != true)
            {
                _isRcvAction = true;

                // Sends every gift on the current page, at most SCROLL_ITEM_MAX ids, in a single
                // request.
                var rcvGiftIds = getPagerGiftList()
                    .Select(x => x.giftId).ToList();
                StartCoroutine(rcvGift(rcvGiftIds));
            }
        }

        //! ページャーボタン初期化
        void initPagerButtons()
        {
            //念のためページ番号を1にする
            _nowPageNum = 1;

            //初期化
            foreach (var pagerBtn in _pagerBtns)
            {
                // Old buttons are destroyed before the new set is built, so a tab change never
                // stacks buttons.
                Destroy(pagerBtn.gameObject);
            }
            _pagerBtns.Clear();

            // Shows up to four buttons, numbered 1 to that count; other pages are reached through
            // the arrows.
            int pagerBtnNum = _maxPageNum < MAX_PAGER_BTN_NUM ? _maxPageNum : MAX_PAGER_BTN_NUM;  // 表示するボタンの数
            for (int i = 0; i < _maxPageNum && i < MAX_PAGER_BTN_NUM; ++i)
            {
                GameObject g = Instantiate(_giftPagerBtnPref);
                RectTransform rt = g.GetComponent<RectTransform>();
                GiftPagerButton pagerBtn = g.GetComponent<GiftPagerButton>();

                pagerBtn.setBtnClickAction(onClickPageChangeBtn);
                pagerBtn.setBtnNum(i + 1);

                float posX = 0f;
                if (_maxPageNum <= 1)
                {   //＜仕様未確定＞ボタンが1つの時はまん中に置く
                    posX = 0;
                }
                else
                {
                    // Spreads the buttons 34 units apart around zero. With 4 buttons, i = 0 to 3
                    // gives 34*3*(i/3 − 0.5), which is −51, −17, 17 and 51. A single button is
                    // handled above, which also avoids dividing by zero.
                    posX = 34f * (pagerBtnNum - 1) * ((float)i / (float)(pagerBtnNum - 1) - 0.5f);
                }
                Debug.Log(posX.ToString());

                pagerBtn.setBtnActive(_nowPageNum);
                rt.localPosition = new Vector3(posX, 0f, 0f);

                _pagerBtns.Add(pagerBtn);

                // worldPositionStays is false, so the localPosition set above stays relative to
                // _pagerBtnBG.
                g.transform.SetParent(_pagerBtnBG.transform, false);
            }
        }
        

        //! 注意テキスト初期化
        void initCautionText()
        {
            // Reads _nowTabType, so callers must set the tab before calling it.
            switch (_nowTabType)
            {
                case TABTYPE.GIFT:
                    _cautionText.text = "※受け取ることによって所持上限を超える分の資源・素材は破棄されます";
                    _noGiftMessageText.text = "贈り物はすべて受け取り済みです";
                    break;

                case TABTYPE.SOUL:
                    _cautionText.text = "※武将の所持上限を超える場合は受け取れません";
                    _noGiftMessageText.text = "武将・将魂はすべて受け取り済みです";
                    break;

                case TABTYPE.HISTORY:
                    _cautionText.text = "※受取履歴は最新100件まで表示されます";
                    _noGiftMessageText.text = "受け取り履歴はありません";
                    break;
            }
        }



        //! タブ変更時処理
        void changeTabType(TABTYPE tabType)
        {
            // Only the selected tab's mask is active.
            _giftBtnMaskObj.SetActive((tabType == TABTYPE.GIFT) ? true : false);
            _soulBtnMaskObj.SetActive((tabType == TABTYPE.SOUL) ? true : false);
            _historyBtnMaskObj.SetActive((tabType == TABTYPE.HISTORY) ? true : false);
            // The bulk receive button is hidden only on the history tab.
            _packageRcvBtnObj.SetActive((tabType == TABTYPE.HISTORY) ? false : true);

            _nowTabType = tabType;
            // Passing true resets the view to page 1 and rebuilds the page buttons for the new
            // tab's page count.
            updateViews(true);

            initCautionText();
        }


        //! ページボタンタップ時処理
        void onClickPageChangeBtn(int pageNum)
        {
            // The number comes from the tapped GiftPagerButton. The buttons stay as they are, so
            // only the highlight and the rows change.
            _nowPageNum = pageNum; //=この番号のページを表示
            //ボタンの表示状態更新
            foreach (var pagerBtn in _pagerBtns)
            {
                pagerBtn.setBtnActive(_nowPageNum);
            }
            updateViews(false);
        }

        //>ボタンタップ時処理
        void upPagerButtons()
        {
            // The highest-numbered visible button sets the right edge of the current button
            // window.
            GiftPagerButton maxPageBtn = _pagerBtns.OrderByDescending(x => x.pageNum).FirstOrDefault();
            if (maxPageBtn == null) { return; }
            int maxPageBtnPageNum = maxPageBtn.pageNum;

            // When the current page is below the right edge, only the highlight moves one step
            // right.
            if (_nowPageNum < maxPageBtnPageNum)
            {
                _nowPageNum++;

                _pagerBtns.ForEach(btn => btn.setBtnActive(_nowPageNum));
                updateViews(false);
            }
            // すべてのボタンに大きい番号がある場合
            else if (maxPageBtnPageNum < _maxPageNum)
            {
                // Reached when the current page is the right edge and more pages exist; for
                // example, with 6 pages and buttons 1 to 4 on page 4, the page becomes 5 and each
                // button runs setUpBtnNum.
                _nowPageNum++;

                _pagerBtns.ForEach(btn =>
                {
                    btn.setUpBtnNum();
                    btn.setBtnActive(_nowPageNum);
                });
                updateViews(false);
            }
        }

        //<ボタンタップ時処理
        void downPagerButtons()
        {
            // Mirrors upPagerButtons, using the lowest-numbered visible button as the left edge.
            GiftPagerButton minPageBtn = _pagerBtns.OrderBy(x => x.pageNum).FirstOrDefault();
            if (minPageBtn == null) { return; }
            int minPageBtnPageNum = minPageBtn.pageNum;

            if (_nowPageNum > minPageBtnPageNum)
            {
                _nowPageNum--;

                _pagerBtns.ForEach(btn => btn.setBtnActive(_nowPageNum));
                updateViews(false);
            }
            // すべてのボタンに小さい番号がある場合
            else if (minPageBtnPageNum > 1)
            {
                // Reached on the left edge when that edge is above page 1; each button runs
                // setDownBtnNum and the highlight follows the new page.
                _nowPageNum--;

                _pagerBtns.ForEach(btn =>
                {
                    btn.setDownBtnNum();
                    btn.setBtnActive(_nowPageNum);
                });
                updateViews(false);
            }
        }

        /// <summary>
        /// 贈り物受け取り処理
        /// </summary>
        /// <param name="rcvGiftId">対象のギフトID</param>
        /// <returns></returns>
        private IEnumerator rcvGift(long rcvGiftId)
        {
            // Wraps a single id in a list, so single and bulk receives share one request path.
            var rcvGiftIds = new List<long>() { rcvGiftId };
            return rcvGift(rcvGiftIds);
        }

        /// <summary>
        /// 贈り物受け取り処理(一括)
        /// </summary>
        /// <param name="rcvGiftIds">対象のギフトIDリスト</param>
        /// <returns></returns>
        private IEnumerator rcvGift(List<long> rcvGiftIds)
        {
            // Back, header and footer are disabled before the request and enabled again in its
            // callback.
            var ui = GameManager.getInstance.UI;
            ui.setInteractableBackButton(false);
            ui.setInteractableCommonHeader(false);
            ui.setInteractiveMypageFooter(false);

            // 受け取り対象の贈り物リストを収集
            var rcvGiftBefore = m_listUserGift.Where(x => rcvGiftIds.Contains(x.giftId)).ToList();

            // Demo requests are cleared, rank-up and new-hero demos are requested, and a snapshot
            // is taken before the server call, so the later invokeDemoes can compare against the
            // state before receiving.
            DemoInvokeUtility demoInvokeManager = GameManager.getInstance.demo;
            if (demoInvokeManager != null)
            {
                demoInvokeManager.clearRequests();
                demoInvokeManager.requestDemo(DemoInvokeUtility.DemoKind.RankUp);
                demoInvokeManager.requestDemo(DemoInvokeUtility.DemoKind.NewHero);
                demoInvokeManager.takeSnapshot();
            }

            APIManager.instance.ShowLoading();
            // The callback runs with the gift ids sent. A null or error result shows a failure
            // dialog whose close fades out all UI.
            yield return APICall.OpenGift((APIResult _result) =>
            {
                APIManager.instance.CloseLoading();
                if (_result != null && !_result.isError)
                {
                    var resultMessage = _result.ResultMessage as OpenGiftRcvMessage;

                    var message = new StringBuilder();

                    // The first line adds 1 and each extra notice adds 2. Some opened plus some
                    // expired gives 3, which keeps the Mini dialog. Both notices give 5, which
                    // reaches 4 and switches to the Default style.
                    var messageTypeNum = 0;
                    if (resultMessage.Result.Opened.Any())
                    {
                        message.Append("受け取りました");
                        messageTypeNum++;
                    }
                    else {
                        message.Append("受け取りに失敗しました");
                        messageTypeNum++;
                    }
                    if (resultMessage.Result.Unopened.Any())
                    {
                        message.Append("\n一部アイテムは所持上限のため\n受け取ることができませんでした");
                        messageTypeNum += 2;
                    }
                    if (resultMessage.Result.Expired.Any())
                    {
                        message.Append("\n一部アイテムは期限切れのため\n受け取ることができませんでした");
                        messageTypeNum += 2;
                    }

                    var style = DialogCommon.Style.Mini;
                    if (4 <= messageTypeNum) { style = DialogCommon.Style.Default; }

                    DialogUtility.ShowCommonDialog(
                            "受取完了", message.ToString(), "閉じる",
                            () =>
                            {
                                // Local list changes happen only when the dialog is closed; all
                                // opened gifts get the same timestamp.
                                var now = Util.Now;

                                var openedGift = m_listUserGift
                                    .Where(gift => resultMessage.Result.Opened.Any(openedId => openedId == gift.giftId)).ToList();
                                openedGift.ForEach(x =>
                                {
                                    x.isOpen = true;
                                    x.openDate = now;
                                });

                                // Expired gifts are taken out of the master list, so no tab shows
                                // them.
                                var expiredGift = m_listUserGift
                                    .Where(gift => resultMessage.Result.Expired.Any(openedId => openedId == gift.giftId)).ToList();
                                expiredGift.ForEach(x => m_listUserGift.Remove(x));

                                // Gifts the server returns in After are added to the master list,
                                // so they appear without a new fetch.
                                var openNewGift = resultMessage.After.UserGift
                                    .Select((UserGiftSubMessage gift) => gift.toUserGiftInfo()).ToList();
                                m_listUserGift.AddRange(openNewGift);


                                // Rebuilds from page 1, because receiving can change how many
                                // pages the tab has.
                                updateViews(true);

                                // While the demos play, this screen's CanvasGroup, header and
                                // footer are disabled, and the callback enables them again when
                                // the demos end.
                                if (GameManager.getInstance.demo != null)
                                {
                                    GetComponent<CanvasGroup>().interactable = false;
                                    GameManager.getInstance.UI.setInteractableCommonHeader(false);
                                    GameManager.getInstance.UI.setInteractiveMypageFooter(false);

                                    StartCoroutine(
                                        GameManager.getInstance.demo.invokeDemoes(
                                            () =>
                                            {
                                                GetComponent<CanvasGroup>().interactable = true;
                                                GameManager.getInstance.UI.setInteractableCommonHeader(true);
                                                GameManager.getInstance.UI.setInteractiveMypageFooter(true);
                                            }
                                    ));
                                }



                        }, style)
                        .SetMessageAlign(TMPro.TextAlignmentOptions.Midline);
                }
                else
                {
                    DialogUtility.ShowCommonDialog(
                        "受取失敗", "受け取りに失敗しました", "閉じる",
                        () => UIController.fadeoutAllUI());
                }
                // Runs as soon as the dialog is shown, not when it closes, so the lock and the
                // header, footer and back buttons come back while the dialog is still open.
                _isRcvAction = false;
                ui.setInteractableBackButton(true);
                ui.setInteractableCommonHeader(true);
                ui.setInteractiveMypageFooter(true);
            }, rcvGiftIds);
        }


    }//GiftController
}//namespace Lambda
