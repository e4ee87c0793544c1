/*
 * Drives the right-hand detail panel and the controls of the owned-warlord list screen: the
 * selected warlord's cut-in icon, status viewer, lock buttons, info and training buttons,
 * equipment shortcuts, sort controls, bulk-sale controls and the scroll position of the list.
 * Other code calls its public methods to push state in, and reads the serialized widgets through
 * the public properties to attach listeners. Selecting a warlord goes through
 * setSelectedCharaInfo, and clearing the selection goes through initSelectedCharaInfo. Both share
 * _iconRequestId, so an icon load that finishes after the selection has changed is dropped.
 */
using Lambda;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    /// <summary>
    /// Keeps no selection data of its own beyond the pending icon request number and a saved scroll
    /// position; callers pass the selected records in on every refresh.
    /// </summary>
    public class UIHeroListView : MonoBehaviour
    {
        [Header("Set Obj")]

        /// <summary>
        /// アイコンイメージ
        /// </summary>
        [SerializeField]
        private Image _selectedCharaIcon = default(Image);

        /// <summary>
        /// ステータス情報
        /// </summary>
        [SerializeField]
        private UIHeroInfomationsViewer _infomationViewer;

        /// <summary>
        /// 保護ボタン(キャラ保護ステータス(OFF))
        /// </summary>
        [SerializeField]
        private CustomButton _lockButton_off;

        /// <summary>
        /// ロック外しボタン(キャラ保護ステータス(ON))
        /// </summary>
        [SerializeField]
        private CustomButton _lockButton_on;

        /// <summary>
        /// キャラステータスボタン
        /// </summary>
        [SerializeField]
        private CustomButton _charaInfomationButton;

        /// <summary>
        /// キャラステータスボタンテキスト
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _charaInfoButtonText;

        /// <summary>
        /// トレーニングボタン
        /// </summary>
        [SerializeField]
        private CustomButton _trainingButton;

        /// <summary>
        /// トレーニングボタンテキスト
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _trainingButtonText;


        /// <summary>
        /// ソート切替ボタン
        /// </summary>
        [SerializeField]
        private Toggle _sortToggle;

        /// <summary>
        /// 降順　テキスト
        /// </summary>
        [SerializeField] GameObject _descTextObj;

        /// <summary>
        /// ソート条件変更
        /// </summary>
        [SerializeField]
        private CustomButton _sortButton;

        /// <summary>
        /// ソート条件テキスト
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _sortText;

        /// <summary>
        /// 複数売却 選択ボタン
        /// </summary>
        [SerializeField]
        private GameObject _multipleSelectBtnObj;

        /// <summary>
        /// 一括売却 選択ボタン
        /// </summary>
        [SerializeField]
        private GameObject _releaceSelectBtnObj;

        /// <summary>
        /// 複数売却項目 操作ボタン
        /// </summary>
        [SerializeField] CustomButton _multipleSelectBtn;

        /// <summary>
        ///  一括売却項目 操作ボタン
        /// </summary>
        [SerializeField] CustomButton _releaceBulkBtn;

        /// <summary>
        /// Label of the bulk-sale button; changeStateReleaceBulkBtn recolours it together with the
        /// button's interactable state.
        /// </summary>
        [SerializeField]TextMeshProUGUI _releaceBulkBtnText;

        /// <summary>
        /// 一括売却項目 売却金額テキスト
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _sumMoneyText;

        /// <summary>
        /// 所持武将数
        /// </summary>
        [SerializeField]
        private GameObject _heroUpperLimitViewerPosition;
        
        /// <summary>
        /// UIUpperLimitViewer取得するためのプロパティ
        /// </summary>
        public GameObject heroUpperLimitViewerPosition
        {
            // Read-only, so callers can place the warlord upper-limit display under this object
            // but cannot swap the anchor.
            get { return _heroUpperLimitViewerPosition; }
        }

        [Header("ScrollObj")]

        [SerializeField]
        private InfiniteScroll _infiniteScroll;

        [SerializeField]
        private ItemControllerLimited _itemControllerLimited;

        [SerializeField]
        private ScrollRect _scrollRect;

        /// <summary>
        /// Scroll offset saved by setScrollPosition and written back by updateScrollposition, so
        /// the list can be rebuilt without jumping to the top.
        /// </summary>
        private float _nowVerticalNormalizedPosition;

        /// <summary>
        /// Rises on every selection and on every clear; an icon-load callback compares its captured
        /// copy with this value and ignores itself when they differ.
        /// </summary>
        private int _iconRequestId;

        /// <summary>
        /// Label colours for enabled and disabled buttons; the disabled one also has alpha 128, so
        /// the text appears half transparent.
        /// </summary>
        private Color32 _activeColor = new Color32(255, 247, 205, 255);
        private Color32 _inActiveColor = new Color32(200, 200, 200, 128);


        private const int MAXCOST = 5;
        private const string RELEACEDESC = "売却する武将を選択してください";

        private const string CHECKDESC = "確認する武将を選択してください";
        public CustomButton lockButton_off
        {
            set { _lockButton_off = value; }
            get { return _lockButton_off; }
        }

        public CustomButton lockButton_on
        {
            set { _lockButton_on = value; }
            get { return _lockButton_on; }
        }

        public CustomButton charaInfomationButton
        {
            set { _charaInfomationButton = value; }
            get { return _charaInfomationButton; }
        }

        public CustomButton trainingButton
        {
            set { _trainingButton = value; }
            get { return _trainingButton; }
        }

        public Toggle sortToggle
        {
            set { _sortToggle = value; }
            get { return _sortToggle; }
        }

        public GameObject descTextObj
        {
            set { _descTextObj = value; }
            get { return _descTextObj; }
        }

        public CustomButton sortButton
        {
            set { _sortButton = value; }
            get { return _sortButton; }
        }

        public TextMeshProUGUI sortText
        {
            set { _sortText = value; }
            get { return _sortText; }
        }

        public GameObject multipleSelectBtnObj
        {
            set { _multipleSelectBtnObj = value; }
            get { return _multipleSelectBtnObj; }
        }

        public GameObject releaceSelectBtnObj
        {
            set { _releaceSelectBtnObj = value; }
            get { return _releaceSelectBtnObj; }
        }

        public CustomButton multipleSelectBtn
        {
            set { _multipleSelectBtn = value; }
            get { return _multipleSelectBtn; }
        }

        public CustomButton releaceBulkBtn
        {
            set { _releaceBulkBtn = value; }
            get { return _releaceBulkBtn; }
        }

        public InfiniteScroll infiniteScroll
        {
            set { _infiniteScroll = value; }
            get { return _infiniteScroll; }
        }

        public ItemControllerLimited itemControllerLimited
        {
            set { _itemControllerLimited = value; }
            get { return _itemControllerLimited; }
        }
        /// <summary>
        /// ソートUIの初期化
        /// </summary>
        public void initSortUI(UserSortInfo.SortCondition sortCond)
        {
            // Refreshes the sort label first, then sets the toggle to match the ascending flag;
            // the toggle graphic and the descending label are shown only when the order is
            // descending.
            updateSortOrder();
            _sortToggle.isOn                           =  sortCond.isAsc;
            _sortToggle.targetGraphic.enabled          = !sortCond.isAsc;
            _descTextObj.SetActive(!sortCond.isAsc);
        }
        /// <summary>
        /// ソート順更新
        /// </summary>
        public void updateSortOrder()
        {
            // Reads the sort type stored for the hero scene in the user's sort settings and maps
            // it to its display text through UISortUtility.sortTypeDic.
            sortText.text = UISortUtility.sortTypeDic[GameManager.getInstance.user.userSortInfo.GetSortType(UserSortInfo.SORT_SCENE.hero)];
        }

        public void setMoneyText(int sumMoney)
        {
            // The "N0" format adds group separators from the current culture and no decimals, so
            // 12345 is shown as 12,345 with a comma separator.
            _sumMoneyText.text = sumMoney.ToString("N0");
        }

        public void changeStateReleaceBulkBtn(int selectedHeroCount)
        {
            // Any count above zero enables the button and gives it the active colour; zero
            // disables it and greys it out.
            _releaceBulkBtn.interactable = selectedHeroCount > 0 ? true : false;
            _releaceBulkBtnText.color = selectedHeroCount > 0 ? _activeColor : _inActiveColor;
        }

        public void setScrollPosition()
        {
            // Call this before the list is rebuilt, then call updateScrollposition afterwards to
            // return to the same spot.
            _nowVerticalNormalizedPosition = _scrollRect.verticalNormalizedPosition;
        }

        public void initScrollPosition()
        {
            // In a Unity ScrollRect a vertical normalized position of 1 is the top of the content.
            _scrollRect.verticalNormalizedPosition = 1f;
        }

        public void updateScrollposition()
        {
            // Puts back whatever setScrollPosition last saved; before any save the stored value is
            // the float default of 0, which is the bottom of the content.
            _scrollRect.verticalNormalizedPosition = _nowVerticalNormalizedPosition;
        }

        void changeButtonInteractable(CustomButton button, TextMeshProUGUI buttonText, bool isInteractable)
        {
            // Keeps a button's enabled state and its label colour in step, so a disabled button
            // always shows the greyed colour.
            button.interactable = isInteractable;
            buttonText.color = isInteractable ? _activeColor : _inActiveColor;
        }

        public void initSelectedCharaInfo()
        {
            // Neither lock button is visible when nothing is selected, because there is no
            // protection state to show.
            _lockButton_on.gameObject.SetActive(false);
            _lockButton_off.gameObject.SetActive(false);
            _infomationViewer.setUnknown();
            setMoneyText(0);
            // Raising the counter here makes any icon load still pending for a previous selection
            // ignore its result.
            _iconRequestId++;
            var imageBatch = UIResourceStorage.getInstance().getImage("", UIResourceStorage.ImageResourceCategory.CharaCutIn);
            // Binding the equipment icons with null makes openEquipmentUI return straight away, so
            // those icons do nothing with no selection.
            SetEquipIconCallBack(null);
            if (imageBatch != null)
            {
                _selectedCharaIcon.sprite = imageBatch.sprite;
            }

            // The info and training buttons stay disabled until setSelectedCharaInfo enables them
            // again.
            changeButtonInteractable(_charaInfomationButton, _charaInfoButtonText, false);
            changeButtonInteractable(_trainingButton, _trainingButtonText, false);
        }
        public void setSelectedCharaInfo(UserEquipCharacterInfo selectedCharaData, UserEquipCharacterInfo selectCharaData, UIHeroListController.SelectType selectType = UIHeroListController.SelectType.SINGLE)
        {
            var resource = UIResourceStorage.getInstance();
            // The hero record, which gives the protect flag, the awaken flag and the image key, is
            // found through the first argument's guid, while the status viewer shows the second
            // argument.
            var hero = GameManager.getInstance.user.userHeroInfo.getHero(selectedCharaData.guid);

            _infomationViewer.setCharacterInfo(selectCharaData.guid);
       
            // In the KUNREN or HITOJITI job states, or in multiple selection, the equipment icons
            // are turned off; otherwise they open the equipment screen for the second argument.
            if (selectedCharaData.jobType == JOBTYPE.KUNREN || selectedCharaData.jobType == JOBTYPE.HITOJITI || selectType == UIHeroListController.SelectType.MULTIPLE)
            {
                _infomationViewer.equipIcons.SetEnable(false); 
            }
            else
            {
                SetEquipIconCallBack(selectCharaData);
            }

            // Awakened warlords use the awakened cut-in picture.
            var resourceCategory =  hero.isAwaken ? UIResourceStorage.ImageResourceCategory.AwakenCharaCutIn : UIResourceStorage.ImageResourceCategory.CharaCutIn;

            // The callback can fire after another warlord has been selected or after the view is
            // destroyed, so it only sets the sprite if the icon still exists, no later selection
            // has been made, and the two passed records share a character ID.
            var requestId = ++_iconRequestId;
            // getImageWithLoad may return a cached image right away and also runs this delegate
            // once loading ends, when the delegate looks the image up again and applies it if it
            // passes the checks.
            var imageBatch = resource.getImageWithLoad(hero.characterID, resourceCategory, delegate { 
                if(_selectedCharaIcon == null) return;
                if(requestId != _iconRequestId) return;
                if(selectedCharaData.characterId != selectCharaData.characterId) return;
                var t = resource.getImage(hero.characterID, resourceCategory);
                if (t != null)
                {
                    _selectedCharaIcon.sprite = t.sprite;
                }
            });

            // Covers the case where the image is already available, so the icon updates at once
            // without waiting for the callback.
            if (imageBatch != null)
            {
                _selectedCharaIcon.sprite = imageBatch.sprite;
            }
            
            // In multiple selection the lock buttons stay visible but cannot be pressed, so
            // protection cannot be toggled for a multi-pick.
            if (selectType == UIHeroListController.SelectType.MULTIPLE)
            {
                _lockButton_on.interactable = false;
                _lockButton_off.interactable = false;
            }
            else
            {
                _lockButton_on.interactable = true;
                _lockButton_off.interactable = true;
            }

            // Only one lock button is shown at a time: the unlock button when the hero is
            // protected, the protect button when it is not.
            _lockButton_on.gameObject.SetActive(hero.isProtect);
            _lockButton_off.gameObject.SetActive(!hero.isProtect);

            // The status button is usable for any single selection, including KUNREN and HITOJITI
            // warlords.
            changeButtonInteractable(_charaInfomationButton, _charaInfoButtonText, selectType != UIHeroListController.SelectType.MULTIPLE);

            // Training follows the same rule as the equipment icons: it is blocked for KUNREN,
            // HITOJITI and multiple selection.
            var canPush = !(selectedCharaData.jobType == JOBTYPE.KUNREN
                                || selectedCharaData.jobType == JOBTYPE.HITOJITI
                                || selectType == UIHeroListController.SelectType.MULTIPLE);

            changeButtonInteractable(_trainingButton, _trainingButtonText, canPush);
            // Redraws the visible list cells so they reflect the new selection.
            _infiniteScroll.UpdateColumn();
        }

        public void InitEquipIcon()
        {
            // Resets the equipment icon buttons inside the status viewer.
            _infomationViewer.equipIcons.InitEquipIconButton();
        }
        public void SetEquipIconCallBack(UserEquipCharacterInfo selectedChara)
        {
            // Each delegate captures selectedChara, so the weapon, protector and accessory icons
            // all open the equipment screen for the record passed here.
            System.Action action1 = delegate { openEquipmentUI(EQUIPMENTCATEGORY.WEAPON, selectedChara); };
            System.Action action2 = delegate { openEquipmentUI(EQUIPMENTCATEGORY.PROTECTOR, selectedChara); };
            System.Action action3 = delegate { openEquipmentUI(EQUIPMENTCATEGORY.ACCESSORY, selectedChara); };

            // The three actions are passed in weapon, protector, accessory order.
            _infomationViewer.equipIcons.SetEquipIconButtonCallBack(action1, action2, action3);
        }

        private void openEquipmentUI(EQUIPMENTCATEGORY category, UserEquipCharacterInfo selectedChara)
        {
            // A null record comes from initSelectedCharaInfo and means nothing is selected, so no
            // screen is opened.
            if(selectedChara == null)
            {
                return;
            }

            // The equipment selection view is created as a child of this panel at its local
            // origin.
            var view = UIEquipmentSelect.create(this.transform, Vector3.zero);
            view.initialize(category,selectedChara);
            // Pressing back refreshes the panel with the same record passed as both arguments, so
            // it shows any equipment change, and then closes the equipment view.
            GameManager.getInstance.UI.uiBackButton.setBackButtonFunction(delegate {
                setSelectedCharaInfo(selectedChara, selectedChara);
                view.OnClose(null);
                return UIBackButton.FunctionState.Success;
            });
        }
    }
}
