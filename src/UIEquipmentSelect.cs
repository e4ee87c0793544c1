/*
 * Equipment selection screen for one hero and one slot category. initialize stores the hero and
 * category. dataSort then builds a filtered, sorted list of the user's equipment with a
 * placeholder entry (guid -1) at the front, and scrollInit feeds it to a four-column infinite
 * scroll. Tapping a real icon selects it for the preview and enables the decide button; tapping
 * the placeholder confirms and then sends a request that empties the hero's slot. After an equip,
 * a sort change or a removal, the screen clears the selection and rebuilds the list and the scroll
 * from the saved sort settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Lambda.UGUILibrary;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Lambda.Net;
using System.Linq;
using UnityEngine.EventSystems;

namespace Lambda
{
    public class UIEquipmentSelect : UIPopupBase
    {
        public const string Prefab_Path_EquipmentSelect = "Prefabs/UI/Hero/EquipmentSelect";

        [Header("Set Obj")]
        [SerializeField]
        private Toggle _sortToggle;
        [SerializeField]
        private GameObject _descObj;
        [SerializeField]
        private InfiniteScroll _infiniteScroll;
        [SerializeField]
        private ItemControllerLimited _itemControllerLimited;
        [SerializeField]
        private ScrollRect _scrollRect;
        [SerializeField]
        private CustomButton _sortBtn;
        [SerializeField]
        private TextMeshProUGUI _sortText;
        [SerializeField]
        private CustomButton _decideBtn;
        [SerializeField]
        private TextMeshProUGUI _decideBtnText;
        [SerializeField]
        private GameObject _equipmentUpperLimitPosition;
        /// <summary>
        /// Created in code in Awake and parented under _equipmentUpperLimitPosition. It is
        /// refreshed after a successful removal.
        /// </summary>
        private UpperLimitViewer _equipmentUpperLimitViewer;

        [SerializeField]
        private EquipmentPreview _equipmentPreview;

        private List<EquipItemInfo> _userEquipItemList;
        /// <summary>
        /// Rebuilt by dataSort. After each build, index 0 is the guid -1 placeholder that
        /// represents removing equipment.
        /// </summary>
        private List<EquipItemInfo> _refineList = new List<EquipItemInfo>();
        /// <summary>
        /// The same entries as _refineList, typed as DataInfoBase for InfiniteScroll.initialize.
        /// </summary>
        private List<DataInfoBase> _baseList = new List<DataInfoBase>();

        #region params


        private EquipItemInfo _selectedEquipment;
        private UserEquipCharacterInfo _selectedChara;

        /// <summary>
        /// Icons per row. It is passed to the scroll and also used to work out the row count.
        /// </summary>
        private const int ROWCOUNT = 4;

        private EQUIPMENTCATEGORY _equipmentCategory;
        #endregion

        /// <summary>
        /// Besides creating the popup, this sets the page title shown for this screen.
        /// </summary>
        public static UIEquipmentSelect create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            UIEquipmentSelect equipmentSelect = UIPopupBase.CreatePopup<UIEquipmentSelect>(Prefab_Path_EquipmentSelect, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
            equipmentSelect.isAutoDestroy = true;

            equipmentSelect.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

            UIPageTitleUtility.setPage("装備選択", "武将の装備の選択");

            return equipmentSelect;
        }

        private void Awake()
        {
            UserSortInfo.SortCondition cond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.equipmentSelect);
            // The toggle starts from the saved ascending flag for this scene.
            _sortToggle.isOn = cond.isAsc;
            // Saves the new flag, rebuilds the sorted list, and clears the existing columns before
            // scrollInit lays them out again.
            _sortToggle.onValueChanged.AddListener(isAsc =>
             {
                 GameManager.getInstance.user.userSortInfo.SetIsASC(UserSortInfo.SORT_SCENE.equipmentSelect, isAsc);
                 dataSort();
                 _infiniteScroll.OnDestroyColumn();
                 scrollInit();
             });

            // Opens the confirmation dialog for the current selection. This button is enabled only
            // while _selectedEquipment is non-null. The refresh callback runs after a successful
            // equip.
            _decideBtn.onClick.AddListener(() => 
            {

                GameObject superParentObj = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();

                UIEquipDialog dialog = UIEquipDialog.create(superParentObj.transform, Vector3.zero, siblingIndex: 0, autoSetSiblingIndex: true, setParentLayer: false);
                dialog.initialize(_equipmentCategory, _selectedChara, _selectedEquipment ,() =>
                    {
                        initInfo();
                        _infiniteScroll.OnDestroyColumn();
                        dataSort();
                        scrollInit();
                    });
            });

            // Opens the sort popup and passes the sort types and job types it offers. When the
            // popup reports a change, this screen refreshes the same way as after an equip.
            _sortBtn.onClick.AddListener(() =>
            {
                GameObject superParentObj = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
                UISortPopUp sortPopup = UISortPopUp.create(superParentObj.transform, Vector3.zero, siblingIndex: 0, autoSetSiblingIndex: true, setParentLayer: false);
                sortPopup.initialize("装備ソート", UserSortInfo.SORT_SCENE.equipmentSelect
                    , () =>
                    {
                        initInfo();
                        _infiniteScroll.OnDestroyColumn();
                        dataSort();
                        scrollInit();
                    },
                    UISortUtility.decimateEquipmentSortTypeList,
                    UISortUtility.decimateJobTypeList);
            });

            // The viewer is placed at the local origin of its holder object.
            _equipmentUpperLimitViewer = UpperLimitViewer.create(UpperLimitViewer.UpperLimitType.Equipment);
            _equipmentUpperLimitViewer.transform.SetParent(_equipmentUpperLimitPosition.transform, false);
            _equipmentUpperLimitViewer.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        /// <summary>
        /// Clears the selection, the preview and the decide button. setEquipmentIcon and onUpdate
        /// read _selectedEquipment, so icons built afterwards show no selection.
        /// </summary>
        private void initInfo()
        {
            _selectedEquipment = null;
            _equipmentPreview.initPreview();
            setBtnState(_decideBtn, _decideBtnText, false);
        }

        /// <summary>
        /// The decide button is enabled exactly when an item is selected.
        /// </summary>
        private void updateInfo()
        {
            HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(_selectedChara.guid);
            _equipmentPreview.updatePreview(hero, _selectedEquipment);
            setBtnState(_decideBtn, _decideBtnText, _selectedEquipment != null ? true : false);
        }

        /// <summary>
        /// Must be called after create. initInfo runs before dataSort and scrollInit so the first
        /// build has no selection.
        /// </summary>
        public void initialize(EQUIPMENTCATEGORY equipmentcategory, UserEquipCharacterInfo selectedChara)
        {
            _selectedChara = selectedChara;
            _equipmentCategory = equipmentcategory;

            setBtnState(_decideBtn, _decideBtnText, false);
            initInfo();
            dataSort();
            scrollInit();
        }

        private void setBtnState(CustomButton btn, TextMeshProUGUI btnText, bool isActive)
        {
            btn.interactable = isActive;
            btnText.color = isActive ? new Color32(255, 247, 205, 255) : new Color32(200, 200, 200, 128);
        }

        /// <summary>
        /// Reads the saved condition and then filters and sorts the result of Util.Clone, not the
        /// user's list itself. The placeholder is inserted after sorting so it stays first whatever
        /// the order.
        /// </summary>
        private void dataSort()
        {
            UserSortInfo.SortCondition cond = GameManager.getInstance.user.userSortInfo.GetSortCondition(UserSortInfo.SORT_SCENE.equipmentSelect);

            _refineList.Clear();

            var clone = new EquipItemInfo();
            clone.guid = -1;

            var equipmentList = GameManager.getInstance.user.userItemInfo.equipmentList;

            _refineList = Util.Clone(equipmentList);
            _refineList = UISortUtility.refineEquipment(_refineList, cond);
            _refineList = UISortUtility.sortEquipment(_refineList, cond.sortType, cond.isAsc);

            _refineList.Insert(0, clone);

            // The toggle graphic and the description object are shown only when the order is
            // descending.
            _sortToggle.targetGraphic.enabled = !cond.isAsc;
            _descObj.SetActive(!cond.isAsc);
            _sortText.text = UISortUtility.sortTypeDic[cond.sortType];
        }

        private void scrollInit()
        {
            _baseList.Clear();

            for (int i = 0; i < _refineList.Count; i++)
            {
                _baseList.Add(_refineList[i]);
            }

            // Rounds up to whole rows, with at least one row. For example, 9 entries give 9 / 4 =
            // 2 with remainder 1, so 3 rows.
            int rowCount = _refineList.Count / ROWCOUNT;

            if (_refineList.Count % ROWCOUNT != 0)
            {
                rowCount++;
            }

            if(rowCount == 0)
            {
                rowCount = 1;
            }
            _itemControllerLimited.setMax(rowCount);

            string iconPath = "Prefabs/UI/UIItem/EquipmentIcon";
            // The icon prefab is loaded on every rebuild.
            var prefab = (GameObject)LoadManager.load(iconPath);

            _infiniteScroll.initialize(prefab.GetComponent<UIBaseInfo>(), _baseList, ROWCOUNT, setInit_func:setEquipmentIconInit);
            // A vertical normalized position of 1 scrolls the list back to the top.
            _scrollRect.verticalNormalizedPosition = 1;
        }

        /// <summary>
        /// Attaches this screen's handlers to each icon the scroll creates: click, content fill and
        /// state change.
        /// </summary>
        private void setEquipmentIconInit(UIBaseInfo icon)
        {
            UIEquipmentIcon icon_obj = icon as UIEquipmentIcon;
            icon_obj.setOnClick(onClickIcon);
            icon_obj.setInitIconAction(setEquipmentIcon);
            icon_obj.setStateChangeAction(onUpdate);
        }

        /// <summary>
        /// Returns the id currently in the hero's slot for the category, and 0 for an empty slot or
        /// an unlisted category.
        /// </summary>
        private long getHeroEquipID()
        {
            HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(_selectedChara.guid);

            switch (_equipmentCategory)
            {
                case EQUIPMENTCATEGORY.WEAPON:
                    return hero.equipWeaponID;
                case EQUIPMENTCATEGORY.PROTECTOR:
                    return hero.equipArmorID;
                case EQUIPMENTCATEGORY.ACCESSORY:
                    return hero.equipAccessoryID;
                default:
                    return 0;
            }
            
        }

        /// <summary>
        /// Locks the header, footer and back button until the user closes the result dialog. The
        /// local slot is zeroed only when the success dialog is closed, and then the list, the
        /// scroll and the limit viewer are refreshed.
        /// </summary>
        IEnumerator startRemoveEquipment()
        {
            UIManager ui = GameManager.getInstance.UI;

            ui.setInteractableCommonHeader(false);
            ui.setInteractiveMypageFooter(false);
            ui.setInteractableBackButton(false);

            UnityAction<APIResult> _finishCallback = (APIResult _result) =>
            {
                HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(_selectedChara.guid);
                ui = GameManager.getInstance.UI;

                if (_result.isError)
                {

                    DialogUtility.ShowCommonDialog("エラー", "装備を外せませんでした", "閉じる", () => 
                    {

                        ui.setInteractableCommonHeader(true);
                        ui.setInteractiveMypageFooter(true);
                        ui.setInteractableBackButton(true);

                    }, DialogCommon.Style.Mini);
                }
                else
                {
                    DialogUtility.ShowCommonDialog("装備変更", "装備を変更しました", "閉じる", ()=> 
                    {

                        switch (_equipmentCategory)
                        {
                            case EQUIPMENTCATEGORY.WEAPON:
                                hero.equipWeaponID = 0;
                                break;
                            case EQUIPMENTCATEGORY.PROTECTOR:
                                hero.equipArmorID = 0;
                                break;
                            case EQUIPMENTCATEGORY.ACCESSORY:
                                hero.equipAccessoryID = 0;
                                break;
                        }

                        initInfo();
                        _infiniteScroll.OnDestroyColumn();
                        dataSort();
                        scrollInit();

                        _equipmentUpperLimitViewer.update();

                        ui.setInteractableCommonHeader(true);
                        ui.setInteractiveMypageFooter(true);
                        ui.setInteractableBackButton(true);

                    }, DialogCommon.Style.Mini);
                }
            };

            // The current slot id is read when the request is made and sent with false as the last
            // argument, the form used for removal.
            yield return APICall.EquipItem(_finishCallback, _selectedChara.guid, getHeroEquipID(), false);

        }

        /// <summary>
        /// The placeholder (guid -1) clears the selection and asks for confirmation. Any other icon
        /// becomes the selection and updates the preview. UpdateColumn runs in both cases so the
        /// visible icons are refreshed.
        /// </summary>
        private void onClickIcon(UIBaseInfo icon)
        {
            UIEquipmentIcon data = icon as UIEquipmentIcon;
            EquipItemInfo select = data.equipmentData as EquipItemInfo;

            if (select.guid == -1)
            {
                initInfo();
                UIManager ui = GameManager.getInstance.UI;
                DialogUtility.ShowCommonDialog("装備", "装備をはずします。よろしいですか", "はい", (obj) =>
                {
                    // The navigation is re-enabled before the coroutine starts, and
                    // startRemoveEquipment locks it again before its first yield, so it stays
                    // locked during the request.
                    ui.setInteractableCommonHeader(true);
                    ui.setInteractiveMypageFooter(true);
                    ui.setInteractableBackButton(true);

                    StartCoroutine(startRemoveEquipment());

                }, "やめる", (obj) =>
                {
                    ui.setInteractableCommonHeader(true);
                    ui.setInteractiveMypageFooter(true);
                    ui.setInteractableBackButton(true);

                }, DialogCommon.Style.Mini);
                

                // ShowCommonDialog returns at once, so these lines lock navigation while the
                // confirmation is open. Both choices unlock it.
                ui.setInteractableCommonHeader(false);
                ui.setInteractiveMypageFooter(false);
                ui.setInteractableBackButton(false);
            }
            else
            {
                _selectedEquipment = select;
                updateInfo();
            }
            _infiniteScroll.UpdateColumn();
        }

        /// <summary>
        /// Fills an icon for one entry and re-reads the hero on each call. The mask and mark depend
        /// on that hero and the category. The bonus mark is always hidden, and the selected marker
        /// is updated only when something is selected.
        /// </summary>
        private void setEquipmentIcon(UIBaseInfo icon, DataInfoBase data)
        {
            HeroInfo hero = GameManager.getInstance.user.userHeroInfo.getHero(_selectedChara.guid);

            UIEquipmentIcon data_obj = icon as UIEquipmentIcon;
            data_obj.equipmentData = data;

            long equipID= (data as EquipItemInfo).guid;

            data_obj.iconSetting(equipID);
            data_obj.setMask(hero, _equipmentCategory);
            data_obj.setEmark(hero, _equipmentCategory);
            data_obj.dispbonusMark(false);

            if (_selectedEquipment != null)
            {
                data_obj.dispSelectedObj(_selectedEquipment);
            }
        }

        /// <summary>
        /// Redraws the selected marker against the current selection, which is null after initInfo.
        /// </summary>
        private void onUpdate(UIBaseInfo icon)
        {
            UIEquipmentIcon data_obj = icon as UIEquipmentIcon;
            data_obj.dispSelectedObj(_selectedEquipment);
        }

    }
}
