/*
 * Shows a popup that confirms and performs the sale of one hero, and reports the server result.
 * `create` builds the popup from its prefab, and `initialize` must then be called to set the hero
 * and the list of guids to remove. `initialize` also stores the caller's callback and fills the
 * info viewer, the cut-in image and the total price. Tapping the release button asks for
 * confirmation first when the hero's rarity is 3 or more. The release then disables the buttons
 * and runs a coroutine that sends the guid list to `APICall.RemoveHero`. A result dialog follows,
 * and the popup closes once the user dismisses it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Lambda.Net;
using Lambda;
using UnityEngine.Events;
using Lambda.UGUILibrary;

namespace Lambda
{
    public class UIHeroSingleReleaceDialog : BGManagedPopup
    {
        [Header("Set Obj")]
        [SerializeField] private UIHeroInfomationsViewer _infomationViewer = null;
        [SerializeField] private Image _heroCutIn = null;
        [SerializeField] private TextMeshProUGUI _sumMoney = null;

        [Header("Btn Obj")]
        [SerializeField] private CustomButton _cancelBtn = null;
        [SerializeField] private CustomButton _releaseBtn = null;
        [SerializeField] private TextMeshProUGUI _cancelBtnText = null;
        [SerializeField] private TextMeshProUGUI _releaseBtnText = null;

        /// <summary>
        /// Resource path that `create` passes to `CreatePopup`, so the prefab there must carry this
        /// component.
        /// </summary>
        public const string Prefab_Path_HeroSingleReleaseDialog = "Prefabs/UI/Hero/HeroSingleReleaceDialog";
        private Action callBack;

        /// <summary>
        /// Grey, half-transparent colour that `changeButtonInteractable` puts on both button
        /// labels.
        /// </summary>
        private Color32 _inActiveColor = new Color32(200, 200, 200, 128);
        private HeroInfo _materialHero;
        /// <summary>
        /// Guids sent to `APICall.RemoveHero`; each `initialize` call appends the selected hero's
        /// guid.
        /// </summary>
        private List<long> _releaceHeroList = new List<long>();

        //レアリティ判定
        private bool rarityCheck()
        {
            // For example, rarity 2 sells at once, while rarity 3 or higher opens the confirmation
            // dialog.
            return _materialHero.rarity >= 3;
        }

        //レアリティ判定ダイアログ表示
        private DialogCommon showRarityCheckDialog(bool rarityCheck)
        {
            // Returns null when no confirmation is needed, and the release handler treats null as
            // "release now"; the "back" choice runs an empty handler, so no sale starts.
            return rarityCheck ? DialogUtility.ShowCommonDialog("確認", "★★★以上の武将が含まれています。売却してよろしいですか？", "はい", (GameObject obj) => { onClickRelease(); }, "戻る", (GameObject obj) => { }, DialogCommon.Style.Mini) : null;
        }

        //売却
        private void onClickRelease()
        {
            // The buttons are disabled before the coroutine starts so the request is not started
            // twice.
            changeButtonInteractable(false);
            StartCoroutine(startRelease());
        }

        private void Awake()
        {
            _cancelBtn.onClick.AddListener(() =>
            {
                OnClose(null);
            });

            _releaseBtn.onClick.AddListener(() =>
            {
                //売却判定
                DialogCommon _rarityCheckDialog = showRarityCheckDialog(rarityCheck());
                // A non-null result means the confirmation dialog is open, and its "yes" handler
                // calls `onClickRelease` itself.
                if (_rarityCheckDialog == null) { onClickRelease(); }
            });
        }

        // ボタンのインタラクティブ切り替え
        private void changeButtonInteractable(bool isInteractable)
        {
            _cancelBtn.interactable = isInteractable;
            _releaseBtn.interactable = isInteractable;
            _cancelBtnText.color = _inActiveColor;
            _releaseBtnText.color = _inActiveColor;
        }

        private IEnumerator startRelease()
        {
            // Both branches wait for the user to dismiss a result dialog before closing this
            // popup.
            UnityAction<APIResult> _finishCallback = (APIResult _result) =>
            {
                if (_result.isError)
                {
                    DialogUtility.ShowCommonDialog("エラー", "売却できませんでした", "閉じる", () =>
                    {
                        var ui = GameManager.getInstance.UI;
                        ui.setInteractableCommonHeader(true);
                        ui.setInteractableBackButton(true);
                        ui.setInteractiveMypageFooter(true);
                        //売却失敗時
                        OnClose();
                    }, DialogCommon.Style.Mini);
                    return;
                }

                DialogUtility.ShowCommonDialog("売却", "売却しました", "閉じる", () =>
                {
                    //売却成功時
                    callBack();
                    OnClose();
                }, DialogCommon.Style.Mini);
            };
            // The coroutine waits on the request, and the outcome arrives through
            // `_finishCallback`.
            yield return APICall.RemoveHero(_finishCallback, _releaceHeroList);
        }

        public static UIHeroSingleReleaceDialog create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            UIHeroSingleReleaceDialog result = CreatePopup<UIHeroSingleReleaceDialog>(Prefab_Path_HeroSingleReleaseDialog, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
            result.isAutoDestroy = true;
            // A zero `sizeDelta` makes the popup's rect span exactly its anchors.
            result.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
            return result;
        }

        public void initialize(UserEquipCharacterInfo selectedHero, int sumMoney, Action callBack)
        {
            // The full hero record drives both the rarity check and the choice of cut-in art.
            _materialHero = GameManager.getInstance.user.userHeroInfo.getHero(selectedHero.guid);
            this._releaceHeroList.Add(selectedHero.guid);
            var dicJobInfo = GameManager.getInstance.master.dicJobInfo;
            var resource = UIResourceStorage.getInstance();
            this.callBack = callBack;
            _infomationViewer.setCharacterInfo(_materialHero.guid);

            UIResourceStorage.ImageResourceCategory category;
            category = (_materialHero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn : UIResourceStorage.ImageResourceCategory.CharaCutIn);

            // The image may already be loaded and returned at once; otherwise the callback applies
            // it later and returns early if the popup's image has been destroyed in the meantime.
            var imageCutIn = resource.getImageWithLoad(_materialHero.characterID, category, () =>
            {
                if (_heroCutIn == null) return;
                var image = resource.getImage(_materialHero.characterID, category);
                if (image != null)
                {
                    _heroCutIn.sprite = image.sprite;
                }
            });
            if (imageCutIn != null)
            {
                _heroCutIn.sprite = imageCutIn.sprite;
            }

            // The "N0" format adds thousands separators with no decimals, e.g. 12345 becomes
            // "12,345" under an English culture.
            _sumMoney.text = sumMoney.ToString("N0");
        }
    }
}
