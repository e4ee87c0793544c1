/*
 * A popup for choosing one sort type and several filters for hero or equipment lists. initialize
 * clones the user's stored sort condition for a scene and builds either the hero view (sort, job
 * type, region, sex) or the equipment view (sort, equipment category, job type). Each filter group
 * has an "all" toggle plus one toggle per value. Toggling a value adds or removes it in a selected
 * list that is the clone's own list. The decide button writes the sort type and the filters back
 * into userSortInfo, invokes the update action and closes; cancel closes without writing.
 * initialize must run before any builder, since the builders read _sortCond.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using TMPro;

using UIPopupBase = Lambda.UGUILibrary.UIPopupBase;


namespace Lambda {
    public class UISortPopUp: BGManagedPopup {
        #region Inspector protected member parameters
        [Header("<Button>")]
        [SerializeField]
        private CustomButton _cancelButton;
        [SerializeField]
        private CustomButton _decideButton;

        [Space(3)]
        [Header("<Button Obj>")]
        [SerializeField]
        private GameObject _sortToggleButtonObj;
        [SerializeField]
        private GameObject _jobTypeButtonObj;
        [SerializeField]
        private GameObject _generalButtonObj;

        [Space(3)]
        [SerializeField]
        private GameObject _heroRefineScrollView;
        [SerializeField]
        private GameObject _equipmentRefineScrollView;

        [SerializeField]
        private GameObject _heroJobTypeContent;
        [SerializeField]
        private GameObject _regionContent;
        [SerializeField]
        private GameObject _sexContent;

        [SerializeField]
        private GameObject _equipmentJobTypeContent;
        [SerializeField]
        private GameObject _equipmentCategoryContent;

        [SerializeField]
        private GameObject _sortTypeContent;

        [SerializeField]
        private TextMeshProUGUI _title;
        #endregion

        #region private member parameters
        /// <summary>
        /// Prefab loaded by create.
        /// </summary>
        public const string Prefab_Path_SortPopUp = "Prefabs/UI/UIItem/UISortPopUp";

        /// <summary>
        /// Button tables are keyed by value. Dictionary.Add throws on a duplicate key, so each
        /// group builder may run only once per popup.
        /// </summary>
        private Dictionary<JOBTYPE, UISortPopUpButton> _jobTypeFilterButtonTable = new Dictionary<JOBTYPE, UISortPopUpButton>();
        private Dictionary<AREAID, UISortPopUpButton> _localIdFilterButtonTable = new Dictionary<AREAID, UISortPopUpButton>();
        private Dictionary<HEROSEXTYPE, UISortPopUpButton> _heroSexTypeFilterButtonTable = new Dictionary<HEROSEXTYPE, UISortPopUpButton>();
        private Dictionary<EQUIPMENTCATEGORY, UISortPopUpButton> _equipmentCategoryTypeFilterButtonTable = new Dictionary<EQUIPMENTCATEGORY, UISortPopUpButton>();

        /// <summary>
        /// Sort buttons are keyed by display name, and that name is also what the radio logic
        /// compares.
        /// </summary>
        private Dictionary<string, UISortPopUpButton> _sortButtonTable = new Dictionary<string, UISortPopUpButton>();

        private UserSortInfo.SORT_SCENE _sortScene;
        /// <summary>
        /// A clone of the stored condition. Toggles edit its lists directly, and nothing reaches
        /// userSortInfo until decide is pressed.
        /// </summary>
        private UserSortInfo.SortCondition _sortCond;

        private List<JOBTYPE> _selectedJobTypeList;          //絞り込み属性選択リスト
        private List<string> _selectedElementTypeList;           //絞り込み属性選択リスト
        private List<AREAID> _selectedLocalIdList;               //絞り込み地域選択リスト
        private List<HEROSEXTYPE> _selectedHeroSexTypeList;      //絞り込み性別選択リスト
        private List<int> _selectedHeroRarityList;               //絞り込みレア度選択リスト
        private List<UIMenuCharaDictionaryController.CHARASTATE> _selectedHeroGetTypeList; //絞り込み入手経路選択リスト
        private List<EQUIPMENTCATEGORY> _selectedEquipmentRefineTypeList;                 //絞り込み装備種類選択リスト

        private SORTTYPE _selectedSortType;                      //ソートタイプ選択リスト

        //update時のイベント
        private Action update;
        #endregion

        #region Constructor Public method.
        /// <summary>
        /// isAutoDestroy is set on every instance. A sizeDelta of zero makes the rect match its
        /// anchor rectangle.
        /// </summary>
        public static UISortPopUp create(Transform popupParent, Vector3 localPos = default, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false) {
            UISortPopUp p = UIPopupBase.CreatePopup<UISortPopUp>(Prefab_Path_SortPopUp, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
            p.isAutoDestroy = true;
            p.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
            return p;
        }

        private void Awake() {
            // Cancel only closes. The cloned condition is dropped, so the stored settings stay as
            // they were.
            _cancelButton.onClick.AddListener(() => OnClose(null));
            _decideButton.onClick.AddListener(() => {
                // Saving comes before update is invoked, so the update handler reads the new
                // settings. Closing happens last.
                saveSortType();
                saveFilter();
                update?.Invoke();
                OnClose(null);
            });
        }
        #endregion

        #region private method.
        //ソートボタン作成
        public void createSortButton(string buttonName, SORTTYPE sortType) {
            var button = UISortPopUpButton.createButton(_sortTypeContent, _sortToggleButtonObj);
            // The starting isOn is set before the listener is attached, so initialization fires no
            // handler.
            button.initialize(buttonName, sortType, _selectedSortType);
            _sortButtonTable.Add(buttonName, button);

            // Makes the sort toggles act as radio buttons. For example, with A on and B clicked, B
            // records its type and turns A off. A's handler then finds B still on and does
            // nothing. Turning off the only lit toggle forces it back on.
            button.toggle.onValueChanged.AddListener((isOn) => {
                if (_sortButtonTable.Count != 0) {
                    if (isOn) {
                        _selectedSortType = sortType;
                        foreach (var pair in _sortButtonTable) {
                            if (pair.Key != button.buttonName.text) {
                                pair.Value.toggle.isOn = false;
                            }
                        }
                    } else {
                        if (_sortButtonTable.Where(n => n.Value.toggle.isOn).Count() <= 0) {
                            button.toggle.isOn = true;
                        }
                    }
                }
            });
        }


        //全てボタンのisOn変更
        private void changeIsOnForAllButton(UISortPopUpButton allButton, bool isOn) {
            allButton.toggle.isOn = isOn;
        }


        //全てボタン作成
        private UISortPopUpButton createAllButton<T>(GameObject content, GameObject buttonObj, List<T> selectedList, Dictionary<T, UISortPopUpButton> buttonTable) {
            // The all toggle starts on only when the selected list is empty. It is not stored in
            // buttonTable.
            var allButton = UISortPopUpButton.createButton(content, buttonObj);
            allButton.initialize(selectedList);

            allButton.toggle.onValueChanged.AddListener((isOn) => {
                // Turning "all" on switches off every value toggle. Their handlers remove each
                // value, which leaves the selected list empty.
                if (isOn) {
                    foreach (var pair in buttonTable) {
                        pair.Value.toggle.isOn = false;
                    }
                }
            });
            return allButton;
        }


        //属性ボタン作成
        public void createJobTypeButton(JOBTYPE jobType, GameObject content, Action<bool> changeIsOnForAllButton) {
            var jobTypeButton = UISortPopUpButton.createButton(content, _jobTypeButtonObj);
            // The icon and starting state come from the job type. Because the state is set before
            // the listener exists, existing entries are not added twice.
            jobTypeButton.initialize(jobType, _selectedJobTypeList);
            _jobTypeFilterButtonTable.Add(jobType, jobTypeButton);

            jobTypeButton.toggle.onValueChanged.AddListener((isOn) => {
                // Choosing a value turns "all" off. Removing the last one turns "all" back on, and
                // its handler then switches off value toggles that are already off.
                if (isOn) {
                    _selectedJobTypeList.Add(jobType);
                    changeIsOnForAllButton?.Invoke(false);
                } else {
                    _selectedJobTypeList.Remove(jobType);
                    if (_selectedJobTypeList.Count == 0) {
                        changeIsOnForAllButton?.Invoke(true);
                    }
                }
            });
        }


        //汎用ボタン作成
        public void createGeneralButton<T>(string name, GameObject parent, T element, List<T> refineList, Dictionary<T, UISortPopUpButton> buttonTable, Action<bool> changeIsOnForAllButton) {
            var button = UISortPopUpButton.createButton(parent, _generalButtonObj);
            // Same pattern as the job type buttons, with a text label and a caller-supplied list
            // and table. The listener edits refineList in place.
            button.initialize(name, element, refineList);
            buttonTable.Add(element, button);

            button.toggle.onValueChanged.AddListener((isOn) => {
                if (isOn) {
                    refineList.Add(element);
                    changeIsOnForAllButton?.Invoke(false);
                } else {
                    refineList.Remove(element);
                    if (refineList.Count == 0) {
                        changeIsOnForAllButton?.Invoke(true);
                    }
                }
            });
        }


        //ビューセット
        private void setScrollView(bool isHero) {
            // Exactly one of the two filter scroll views is active.
            _heroRefineScrollView.SetActive(isHero);
            _equipmentRefineScrollView.SetActive(!isHero);
        }


        //ソートポップアップビュー作成
        public void createHeroSortPopupView(List<SORTTYPE> ExclusionSortTypeList = null, List<JOBTYPE> ExclusionJobTypeList = null) {
            setScrollView(true);
            _heroRefineScrollView.SetActive(true);
            _equipmentRefineScrollView.SetActive(false);

            // The sort buttons always come first, then the hero filter groups.
            createSortButton(ExclusionSortTypeList);
            createJobTypeButton(_heroJobTypeContent, ExclusionJobTypeList);
            createRegionButton();
            createSexButton();
        }

        public void createEquipmentSortPopupView(List<SORTTYPE> ExclusionSortTypeList = null, List<JOBTYPE> ExclusionJobTypeList = null) {
            setScrollView(false);

            // Equipment view: sort buttons, then category, then job type under the equipment job
            // type content.
            createSortButton(ExclusionSortTypeList);
            createEquipmentCategoryButton();
            createJobTypeButton(_equipmentJobTypeContent, ExclusionJobTypeList);
        }

        //ソートボタン作成
        private void createSortButton(List<SORTTYPE> ExclusionSortTypeList = null) {
            // Taken from the clone, so the button matching the stored sort type starts on.
            _selectedSortType = _sortCond.sortType;

            // Walks every sort type with its display name and skips any listed in the exclusion
            // list.
            foreach (var pair in UISortUtility.sortTypeDic) {
                if (ExclusionSortTypeList != null) {
                    if (ExclusionSortTypeList.Any(n => n == pair.Key)) {
                        continue;
                    }
                }
                createSortButton(pair.Value, pair.Key);
            }
        }


        //属性ボタン作成
        private void createJobTypeButton(GameObject content, List<JOBTYPE> ExclusionJobTypeList = null) {
            // Holds the same list object as the clone, not a copy.
            _selectedJobTypeList = _sortCond.jobTypeFilter;
            //全てボタン作成
            var allButton = createAllButton(content, _jobTypeButtonObj, _selectedJobTypeList, _jobTypeFilterButtonTable);

            //各種ボタン作成            
            foreach (var jobType in UISortUtility.jobTypeList) {
                if (ExclusionJobTypeList != null) {
                    if (ExclusionJobTypeList.Any(n => n == jobType)) {
                        continue;
                    }
                }

                // Each value button's callback holds its own group's all toggle.
                createJobTypeButton(jobType, content, (isOn) => changeIsOnForAllButton(allButton, isOn));
            }
        }


        //地域ボタン作成
        private void createRegionButton() {
            // The region list aliases the clone's list, and AREAID.NONE gets no button.
            _selectedLocalIdList = _sortCond.heroLocalityIdFilter;
            //全てボタン作成
            var allButton = createAllButton(_regionContent, _generalButtonObj, _selectedLocalIdList, _localIdFilterButtonTable);

            //各種ボタン作成            
            foreach (var pair in LambdaCommon.dicAreaName) {
                if (pair.Key == AREAID.NONE) {
                    continue;
                }

                createGeneralButton(pair.Value, _regionContent, pair.Key, _selectedLocalIdList, _localIdFilterButtonTable, (isOn) => changeIsOnForAllButton(allButton, isOn));
            }
        }


        //性別ボタン作成
        private void createSexButton() {
            // Sex filter: one button per entry in sexTypeDic, bound to the clone's list.
            _selectedHeroSexTypeList = _sortCond.heroSexTypeFilter;
            //全てボタン作成
            var allButton = createAllButton(_sexContent, _generalButtonObj, _selectedHeroSexTypeList, _heroSexTypeFilterButtonTable);

            //各種ボタン作成            
            foreach (var pair in UISortUtility.sexTypeDic) {
                createGeneralButton(pair.Value, _sexContent, pair.Key, _selectedHeroSexTypeList, _heroSexTypeFilterButtonTable, (isOn) => changeIsOnForAllButton(allButton, isOn));
            }
        }


        //装備区分ボタン作成
        private void createEquipmentCategoryButton() {
            // Equipment category filter, built the same way from equipmentTypeDic.
            _selectedEquipmentRefineTypeList = _sortCond.equipmentCategoryFilter;
            //全てボタン作成
            var allButton = createAllButton(_equipmentCategoryContent, _generalButtonObj, _selectedEquipmentRefineTypeList, _equipmentCategoryTypeFilterButtonTable);

            //各種ボタン作成            
            foreach (var pair in UISortUtility.equipmentTypeDic) {
                createGeneralButton(pair.Value, _equipmentCategoryContent, pair.Key, _selectedEquipmentRefineTypeList, _equipmentCategoryTypeFilterButtonTable, (isOn) => changeIsOnForAllButton(allButton, isOn));
            }
        }
        #endregion

        #region other public method.
        public void initialize(string title, UserSortInfo.SORT_SCENE sortScene, Action update, List<SORTTYPE> ExclusionSortTypeList = null, List<JOBTYPE> ExclusionJobTypeList = null) {
            _title.text = title;
            _sortScene = sortScene;
            // Cloning keeps cancel and closing from changing the stored condition. A scene outside
            // both case groups builds no buttons.
            _sortCond = Util.Clone(GameManager.getInstance.user.userSortInfo.GetSortCondition(sortScene));
            this.update = update;
            switch (sortScene) {
                case UserSortInfo.SORT_SCENE.hero:
                case UserSortInfo.SORT_SCENE.heroDictionary:
                case UserSortInfo.SORT_SCENE.soul:
                case UserSortInfo.SORT_SCENE.deckedit:
                case UserSortInfo.SORT_SCENE.training:
                    createHeroSortPopupView(ExclusionSortTypeList, ExclusionJobTypeList);
                    break;
                case UserSortInfo.SORT_SCENE.equipmentSelect:
                case UserSortInfo.SORT_SCENE.equipmentList:
                case UserSortInfo.SORT_SCENE.userEquipment:
                case UserSortInfo.SORT_SCENE.decompose:
                    createEquipmentSortPopupView(ExclusionSortTypeList, ExclusionJobTypeList);
                    break;
            }
        }
        #endregion

        private void saveSortType() {
            // All is true on an empty table, so if every sort type was excluded, RARITY is saved.
            if (_sortButtonTable.All(n => !n.Value.toggle.isOn)) {
                _selectedSortType = SORTTYPE.RARITY;
            }

            UserSortInfo t_data = GameManager.getInstance.user.userSortInfo;
            t_data.SetSortType(_sortScene, _selectedSortType);
        }

        private void saveFilter() {
            UserSortInfo t_data = GameManager.getInstance.user.userSortInfo;

            // Hero scenes save job type, region and sex. Equipment scenes save category and job
            // type, matching the groups built for each view.
            switch (_sortScene) {
                case UserSortInfo.SORT_SCENE.hero:
                case UserSortInfo.SORT_SCENE.heroDictionary:
                case UserSortInfo.SORT_SCENE.soul:
                case UserSortInfo.SORT_SCENE.deckedit:
                case UserSortInfo.SORT_SCENE.training:
                    t_data.SetJobTypeFilter(_sortScene, _selectedJobTypeList);
                    t_data.SetHeroLocalityIdFilter(_sortScene, _selectedLocalIdList);
                    t_data.SetHeroSexTypeFilter(_sortScene, _selectedHeroSexTypeList);
                    break;
                case UserSortInfo.SORT_SCENE.equipmentSelect:
                case UserSortInfo.SORT_SCENE.equipmentList:
                case UserSortInfo.SORT_SCENE.userEquipment:
                case UserSortInfo.SORT_SCENE.decompose:
                    t_data.SetEquipmentCategoryFilter(_sortScene, _selectedEquipmentRefineTypeList);
                    t_data.SetJobTypeFilter(_sortScene, _selectedJobTypeList);
                    break;
            }
        }
    }
}
