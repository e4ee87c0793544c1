/*
 * Purchase popup holding the count and total texts, the item preview, the buy, +, −, and back
 * buttons, the quantity slider and the two currency icons. These are exposed as properties so the
 * tab controller can wire and update them. createInstance builds the popup from a prefab under a
 * given parent and adds the preview icon, and changeBtnColor tints a button label by the button's
 * interactable state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda {
    /// <summary>
    /// ポップアップWindow
    /// </summary>
    public class ShopPopUpWindow : BGManagedPopup {

        [Header("Set Obj")]
        //交換数
        [SerializeField]
        private TextMeshProUGUI _buyCountText;
        //合計金額Text
        [SerializeField]
        private TextMeshProUGUI _totalPriceText;

        //アイテム情報表示
        [SerializeField]
        private GameObject _shopItemIconPos;
        /// <summary>
        /// Prefab cloned by createInstance into _shopItemIconPos; the live clone is kept in
        /// _shopItemIcon.
        /// </summary>
        [SerializeField]
        private ShopItemIcon _shopItemIconPref;
        private ShopItemIcon _shopItemIcon;

        [Header("Btn Obj")]
        //Yesボタン
        [SerializeField]
        private CustomButton _buyBtn;
        [SerializeField]
        private TextMeshProUGUI _buyBtnText;
        //＋ボタン
        [SerializeField]
        private CustomButton _plusBtn;
        //ーボタン
        [SerializeField]
        private CustomButton _minusBtn;

        [SerializeField]
        private Slider _buyNumSlider;

        //戻るボタン
        [SerializeField]
        private CustomButton _backBtn;

        /// <summary>
        /// Label colours chosen by changeBtnColor for enabled and disabled buttons.
        /// </summary>
        [Header("SetColor")]
        [SerializeField]
        private Color _activeColor;
        [SerializeField]
        private Color _inActiveColor;

        [Header("<Currency Icons>")]
        [SerializeField]
        private GameObject _zeniIcon;
        [SerializeField]
        private GameObject _kobanIcon;

        /// <summary>
        /// Settable properties allow the serialized references to be swapped; the tab controller
        /// shown only reads them.
        /// </summary>
        public TextMeshProUGUI buyCountText
        {
            get { return _buyCountText; }
            set { this._buyCountText = value; }
        }

        public TextMeshProUGUI totalPriceText
        {
            get { return _totalPriceText; }
            set { this._totalPriceText = value; }
        }

        public ShopItemIcon shopItemIcon
        {
            get { return _shopItemIcon; }
            set { this._shopItemIcon = value; }
        }

        public CustomButton buyBtn
        {
            get { return this._buyBtn; }
            set { this._buyBtn = value; }
        }

        public TextMeshProUGUI buyBtntext
        {
            get { return this._buyBtnText; }
            set { this._buyBtnText = value; }
        }

        public CustomButton plusBtn
        {
            get { return this._plusBtn; }
            set { this._plusBtn = value; }
        }

        public CustomButton minusBtn
        {
            get { return this._minusBtn; }
            set { this._minusBtn = value; }
        }

        public Slider buyNumSlider
        {
            get{ return this._buyNumSlider; }
            set { this._buyNumSlider = value; }
        }

        public CustomButton backBtn
        {
            get{ return this._backBtn; }
            set { this._backBtn = value; }
        }

        /// <summary> 銭アイコン .</summary>
        public GameObject zeniIcon
        {
            // Get-only, unlike the other references.
            get { return _zeniIcon; }
        }
        /// <summary> 小判アイコン </summary>
        public GameObject kobanIcon
        {
            get { return _kobanIcon; }
        }

        /// <summary>
        /// 購入ボタン、キャンセルボタンのグレーアウト処理
        /// </summary>
        public void changeBtnColor(CustomButton btn, TextMeshProUGUI btnText)
        {
            // Only the label colour changes; interactable must already be set, as changeBuyValue
            // does before calling this.
            if (btn.interactable)
            {
                btnText.color = _activeColor;
            }
            else
            {
                btnText.color = _inActiveColor;
            }
        }

        /// <summary>
        /// ポップアップWindowインスタンス初期化メソッド
        /// </summary>
        public static ShopPopUpWindow createInstance(GameObject parent)
        {
            string path = "Prefabs/UI/Shop/ShopPopUpWindow";
            // The popup is built from the prefab at this path under the parent's transform.
            ShopPopUpWindow popUp = CreatePopup<ShopPopUpWindow>(path, parent.transform, 0, Vector3.zero, true, false);

            // The preview icon is instantiated only when none is set, so a popup that already has
            // one keeps it; the clone is attached with worldPositionStays false, centred at local
            // zero, and initialized before use.
            if (popUp.shopItemIcon == null)
            {
                popUp.shopItemIcon = Instantiate(popUp._shopItemIconPref);
                popUp.shopItemIcon.transform.SetParent(popUp._shopItemIconPos.transform, false);
                popUp.shopItemIcon.transform.localPosition = Vector3.zero;
                popUp.shopItemIcon.initialize();
            }
            return popUp;
        }

        public void OnDestroy()
        {
        }
    }
}
