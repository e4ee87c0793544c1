/*
 * Confirmation window for selling one or several equipment items, showing either a single-item
 * panel or a multi-item icon row. After creation, callers fill its texts and images through the
 * public properties and register a sell handler with setOnClickSellBtn. onClickSellBtn passes the
 * window to that handler, and onClickBackBtn only closes it. Both creation routes, the synchronous
 * prefab in createPopup and the base-class loader in loadAndCreatePopup, only choose which panel
 * is visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda
{
    public class SellPopUpWindow : BGManagedPopup
    {
        private const string prefab_path = "Prefabs/UI/BlackSmith/SellPopUpWindow";

        [Header("Set Obj")]
        [SerializeField] GameObject _singleInfo;
        /// <summary>
        /// Only one of the single-item and multi-item panels is active at a time; setContentInfo
        /// switches between them.
        /// </summary>
        [SerializeField] GameObject _multipleInfo;

        [SerializeField] Image _singleItemIcon;
        [SerializeField] TextMeshProUGUI _singleItemName;
        [SerializeField] TextMeshProUGUI _singleItemFlavorText;
        [SerializeField] TextMeshProUGUI _singleItemAbilityText;
        [SerializeField] TextMeshProUGUI _reitetsuAmountText;
        [SerializeField] TextMeshProUGUI _reishiAmountText;
        [SerializeField] TextMeshProUGUI _reijuAmountText;
        [SerializeField] Image[] _itemIndex;
        [SerializeField] CustomButton _sellBtn;
        [SerializeField] CustomButton _backBtn;

        /// <summary>
        /// Icon slots for the multi-item panel, filled by callers through sellMultipleInfoItemIcon.
        /// </summary>
        [SerializeField] Image[] _sellMultipleInfoItemIcon;

        /// <summary>
        /// itemPrice, buyCount and totalPrice are plain stored values; nothing in this class
        /// recalculates totalPrice when the price or count changes.
        /// </summary>
        private int _price;

        public const int MAXCOUNT = 999;

        private UIItemDef.NowScene _nowScene;

        private int _buyCount;

        private int _totalPrice;

        /// <summary>
        /// Sell handler. It receives the window itself so it can read the stored price, count and
        /// fields.
        /// </summary>
        private Action<SellPopUpWindow> _sellItem;

        /// <summary>
        /// Instantiates the prefab immediately and picks the panel; content is filled by the caller
        /// afterwards.
        /// </summary>
        public static SellPopUpWindow createPopup(Transform parent, bool isSingle)
        {
            SellPopUpWindow window = UIPopupBase.CreatePopup<SellPopUpWindow>(prefab_path, parent);
            window.initialize(isSingle);
            return window;
        }

        /// <summary>
        /// Loads through the base-class loader for EquipmentDecomposePopup. The panel is chosen in
        /// the callback before the caller's popupCreateCallback sees the popup.
        /// </summary>
        public static IEnumerator loadAndCreatePopup(Transform parent, bool isSingle, Action<SellPopUpWindow> popupCreateCallback)
        {
            Action<SellPopUpWindow> createCallback = (popup) =>
            {
                popup.initialize(isSingle);

                if (popupCreateCallback != null) popupCreateCallback(popup);
            };

            yield return loadAndCreatePopup<SellPopUpWindow>(
                             PopupType.EquipmentDecomposePopup,
                             parent, 0, Vector3.zero, createCallback);
        }

        #region Property
        public Image singleItemIcon
        {
            get { return _singleItemIcon; }
            set { _singleItemIcon = value; }
        }

        public TextMeshProUGUI singleItemName
        {
            get { return _singleItemName; }
            set { _singleItemName = value; }
        }

        public TextMeshProUGUI singleItemFlavorText
        {
            get { return _singleItemFlavorText; }
            set { _singleItemFlavorText = value; }
        }

        public TextMeshProUGUI singleItemAbilityText
        {
            get { return _singleItemAbilityText; }
            set { _singleItemAbilityText = value; }
        }

        public TextMeshProUGUI reitetsuAmountText
        {
            get { return _reitetsuAmountText; }
            set { _reitetsuAmountText = value; }
        }

        public TextMeshProUGUI reishiAmountText
        {
            get { return _reishiAmountText; }
            set { _reishiAmountText = value; }
        }

        public TextMeshProUGUI reijuAmountText
        {
            get { return _reijuAmountText; }
            set { _reijuAmountText = value; }
        }

        public Image[] itemIndex
        {
            get { return _itemIndex; }
            set { _itemIndex = value; }
        }

        public CustomButton sellBtn
        {
            get { return _sellBtn; }
            set { _sellBtn = value; }
        }

        public CustomButton backBtn
        {
            get { return _backBtn; }
            set { _backBtn = value; }
        }

        public int itemPrice
        {
            get { return _price; }
            set { _price = value; }
        }

        public int buyCount
        {
            get { return _buyCount; }
            set { _buyCount = value; }
        }

        public int totalPrice
        {
            get { return _totalPrice; }
            set { _totalPrice = value; }
        }

        #endregion

        public void setOnClickSellBtn(Action<SellPopUpWindow> call)
        {
            _sellItem = call;
        }

        public void onClickSellBtn()
        {
            // Invoked without a null check, so setOnClickSellBtn has to run before this can be
            // triggered.
            _sellItem(this);
        }

        #region method

        public void initialize(bool isSingle)
        {
            setContentInfo(isSingle);
        }

        public void setContentInfo(bool isSingle)
        {
            // true shows the single-item panel and hides the multi-item one; false does the
            // reverse.
            if(isSingle == true)
            {
                _singleInfo.SetActive(true);
                _multipleInfo.SetActive(false);
            }
            else
            {
                _singleInfo.SetActive(false);
                _multipleInfo.SetActive(true);
            }
        }

        public Image[] sellMultipleInfoItemIcon
        {
            get { return _sellMultipleInfoItemIcon; }
            set { _sellMultipleInfoItemIcon = value; }
        }

        public void onClickBackBtn()
        {
            // Closes without invoking the sell handler.
            OnClose();
        }

        public void OnDestroy()
        {
        }

        #endregion
    }
}
