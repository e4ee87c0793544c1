/*
 * Confirmation popup that shows a hero's current and new equipment for one slot category and, once
 * confirmed, sends an equip request to the server. After create, initialize must be called: it
 * stores the hero and equipment ids, fills the before and after previews, and builds checkDecide,
 * a closure that finds a hero already holding the chosen item. The decide button disables both
 * buttons, runs that closure, and then changeEquipment either starts equipItem directly or first
 * asks whether to take the item from the holder. On success the local hero data is updated to
 * match, and the caller's callback runs when the result dialog is closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Lambda.UGUILibrary;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Lambda.Net;

namespace Lambda
{
    public class UIEquipDialog : BGManagedPopup
    {
        /// <summary>
        /// Prefab path that create passes to CreatePopup.
        /// </summary>
        public const string Prefab_Path_EquipDialog = "Prefabs/UI/Hero/EquipDialog";

        [Header("Set Obj")]
        [SerializeField]
        private TextMeshProUGUI _checkDescription;
        [SerializeField]
        private EquipmentPreview _beforePreview;
        [SerializeField]
        private EquipmentPreview _afterPreview;
        [SerializeField]
        private CustomButton _cancelBtn;
        [SerializeField]
        private TextMeshProUGUI _cancelBtnText;
        [SerializeField]
        private CustomButton _decideBtn;
        [SerializeField]
        private TextMeshProUGUI _decideBtnText;

        /// <summary>
        /// Suffix added to the category label from getEquipType to build the confirmation text in
        /// initialize.
        /// </summary>
        private const string DESC = "を装備します。よろしいですか？";
        /// <summary>
        /// Set by initialize. changeEquipment starts the request without a holder prompt only when
        /// this is non-null, and it runs after the success dialog closes, just before this popup
        /// closes.
        /// </summary>
        private Action callBack;
        /// <summary>
        /// Built by initialize for the chosen category. It assigns _otherHero, so the holder lookup
        /// uses hero data as it is at the moment of the click.
        /// </summary>
        private Action checkDecide;
        /// <summary>
        /// The first hero in the user's hero list whose slot for the category holds the selected
        /// item, or null. Non-null sends changeEquipment through a second confirmation and makes
        /// equipItem clear that hero's slot.
        /// </summary>
        private HeroInfo _otherHero;
        private EQUIPMENTCATEGORY _category;
        /// <summary>
        /// The ids are sent in the equip request and also written into local hero data after a
        /// successful response.
        /// </summary>
        private long _equipmentID;
        private long _heroID;

        /// <summary>
        /// Wires both buttons once, when the popup is instantiated.
        /// </summary>
        void Awake()
        {
            _cancelBtn.onClick.AddListener(() =>
            {
                OnClose();
            });

            _decideBtn.onClick.AddListener(() =>
            {
                // Both buttons are disabled first so a second tap cannot start a second request.
                // They are re-enabled only by the holder prompt's back choice or by closing the
                // error popup.
                changeButtonInteractable(false);

                // This must run before changeEquipment, because changeEquipment branches on the
                // _otherHero value it sets.
                if (checkDecide != null)
                {
                    checkDecide();
                }

                changeEquipment();
            });
        }

        /// <summary>
        /// A sizeDelta of zero makes the rect exactly the size of its anchor area. isAutoDestroy is
        /// set on every popup made here.
        /// </summary>
        public static UIEquipDialog create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            UIEquipDialog bowl = UIPopupBase.CreatePopup<UIEquipDialog>(Prefab_Path_EquipDialog, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
            bowl.isAutoDestroy = true;

            bowl.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

            return bowl;
        }

        /// <summary>
        /// The first colour is the enabled text colour. The second is a grey at half alpha (128)
        /// for the disabled state.
        /// </summary>
        private void changeButtonInteractable(bool isIntaractable)
        {
            Color32 white = new Color32(255, 247, 205, 255);
            Color32 black = new Color32(200, 200, 200, 128);

            _decideBtn.interactable = isIntaractable;
            _cancelBtn.interactable = isIntaractable;
            _decideBtnText.color = isIntaractable ? white : black;
            _cancelBtnText.color = isIntaractable ? white : black;
        }

        private void changeEquipment()
        {
            if (_otherHero == null)
            {
                if (callBack != null)
                {
                    StartCoroutine(equipItem());
                }
            }
            else
            {
                // The holder prompt is shown only when a canvas with this name exists among the
                // common layer canvases.
                GameObject superParentObj = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
                UIManager ui = GameManager.getInstance.UI;

                if (superParentObj != null)
                {
                    // The equip choice starts the request. The back choice only re-enables the
                    // buttons, so the user can cancel or decide again.
                    DialogCommon dialog = DialogUtility.ShowCommonDialog(
                        "装備変更", "他の武将がすでに装備しています。" +
                        "装備している武将から" + getEquipType(_category) + "を外してこの武将に装備しますか？",
                        "装備する", (obj) =>
                        {
                            StartCoroutine(equipItem());
                        },
                        "戻る", (obj) =>
                        {
                            changeButtonInteractable(true);
                        },
                        DialogCommon.Style.Mini
                        );
                }
            }
        }

        /// <summary>
        /// Maps a category to the label used in both confirmation texts. Any other category falls
        /// back to a generic label.
        /// </summary>
        private string getEquipType(EQUIPMENTCATEGORY category)
        {
            switch (category)
            {
                case EQUIPMENTCATEGORY.WEAPON:
                    return "武器";
                case EQUIPMENTCATEGORY.PROTECTOR:
                    return "防具";
                case EQUIPMENTCATEGORY.ACCESSORY:
                    return "装飾品";
                default:
                    return "装備";
            }
        }

        /// <summary>
        /// Uses selectedChara.guid to look up the live HeroInfo. For each category, a stored slot
        /// id of 0 means an empty slot, so the before preview is cleared instead of filled.
        /// </summary>
        public void initialize(EQUIPMENTCATEGORY category, UserEquipCharacterInfo selectedChara, EquipItemInfo selectedEquipment ,Action callBack)
        {
            _heroID = selectedChara.guid;
            _equipmentID = selectedEquipment.guid;
            _category = category;
            this.callBack = callBack;

            HeroInfo selectHero = GameManager.getInstance.user.userHeroInfo.getHero(selectedChara.guid);
            _checkDescription.text = getEquipType(category) + DESC;

            List<HeroInfo> heros = GameManager.getInstance.user.userHeroInfo.heros;

            switch (category)
            {
                case EQUIPMENTCATEGORY.WEAPON:

                    if (selectHero.equipWeaponID == 0)
                    {
                        _beforePreview.initPreview();
                    }
                    else
                    {
                        // FirstOrDefault yields null when the id is not in the weapon list, and
                        // that null is passed on to updatePreview unchanged.
                        EquipItemInfo beforeEquipment = GameManager.getInstance.user.userItemInfo.equipWeaponList.FirstOrDefault(n => n.guid == selectHero.equipWeaponID);
                        _beforePreview.updatePreview(selectHero, beforeEquipment);
                    }
                    
                    // Captures the heros list and selectedEquipment, so the lookup runs over the
                    // list's contents at decide time.
                    checkDecide = () =>
                    {
                        _otherHero = heros.FirstOrDefault(n => n.equipWeaponID == selectedEquipment.guid);
                    };
                    break;

                case EQUIPMENTCATEGORY.PROTECTOR:

                    if (selectHero.equipArmorID == 0)
                    {
                        _beforePreview.initPreview();
                    }
                    else
                    {
                        EquipItemInfo beforeEquipment = GameManager.getInstance.user.userItemInfo.equipProtectorList.FirstOrDefault(n => n.guid == selectHero.equipArmorID);
                        _beforePreview.updatePreview(selectHero, beforeEquipment);
                    }
                    

                    checkDecide = () =>
                    {
                        _otherHero = heros.FirstOrDefault(n => n.equipArmorID == selectedEquipment.guid);
                    };
                    break;

                case EQUIPMENTCATEGORY.ACCESSORY:

                    if (selectHero.equipAccessoryID == 0)
                    {
                        _beforePreview.initPreview();
                    }
                    else
                    {
                        EquipItemInfo beforeEquipment = GameManager.getInstance.user.userItemInfo.equipAccessoryList.FirstOrDefault(n => n.guid == selectHero.equipAccessoryID);
                        _beforePreview.updatePreview(selectHero, beforeEquipment);
                    }
                    

                    checkDecide = () =>
                    {
                        _otherHero = heros.FirstOrDefault(n => n.equipAccessoryID == selectedEquipment.guid);
                    };
                    break;
            }

            // The after preview always shows the selected equipment on the selected hero, whatever
            // the category.
            _afterPreview.updatePreview(selectHero, selectedEquipment);
        }

        /// <summary>
        /// Sends the equip request with true as the last argument. The selection screen uses the
        /// same call with false to empty a slot.
        /// </summary>
        private IEnumerator equipItem()
        {
            UnityAction<APIResult> _finishCallback = (APIResult _result) =>
            {
                // The front canvas found here is the parent for the error popup.
                GameObject superParentObj = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
                UIManager ui = GameManager.getInstance.UI;

                // On error, closing the popup re-enables both buttons so the user can retry or
                // cancel.
                if (_result.isError)
                {
                    PopupCommon popup = DialogUtility.ShowCommonPopup(superParentObj.transform, Vector3.zero, "エラー", "変更に失敗しました"
                         , "閉じる", () =>
                         {
                             changeButtonInteractable(true);
                         }
                     );
                    popup.isAutoDestroy = true;
                }
                else
                {
                    // The dialog call returns at once. The callback and OnClose run only when the
                    // user closes it, after the local update below.
                    DialogUtility.ShowCommonDialog("装備", "装備を変更しました", "閉じる", () =>
                    {
                        if (callBack != null)
                        {
                            callBack();

                            this.OnClose();
                        }
                    }, DialogCommon.Style.Mini);
                    

                    // Local data is updated to mirror the server. For example, if item 5 is held
                    // by hero B and a weapon is chosen, B.equipWeaponID becomes 0 and the selected
                    // hero's becomes 5. If no HeroInfo exists for _heroID, nothing is changed.
                    HeroInfo selected = GameManager.getInstance.user.userHeroInfo.getHero(_heroID);

                    if (selected != null)
                    {
                        switch (_category)
                        {
                            case EQUIPMENTCATEGORY.WEAPON:
                                if (_otherHero != null) _otherHero.equipWeaponID = 0;
                                selected.equipWeaponID = _equipmentID;
                                break;
                            case EQUIPMENTCATEGORY.PROTECTOR:
                                if (_otherHero != null) _otherHero.equipArmorID = 0;
                                selected.equipArmorID = _equipmentID;
                                break;
                            case EQUIPMENTCATEGORY.ACCESSORY:
                                if (_otherHero != null) _otherHero.equipAccessoryID = 0;
                                selected.equipAccessoryID = _equipmentID;
                                break;
                        }
                    }
                }
            };

            yield return APICall.EquipItem(_finishCallback, _heroID, _equipmentID, true);
        }
    }
}
