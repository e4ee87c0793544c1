/*
 * Drives one shop list entry in Unity: it shows an item's name, description, price, currency,
 * stock counts, sale deadlines and lock or sold-out state, and forwards taps to the right buy
 * flow. initialize builds the child item icon once and wires the buy button. setItemIcon must then
 * run with either a BuyKobanData or a ShopItemInfo before the first Update, because Update
 * dereferences m_shopData. setItemIcon picks the icon type, runs the type-specific setup and lays
 * out the whole entry. After that, Update re-evaluates bargain, recommend, sale period and the
 * countdown label every frame, and invokes the list-refresh action whenever a restock is due or
 * the sale period has ended.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
	public class ShopItemIcon : UIBaseInfo
	{
        /// <summary>
        /// Chosen in setItemIcon from the runtime type of the data, and read by onClickIcon,
        /// setTimeStatusText and the setup switch.
        /// </summary>
        enum IconType
        {
            None = 0
            , KobanShop = 1
            , NormalShop = 2
        }

        IconType m_nowIconType = IconType.None;

        [SerializeField]
        private TextMeshProUGUI m_itemNameText;
        public TextMeshProUGUI itemNameText{
			get{
                return m_itemNameText;
			}
		}

        [SerializeField]
        private TextMeshProUGUI m_itemDescText;
        public TextMeshProUGUI itemDescText
        {
            get
            {
                return m_itemDescText;
            }
        }

        [SerializeField]
        private TextMeshProUGUI m_itemPriceText;
        public TextMeshProUGUI itemPriceText
        {
            get
            {
                return m_itemPriceText;
            }
        }

        [SerializeField]
        private CustomButton m_buyButton;
        public CustomButton buyButton
        {
            get
            {
                return m_buyButton;
            }
        }

        [SerializeField]
        private GameObject m_buyDateLimitObj = null;
        [SerializeField]
        private TextMeshProUGUI m_buyDateLimitText = null;
        [SerializeField]
        private TextMeshProUGUI m_buyDateHighligntLimitText = null;

        [SerializeField]
        private GameObject m_itemNumStatusObj = null;
        [SerializeField]
        private GameObject m_haveNumObj = null;
        [SerializeField]
        private TextMeshProUGUI m_haveNumText = null;
        [SerializeField]
        private TextMeshProUGUI m_haveMaxNumText = null;
        [SerializeField]
        private GameObject m_buyNumLimitObj = null;
        [SerializeField]
        private TextMeshProUGUI m_buyNumLimitText = null;
        [SerializeField]
        private GameObject m_itemNumStatesFrame = null;
        [SerializeField]
        private GameObject m_onlyHaveItemNumStatesFrame = null;
        [SerializeField]
        private GameObject m_onlyCanBuyItemNumStatesFrame = null;

        [SerializeField]
        private GameObject m_itemIconPosition = null;
        /// <summary>
        /// Created from m_itemIconPref on the first initialize call and reused for every later
        /// setItemIcon call.
        /// </summary>
        private UIItemIcon m_itemIcon = null;

        [SerializeField]
        private Image m_plateImage = null;
        [SerializeField]
        private Sprite m_saleIconSprite = null;
        [SerializeField]
        private Sprite m_nonSaleIconSprite = null;
        [SerializeField]
        private GameObject m_bargainObj = null;
        [SerializeField]
        private TextMeshProUGUI m_bargainPriceText = null;
        [SerializeField]
        private GameObject m_recommendIcon = null;
        [SerializeField]
        private GameObject m_bargainIcon = null;
        [SerializeField]
        private GameObject m_mask = null;
        [SerializeField]
        private GameObject m_soldoutText = null;

        [SerializeField]
        private GameObject m_lockReasonObj = null;
        [SerializeField]
        private TextMeshProUGUI m_lockReasonText = null;

        [SerializeField]
        private GameObject m_kobanObj = null;
        [SerializeField]
        private GameObject m_moneyObj = null;
        [SerializeField]
        private GameObject m_yenObj = null;
        [SerializeField]
        private GameObject m_bargainKobanObj = null;
        [SerializeField]
        private GameObject m_bargainMoneyObj = null;
        [SerializeField]
        private GameObject m_bargainYenObj = null;

        private ShopItemBase m_shopData = null;
        public ShopItemBase shopData
        {
            get
            {
                return m_shopData;
            }
        }

        /// <summary>
        /// Hides the base member with `new`, so code that holds this class as ShopItemIcon sees the
        /// current shop data.
        /// </summary>
        public new DataInfoBase itemData
        {
            get
            {
                return m_shopData;
            }
        }

        /// <summary>
        /// Needed only for the KobanShop type: onClickIcon and the refresh delegate built in
        /// buyKobanDataInitialize both go through it, so setBuyKobanPopup must be called before a
        /// tap.
        /// </summary>
        private BuyKobanPopup m_buyKobanPopup = null;
        /// <summary>
        /// Invoked from Update on every frame in which isRequestUpdate is true. It can be set with
        /// setUpdateItemListAction, and buyKobanDataInitialize overwrites it for KobanShop data.
        /// </summary>
        private Action m_updateItemList = null;

        [SerializeField]
        private UIItemIcon m_itemIconPref = null;

        /// <summary>
        /// Last bargain and recommend states that were applied. setBargain and setRecommend compare
        /// against them so the icons and sprite are only touched when the state flips.
        /// </summary>
        private bool m_nowBargain = false;
        private bool m_nowRecommend = false;

        /// <summary>
        /// Alpha change per second for the blinking sale-deadline text. Its sign flips whenever the
        /// alpha reaches 0 or 1, so it starts out fading.
        /// </summary>
        private float m_highlightSpeed = -1;

        /// <summary>
        /// Time of the last alpha step. It is only advanced inside the sale-countdown branch of
        /// setTimeStatusText, so the first step after a long gap covers that whole gap and is
        /// clamped.
        /// </summary>
        private DateTime m_lastFrame;

        public override void initialize()
        {
            base.initialize();
            // The null check keeps repeated initialize calls from creating a second icon or adding
            // a second click listener.
            if (m_itemIcon == null)
            {
                m_itemIcon = Instantiate(m_itemIconPref);
                m_itemIcon.transform.SetParent(m_itemIconPosition.transform, false);
                m_itemIcon.transform.localPosition = new Vector3(0, 0);
                // Child icon is placed at the anchor's origin and shrunk to 72% on X and Y so it
                // fits the slot.
                m_itemIcon.transform.localScale = new Vector3(0.72f, 0.72f, 1);

                m_buyButton.onClick.AddListener(onClickIcon);

                m_lastFrame = Util.Now;
            }

            // パラメーター初期化
            if (initializeAction != null) initializeAction(this);
        }

        private void clearTexts()
        {
            // Resets every label that setItemIcon or setTimeStatusText may fill, so data from a
            // previous item never shows on a recycled entry.
            m_itemNameText.text = string.Empty;
            m_itemDescText.text = string.Empty;
            m_itemPriceText.text = string.Empty;
            m_buyDateLimitText.text = string.Empty;
            if (m_buyDateHighligntLimitText != null)
            {
                m_buyDateHighligntLimitText.text = string.Empty;
            }
            if (m_buyDateHighligntLimitText != null)
            {
                // 一時的に無効化
                m_buyDateHighligntLimitText.gameObject.SetActive(false);
            }
            m_buyNumLimitText.text = string.Empty;
        }


        void Update()
        {
            // One timestamp is shared by all checks in this frame, so bargain, recommend and
            // sale-period decisions agree with each other.
            DateTime now = Util.Now;

            // 在庫更新系
            if (isRequestUpdate(now))
            {
                if (m_updateItemList != null)
                {
                    m_updateItemList();
                }
            }

            // バーゲン
            setBargain(m_shopData.isBargain(now));

            // 推奨
            setRecommend(m_shopData.isRecommend(now));


            checkCanBuyTime(now);
            setTimeStatusText();
        }

        /// <summary>
        /// アイコンの初期化
        /// 共通項目
        /// </summary>
        /// <param name="itemData"></param>
        public override void setItemIcon(DataInfoBase itemData)
        {
            base.setItemIcon(itemData);

            // The cast throws for data that is not a ShopItemBase. The is-checks below only
            // distinguish the two supported subtypes.
            m_shopData = (ShopItemBase)itemData;

            if (m_shopData is BuyKobanData)
            {
                m_nowIconType = IconType.KobanShop;
            }
            else if (m_shopData is ShopItemInfo)
            {
                m_nowIconType = IconType.NormalShop;
            }

            // Texts, mask and lock reason are reset before the type-specific setup because
            // shopItemInitialize may turn the mask on and append to m_lockReasonText.
            clearTexts();
            m_mask.SetActive(false);
            m_lockReasonObj.SetActive(false);
            m_lockReasonText.text = string.Empty;

            DateTime now = Util.Now;

            switch (m_nowIconType)
            {
                case IconType.KobanShop:
                    {
                        buyKobanDataInitialize(itemData);
                    }
                    break;

                case IconType.NormalShop:
                    {
                        shopItemInitialize(itemData);
                    }
                    break;

                default:
                    {

                    }
                    break;
            }

            // Shown prices use thousands separators from "N0", for example 12345 becomes "12,345"
            // in a culture that groups with commas.
            itemNameText.text = m_shopData.name;

            itemDescText.text = m_shopData.desc;
            itemPriceText.text = m_shopData.price.ToString("N0");

            // Both badges start hidden. Bargain wins over recommend, so the recommend badge only
            // appears on the non-bargain path. The m_nowBargain and m_nowRecommend fields are left
            // as they were, and Update's setBargain and setRecommend compare against them.
            m_bargainIcon.SetActive(false);
            m_recommendIcon.SetActive(false);

            // バーゲン表示
            if (m_shopData.isBargain(now))
            {
                m_bargainIcon.SetActive(true);
                m_bargainObj.SetActive(true);
                m_plateImage.sprite = m_saleIconSprite;

                // During a bargain the main price label carries the bargain price and
                // m_bargainPriceText carries the regular price.
                itemPriceText.text = m_shopData.bargainPrice.ToString("N0");
                m_bargainPriceText.text = m_shopData.price.ToString("N0");
            }
            else
            {
                if (m_shopData.isRecommend(now))
                {
                    m_recommendIcon.SetActive(true);
                }

                m_bargainObj.SetActive(false);
                m_plateImage.sprite = m_nonSaleIconSprite;
            }

            setTimeStatusText();

            // Order matters: checkCanBuyOnce can switch the mask on for a sold-out item, and
            // checkCanBuyTime then returns early, so the sold-out state is not replaced by the
            // out-of-period message.
            checkCanBuyOnce();
            checkCanBuyTime(now);
        }

        /// <summary>
        /// コイン購入アイテムデータの初期化
        /// </summary>
        private void buyKobanDataInitialize(DataInfoBase data)
        {
            BuyKobanData itemData = (BuyKobanData)data;

            // The id is captured at request time so the predicate below can compare it against
            // whatever data the entry holds when the load finishes.
            string nowIconId = itemData.iconID;

            m_itemIcon.LoadSetIconImage(
                itemData.iconID,
                ITEMCATEGORY.KOBAN,
                () =>
                {
                    // Returns true only while this component is alive (Unity's overloaded
                    // comparison treats a destroyed object as null) and the entry still shows coin
                    // data with the same icon id, so a load started for a recycled entry can be
                    // recognised as stale.
                    return (this != null && m_shopData is BuyKobanData current && nowIconId == current.iconID);
                }
            );

            // A negative limitNum means no purchase limit. Held count and capacity are always -1
            // for coin data, so setNumStatusText shows either the buy-limit frame alone or
            // nothing.
            if (m_shopData.limitNum < 0)
            {
                setNumStatusText(-1, -1, -1);
            }
            else
            {
                setNumStatusText(-1, -1, m_shopData.canBuyNum);
            }


            // Replaces any refresh action set earlier: for coin data a refresh request shows the
            // popup's update-item-list dialog, provided a popup was supplied.
            m_updateItemList = delegate
            {
                if (m_buyKobanPopup != null)
                {
                    m_buyKobanPopup.showUpdateItemListPopup();
                }
            };

            // Called with no argument, so coin purchases get the yen objects.
            setCurrencyIcon();

        }

        /// <summary>
        /// 通常のショップアイテムデータの初期化
        /// </summary>
        private void shopItemInitialize(DataInfoBase data)
        {
            ShopItemInfo itemData = (ShopItemInfo)data;

            ITEMCATEGORY nowItemCategory = itemData.itemCategory;
            string nowItemId = itemData.itemId;

            m_itemIcon.LoadSetIconImage(
                itemData.itemId,
                itemData.itemCategory,
                () =>
                {
                    // Same stale-load guard as for coin data, but an item is identified by
                    // category plus id, so both must still match.
                    return (this != null
                        && m_shopData is ShopItemInfo current
                        && nowItemCategory == current.itemCategory
                        && nowItemId == current.itemId);
                }
            );

            // -1 in any of these counts means "not shown". setNumStatusText picks its layout from
            // which values are non-negative.
            int haveItemNum = 0;
            int canHaveItemNum = 0;
            int canBuyNum = 0;

            // 購入可能
            if (m_shopData.limitNum < 0)
            {
                canBuyNum = -1;
            }
            else
            {
                canBuyNum = m_shopData.canBuyNum;
            }

            // 所持数DB参照
            if (isShowHasNum((ShopItemInfo)m_shopData))
            {
                // A missing user record means zero held. A missing master record gives capacity
                // -1, which hides the held-count display even though the held count is known.
                ItemInfo userItem = GameManager.getInstance.user.userItemInfo.getUserItemInfo(itemData.itemId);
                if (userItem != null)
                {
                    haveItemNum = userItem.num;
                }
                else
                {
                    haveItemNum = 0;
                }

                MasterItemInfo masterItem = GameManager.getInstance.master.GetItemInfo(itemData.itemId);
                if (masterItem != null)
                {
                    canHaveItemNum = masterItem.NumLimit;
                }
                else
                {
                    canHaveItemNum = -1;
                }
            }
            // 所持数不明
            else
            {
                haveItemNum = -1;
                canHaveItemNum = -1;
            }

            // 解放条件・販売期間
            if (!itemData.isUnlock())
            {
                m_mask.SetActive(true);

                m_lockReasonObj.SetActive(true);
                // The unlock requirement is appended as a new line when a reason is already
                // present. setItemIcon clears m_lockReasonText before this runs.
                if (string.IsNullOrEmpty(m_lockReasonText.text))
                {
                    m_lockReasonText.text = itemData.unlockRequirementText();
                }
                else
                {
                    m_lockReasonText.text += string.Format("\n{0}", itemData.unlockRequirementText());
                }
            }

            // Example: 3 held, capacity 99 and canBuyNum 2 give the combined frame. An unlimited
            // item in a category listed in isShowHasNum gives -1 for all three, and the whole
            // status object is hidden.
            setNumStatusText(haveItemNum, canHaveItemNum, canBuyNum);
            setCurrencyIcon(itemData.currencyItemId);
        }

        /// <summary>
        /// A null id stands for a real-money price and shows the yen objects. KOBAN and MONEY each
        /// switch on their own pair. Each pair has one object for the normal price and one for the
        /// bargain price, so both price rows always show the same currency.
        /// </summary>
        private void setCurrencyIcon(ShopItemInfo.CURRENCYITEMID? currencyItemId = null)
        {
            m_yenObj.SetActive(!currencyItemId.HasValue);
            m_bargainYenObj.SetActive(!currencyItemId.HasValue);

            m_kobanObj.SetActive(currencyItemId.HasValue && currencyItemId.Value == ShopItemInfo.CURRENCYITEMID.KOBAN);
            m_bargainKobanObj.SetActive(currencyItemId.HasValue && currencyItemId.Value == ShopItemInfo.CURRENCYITEMID.KOBAN);

            m_moneyObj.SetActive(currencyItemId.HasValue && currencyItemId.Value == ShopItemInfo.CURRENCYITEMID.MONEY);
            m_bargainMoneyObj.SetActive(currencyItemId.HasValue && currencyItemId.Value == ShopItemInfo.CURRENCYITEMID.MONEY);

        }

        private void setNumStatusText(int haveItemNum, int canHaveItemNum, int canBuyNum)
        {
            // All containers are switched on first, and each branch below hides what it does not
            // need. That way a layout from a previous item cannot leak through.
            m_itemNumStatusObj.SetActive(true);
            m_haveNumObj.SetActive(true);
            m_buyNumLimitObj.SetActive(true);

            // 両方指定
            if (haveItemNum >= 0 && canHaveItemNum >= 0 && canBuyNum >= 0)
            {
                m_itemNumStatesFrame.SetActive(true);
                m_onlyHaveItemNumStatesFrame.SetActive(false);
                m_onlyCanBuyItemNumStatesFrame.SetActive(false);
                m_buyNumLimitText.text = string.Format("{0}個", m_shopData.canBuyNum);
                m_haveNumText.text = haveItemNum.ToString();
                m_haveMaxNumText.text = string.Format("/{0}", canHaveItemNum);
            }
            // 所持数のみ
            else if (haveItemNum >= 0 && canHaveItemNum >= 0)
            {
                m_itemNumStatesFrame.SetActive(false);
                m_onlyHaveItemNumStatesFrame.SetActive(true);
                m_onlyCanBuyItemNumStatesFrame.SetActive(false);
                m_haveNumObj.SetActive(true);
                m_buyNumLimitObj.SetActive(false);
                m_haveNumText.text = haveItemNum.ToString();
                m_haveMaxNumText.text = string.Format("/{0}", canHaveItemNum);
            }
            // 購入可能数のみ
            else if (canBuyNum >= 0)
            {
                m_itemNumStatesFrame.SetActive(false);
                m_onlyHaveItemNumStatesFrame.SetActive(false);
                m_onlyCanBuyItemNumStatesFrame.SetActive(true);
                m_haveNumObj.SetActive(false);
                m_buyNumLimitObj.SetActive(true);
                m_buyNumLimitText.text = string.Format("{0}個", m_shopData.canBuyNum);
            }
            else
            {
                // Nothing is known, for example for coin data with no limit, so the whole status
                // block is hidden.
                m_itemNumStatusObj.SetActive(false);
            }

        }

        private bool isShowHasNum(ShopItemInfo itemData)
        {
            // Returns false for the listed categories, and for those shopItemInitialize skips the
            // user and master lookups and passes -1 for both counts.
            return !(itemData.itemCategory == ITEMCATEGORY.EQUIPMENT ||
                itemData.itemCategory == ITEMCATEGORY.EQUIPMENT_HAS_LIMIT ||
                itemData.itemCategory == ITEMCATEGORY.FOOD ||
                itemData.itemCategory == ITEMCATEGORY.HERO ||
                itemData.itemCategory == ITEMCATEGORY.HERO_HAS_LIMIT ||
                itemData.itemCategory == ITEMCATEGORY.ITEM_SET ||
                itemData.itemCategory == ITEMCATEGORY.MONEY ||
                itemData.itemCategory == ITEMCATEGORY.SOUL ||
                itemData.itemCategory == ITEMCATEGORY.NOTHING);
        }

        /// <summary>
        /// バーゲン状態切り替え
        /// </summary>
        private void setBargain(bool isBargain)
        {
            // Called every frame from Update, so an unchanged state returns at once and leaves the
            // icons alone.
            if (m_nowBargain == isBargain){ return; }

            if (isBargain)
            {
                m_bargainIcon.SetActive(true);
                m_recommendIcon.SetActive(false);
                m_plateImage.sprite = m_saleIconSprite;

                // Same price swap as in setItemIcon: the bargain price goes in the main label and
                // the regular price in the secondary one.
                m_itemPriceText.text = m_shopData.bargainPrice.ToString("N0");
                m_bargainPriceText.text = m_shopData.price.ToString("N0");
            }
            else
            {
                m_plateImage.sprite = m_nonSaleIconSprite;

                m_itemPriceText.text = m_shopData.price.ToString("N0");

                DateTime now = Util.Now;

                // Recomputed here from the recommend window, start inclusive and end exclusive,
                // and applied with force, so the recommend badge hidden while the bargain ran
                // comes back even if m_nowRecommend never changed.
                bool isRecommend =
                    m_shopData.recommendFrom != null
                    && m_shopData.recommendFrom <= now
                    && m_shopData.recommendTo != null
                    && now < m_shopData.recommendTo;

                this.setRecommend(isRecommend, true);
            }

            m_nowBargain = isBargain;
        }

        /// <summary>
        /// 推奨状態切り替え
        /// </summary>
        private void setRecommend(bool isRecommend, bool isForceCheck = false)
        {
            // isForceCheck bypasses the unchanged-state shortcut. setBargain uses it when a
            // bargain ends.
            if (m_nowRecommend == isRecommend && !isForceCheck) { return; }

            if (isRecommend)
            {
                // The recommend badge stays hidden while a bargain is active, though the recommend
                // state is still recorded.
                if (!this.m_nowBargain)
                {
                    m_recommendIcon.SetActive(true);
                }
                else
                {
                    m_recommendIcon.SetActive(false);
                }


            }
            else
            {
                m_recommendIcon.SetActive(false);
            }

            m_nowRecommend = isRecommend;
        }

        /// <summary>
        /// 購入期間を示すテキストの変更
        /// </summary>
        private void setTimeStatusText()
        {
            // Every call starts from a blank, hidden label, so when none of the deadlines below
            // applies nothing is displayed.
            m_buyDateLimitText.text = string.Empty;
            if (m_buyDateHighligntLimitText != null)
            {
                m_buyDateHighligntLimitText.text = string.Empty;
            }
            if (m_buyDateHighligntLimitText != null)
            {
                // 一時的に無効化
                m_buyDateHighligntLimitText.gameObject.SetActive(false);
            }
            m_buyDateLimitObj.SetActive(false);

            DateTime now = Util.Now;

            if (!m_shopData.isSaleTime(now))
            {
                return;
            }

            // Each missing deadline becomes DateTime.MaxValue, so it can never be the earliest one
            // unless all three are missing.
            DateTime endShopTime = m_shopData.endTime.HasValue ? m_shopData.endTime.Value : DateTime.MaxValue;
            // bargainTo is read only while isBargain is true, which relies on the bargain having
            // an end time whenever it is active.
            DateTime bargainTime = m_shopData.isBargain(now) ? m_shopData.bargainTo.Value : DateTime.MaxValue;
            DateTime resetTime = DateTime.MaxValue;

            if (m_nowIconType == IconType.NormalShop)
            {
                switch(((ShopItemInfo)m_shopData).resetType)
                {
                    case ShopItemInfo.RESETTYPE.NONE:
                        {

                        }
                        break;

                    case ShopItemInfo.RESETTYPE.DAY:
                        {
                            // Daily items: the next reset comes from now plus one day, passed
                            // through TruncHour.
                            DateTime localResetTime = now.AddDays(1);
                            resetTime = localResetTime.TruncHour();
                        }
                        break;

                    case ShopItemInfo.RESETTYPE.WEEK:
                        {
                            // Days to add depend on the current weekday, with Sunday = 0: Sunday
                            // gives 1, Saturday gives 2, and Monday gives 0, which is then bumped
                            // to 7 so the result is never today.
                            int dayOfWeek = (7 - (int)Util.Now.DayOfWeek + 1) % 7;
                            if (dayOfWeek == 0)
                            {
                                dayOfWeek = 7;
                            }

                            DateTime localResetTime = now.AddDays(dayOfWeek);
                            resetTime = localResetTime.TruncHour();
                        }
                        break;

                    case ShopItemInfo.RESETTYPE.MONTH:
                        {
                            // Monthly items: the next reset comes from now plus one month, passed
                            // through TruncDay.
                            DateTime localResetTime = now.AddMonths(1);
                            resetTime = localResetTime.TruncDay();
                        }
                        break;

                    default:
                        {

                        }
                        break;
                }
            }

            // The earliest of the three deadlines decides which countdown is shown. On ties, the
            // sale end is checked first, then the bargain, then the reset.
            DateTime minTime = new List<DateTime>()
            {
                endShopTime
                , bargainTime
                , resetTime
            }.Min();

            // Any earliest deadline in year 2099 or later, including DateTime.MaxValue when
            // nothing is set, is treated as no deadline and shows no text.
            if (minTime.Year >= 2099) { return; }

            if (endShopTime == minTime)
            {
                m_buyDateLimitObj.SetActive(true);
                TimeSpan resultTimeSpan = endShopTime - now;
                if (resultTimeSpan.TotalSeconds > 0)
                {
                    // A countdown is only written while time is left. At or after the deadline the
                    // object stays active with an empty label.
                    m_buyDateLimitText.text = "販売終了まで" + getTimeStringFromTimeSpan(resultTimeSpan);
                }
            }
            else if (bargainTime == minTime)
            {
                m_buyDateLimitObj.SetActive(true);
                TimeSpan resultTimeSpan = bargainTime - now;
                if (resultTimeSpan.TotalSeconds > 0)
                {
                    m_buyDateLimitText.text = "セール終了まで" + getTimeStringFromTimeSpan(resultTimeSpan);

                    // 寄付き表示。
                    m_buyDateHighligntLimitText.gameObject.SetActive(true);
                    m_buyDateHighligntLimitText.text = m_buyDateLimitText.text;

                    // Blinks the copied label: alpha moves by speed × elapsed seconds and bounces
                    // at the ends. For example, alpha 0.3, speed -1 and 0.5 s elapsed give -0.2,
                    // which is clamped to 0 and flips the speed to +1.
                    TimeSpan offsetTimeSpan = Util.Now - m_lastFrame;
                    double nextHighlightAlpha = m_buyDateHighligntLimitText.color.a + (m_highlightSpeed * offsetTimeSpan.TotalSeconds);

                    if (nextHighlightAlpha < 0)
                    {
                        m_highlightSpeed *= -1;
                        nextHighlightAlpha = 0;
                    }
                    else if (nextHighlightAlpha > 1)
                    {
                        m_highlightSpeed *= -1;
                        nextHighlightAlpha = 1;
                    }

                    m_buyDateHighligntLimitText.color = new Color(m_buyDateHighligntLimitText.color.r, m_buyDateHighligntLimitText.color.g, m_buyDateHighligntLimitText.color.b, (float)nextHighlightAlpha);

                    m_lastFrame = Util.Now;
                }
            }
            else if (resetTime == minTime)
            {
                m_buyDateLimitObj.SetActive(true);
                TimeSpan resultTimeSpan = resetTime - now;
                if (resultTimeSpan.TotalSeconds > 0)
                {
                    // Restock countdowns round up to the next minute, so the displayed time never
                    // reaches the reset before it happens.
                    m_buyDateLimitText.text = "再入荷まで" + getTimeStringFromTimeSpan(resultTimeSpan, true);
                }
            }
        }

        private string getTimeStringFromTimeSpan(TimeSpan ts, bool isRoundUp = false)
        {
            // With rounding, any leftover seconds add a minute: 1 h 5 min 30 s reads as 1 hour 06
            // minutes. Without rounding, seconds are dropped.
            TimeSpan localTs = isRoundUp && ts.Seconds > 0 ? ts.Add(new TimeSpan(0, 1, 0)) : ts;

            // The largest non-zero unit picks the format. Hours and minutes are zero-padded after
            // a day count, and only minutes after an hour count. Under one minute, a fixed label
            // is returned.
            if (localTs.Days > 0)
            {
                return string.Format("{0}日{1}時間{2}分", localTs.Days.ToString(), localTs.Hours.ToString("00"), localTs.Minutes.ToString("00"));
            }
            else if (localTs.Hours > 0)
            {
                return string.Format("{0}時間{1}分", localTs.Hours.ToString(), localTs.Minutes.ToString("00"));
            }
            else if (localTs.Minutes > 0)
            {
                return string.Format("{0}分", localTs.Minutes.ToString());
            }
            else
            {
                return "1分未満";
            }
        }

        private void checkCanBuyTime(DateTime now)
        {
            // An already active mask means another reason (locked or sold out) is showing, and it
            // is kept.
            if (m_mask.activeSelf) { return; }

            // The period check applies only when both start and end are set. The window includes
            // the start and excludes the end.
            if (m_shopData.startTime != null && m_shopData.endTime != null && (now < m_shopData.startTime || m_shopData.endTime <= now))
            {
                m_mask.SetActive(true);
                m_lockReasonObj.SetActive(true);
                m_lockReasonText.text = "販売期間外です";
            }
        }

        private void checkCanBuyOnce()
        {
            // Negative limitNum means unlimited stock, so the button stays usable. canBuyNum 0
            // with a limit marks the entry sold out and disables the button. Positive canBuyNum
            // leaves it buyable.
            if (m_shopData.limitNum < 0)
            {
                m_buyButton.interactable = true;
                m_soldoutText.SetActive(false);
            }
            else if (m_shopData.canBuyNum == 0)
            {
                m_mask.SetActive(true);
                m_soldoutText.SetActive(true);
                m_buyButton.interactable = false;
            }
            else
            {
                m_soldoutText.SetActive(false);
                m_buyButton.interactable = true;
            }
        }

        /// <summary>
        /// 更新判定
        /// </summary>
        private bool isRequestUpdate(DateTime now)
        {
            // True on every frame while a restock is due or the item is outside its sale time, so
            // the refresh action fires repeatedly until the list replaces this data.
            return requestRestock(now) || !m_shopData.isSaleTime(now);
        }

        /// <summary>
        /// 再入荷時間のチェック
        /// </summary>
        private bool requestRestock(DateTime now)
        {
            // Coin data never has a restock.
            if (!(m_shopData is ShopItemInfo))
            {
                return false;
            }

            ShopItemInfo itemData = (ShopItemInfo)m_shopData;

            return itemData.requestRestock(now);
        }

        public void setBuyKobanPopup(BuyKobanPopup buyKobanPopup)
        {
            m_buyKobanPopup = buyKobanPopup;
        }

        public void setUpdateItemListAction(Action updateItemList)
        {
            m_updateItemList = updateItemList;
        }

        /// <summary>
        /// アイコンタッチ
        /// </summary>
        private void onClickIcon()
        {
            // Coin items open the popup's purchase confirmation for this data. Normal items hand
            // this entry to callBack, if one is set. An entry of type None does nothing on a tap.
            switch (m_nowIconType)
            {
                case IconType.KobanShop:
                    {
                        m_buyKobanPopup.buyKobanConfirm.setBuyKobanData((BuyKobanData)m_shopData);
                        m_buyKobanPopup.setActiveDialogMode(BuyKobanPopup.BuyKobanPopupMode.KobanBuyConfirm);
                    }
                    break;

                case IconType.NormalShop:
                    {
                        if (callBack != null) { callBack(this); }
                    }
                    break;
            }
        }
    }
}
