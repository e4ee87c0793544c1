/*
 * Confirms and carries out the sale of a chosen set of warlords in a popup. ShowHeroReleaseDialog
 * creates it from a prefab, and initialize must then be called with the warlords, the total price
 * and two callbacks before the user can act. initialize stores the guids, shows the total and
 * fills a four-column icon grid. Pressing sell asks again when any warlord has rarity 3 or more,
 * then disables the buttons and starts the RemoveHero API call in a coroutine. The result dialog
 * either runs the completion callback and closes, or closes and re-enables the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Lambda.Net;
using Lambda.UGUILibrary;

namespace Lambda
{
    /// <summary>
    /// Popup lifetime and OnClose come from BGManagedPopup.
    /// </summary>
    public class UIHeroReleaseDialog : BGManagedPopup
    {
        /// <summary>
        /// 列数
        /// </summary>
        private const int ROWCOUNT = 4;

        [Header("SetObj")]
        [SerializeField]
        private InfiniteScroll _infiniteScroll;

        [SerializeField]
        private ItemControllerLimited _itemControllerLimited;

        /// <summary>
        /// 売却金額
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _sumMoney;

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        [SerializeField]
        private CustomButton _cancelBtn;
        [SerializeField]
        private TextMeshProUGUI _cancelBtnText;

        /// <summary>
        /// 売却ボタン
        /// </summary>
        [SerializeField]
        private CustomButton _releaseBtn;
        [SerializeField]
        private TextMeshProUGUI _releaseBtnText;

        /// <summary>
        /// 売却する武将のリスト
        /// </summary>
        private List<long> _materialHeroList;

        [SerializeField]
        private ScrollRect _scrollRect;

        /// <summary>
        /// Resources path of the popup prefab that ShowHeroReleaseDialog loads.
        /// </summary>
        public const string Prefab_Path_HeroReleaseDialog = "Prefabs/UI/Hero/HeroReleaceDialog";

        /// <summary>
        /// 生成時の引数
        /// </summary>
        private System.Action callBack;
        /// <summary>
        /// Called with no arguments when the user cancels and when a sale starts; initialize
        /// supplies it, and null is allowed.
        /// </summary>
        private System.Action changeCanvasGroupsInteractable;

        private Color32 _activeColor = new Color32(255, 247, 205, 255);
        private Color32 _inActiveColor = new Color32(200, 200, 200, 128);

        public static UIHeroReleaseDialog ShowHeroReleaseDialog(Transform popupParent, Vector3 localPos, int siblingIndex = 0,
            bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            // Creates the popup under the given parent at the given local position and sibling
            // order.
            var dialog = UIPopupBase.CreatePopup<UIHeroReleaseDialog>(Prefab_Path_HeroReleaseDialog, popupParent,
                                                                        siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
            // With auto-destroy set, the popup is destroyed when it closes.
            dialog.isAutoDestroy = true;
            // A zero sizeDelta makes the RectTransform exactly the size its anchors give it, so
            // the popup fills the area its anchors cover.
            dialog.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
            return dialog;
        }

        private void changeBtnInteractable(bool isActive)
        {
            // Sell and cancel are always enabled or disabled together, with their labels
            // recoloured to match.
            _releaseBtn.interactable = isActive;
            _cancelBtn.interactable = isActive;
            _releaseBtnText.color = isActive ? _activeColor : _inActiveColor;
            _cancelBtnText.color = isActive ? _activeColor : _inActiveColor;
        }
        private void Awake()
        {
            //キャンセルボタン
            _cancelBtn.onClick.AddListener(delegate {
                // The callback runs before closing; the null check lets callers pass no callback.
                if (changeCanvasGroupsInteractable != null) changeCanvasGroupsInteractable();
                OnClose(null);
            });

            //売却ボタン
            _releaseBtn.onClick.AddListener(delegate
            {
                // With no warlord of rarity 3 or above, showRarityCheckDialog returns null and the
                // sale starts here; otherwise the confirmation dialog's yes button starts it.
                var confirm = showRarityCheckDialog(rarityCheck());
                if (confirm == null) startRelease(); 
            });
        }

        private void startRelease()
        {
            // The buttons are disabled before the coroutine starts, so the sale request cannot be
            // sent twice.
            if (changeCanvasGroupsInteractable != null) changeCanvasGroupsInteractable();
            changeBtnInteractable(false);
            StartCoroutine(startRelease(_materialHeroList));
        }

        private HeroInfo getHero(long guid)
        {
            return GameManager.getInstance.user.userHeroInfo.getHero(guid);
        }

        private bool rarityCheck()
        {
            // Each guid is looked up in the user's hero data; for example, rarities 2, 2 and 4
            // give true because of the 4.
            var check = _materialHeroList.Any(n => {return getHero(n).rarity >= 3; });
            return check;
        }

        private DialogCommon showRarityCheckDialog(bool rarityCheck)
        {
            // The "No" action does nothing, so the popup stays open and the user can cancel or try
            // again.
            var confirm = rarityCheck ? DialogUtility.ShowCommonDialog("確認", "★★★以上の武将が含まれています。売却してよろしいですか？", "はい",
                                        (obj) => { startRelease(); },
                                            "戻る",
                                        (obj) => { return; },
                                        DialogCommon.Style.Mini) : null;
            return confirm;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void initialize(List<UserEquipCharacterInfo> materialHeroList, int sumMoney, System.Action callBack, System.Action changeCanvasGroupsInteractable)
        {
            // Both callbacks are stored before anything else, since the buttons wired in Awake use
            // them.
            this.changeCanvasGroupsInteractable = changeCanvasGroupsInteractable;
            this.callBack = callBack;
            // Only the guids are kept; they are what RemoveHero receives.
            _materialHeroList = new List<long>();
            foreach (var hero in materialHeroList)
            {
                var guid = hero.guid;
                _materialHeroList.Add(guid);
            }

            _sumMoney.text = sumMoney.ToString("N0");

            //必要なアイコン数を計算
            var rows = materialHeroList.Count / ROWCOUNT;
            if (materialHeroList.Count % ROWCOUNT != 0)
            {
                rows++;
            }

            // Rows are the count divided by four, rounded up, with at least one: 9 warlords give 2
            // rows plus 1 for the remainder, so 3 rows, and 0 warlords give 1 row.
            if (rows == 0) { rows = 1; }

            // Limits the scroll's item controller to that number of rows.
            _itemControllerLimited.setMax(rows);

            //アイコンを生成 初期化
            string path = "Prefabs/UI/Hero/UIHeroIcon";
            // One icon prefab is loaded and serves as the template for every cell in the grid.
            GameObject baseIconObj = (GameObject)LoadManager.load(path);

            // The list is copied into DataInfoBase entries because the infinite scroll takes the
            // base type.
            var dataList = new List<DataInfoBase>();
            foreach (var hero in materialHeroList)
            {
                dataList.Add(hero);
            }

            // setHeroIconInit runs for each created icon so that it fills itself from its data
            // record.
            _infiniteScroll.initialize(baseIconObj.GetComponent<UIBaseInfo>(), dataList, ROWCOUNT, setHeroIconInit);
            initScrollPosition();
        }
        private IEnumerator startRelease(List<long> releaseHeros)
        {
            UnityEngine.Events.UnityAction<APIResult> _finishCallback = (Net.APIResult _result) =>
            {
                // On error the popup closes and the buttons are re-enabled; on success the
                // completion callback runs before the popup closes.
                if (_result.isError)
                {
                    DialogUtility.ShowCommonDialog("エラー", "売却できませんでした", "閉じる", delegate { OnClose(null); changeBtnInteractable(true); }, DialogCommon.Style.Mini);
                }
                else
                {
                    DialogUtility.ShowCommonDialog("売却", "売却しました", "閉じる", delegate { callBack(); OnClose(null); }, DialogCommon.Style.Mini);
                }
            };
            // The coroutine waits on the RemoveHero request, and the callback above is invoked
            // with its result.
            yield return APICall.RemoveHero(_finishCallback,releaseHeros);
        }

        private void setHeroIconInit(UIBaseInfo icon)
        {
            // The cast assumes every icon made from the prefab is a UIHeroIcon.
            var heroIcon = (UIHeroIcon)icon;
            heroIcon.setInitIconAction(setSelectedHeroIcon);
        }

        private void setSelectedHeroIcon(UIBaseInfo icon, DataInfoBase data)
        {
            UIHeroIcon heroIcon = (UIHeroIcon)icon;
            UserEquipCharacterInfo hero = (UserEquipCharacterInfo)data;
            // The icon picture, job type, level and cost are all filled in from the warlord's
            // guid.
            heroIcon.iconSetting(hero.guid,false);
            heroIcon.jobTypeSetting();
            heroIcon.setLevel(hero.guid);
            heroIcon.setCostCount(hero.guid);
        }
        private void initScrollPosition()
        {
            // A vertical normalized position of 1 shows the top row of the grid.
            _scrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
