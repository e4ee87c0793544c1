/*
 * Icon for one equipment material. setIconInfo stores the data, loads its icon by id and shows the
 * amount. setSelectedObj and setUpdateAction toggle the selected marker and set the count text.
 * initialize runs the initializeAction delegate, resets the marker and count display and binds the
 * button to onClickItemIcon, which hands the icon to callBack. The stored data is cast to
 * EquipMaterialInfo in setIconInfo and setSelectedObj.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda 
{
    public class UIMaterialItemIcon : UIBaseInfo
    {
        [Header("SetObj")]
        [SerializeField]
        private Image _itemIcon;

        [SerializeField]
        private Image[] _itemIconIndex;

        [SerializeField]
        private GameObject _selectedObj;

        [SerializeField]
        private TextMeshProUGUI _itemAmountText;

        [SerializeField]
        private TextMeshProUGUI _itemCount;

        [SerializeField]
        private GameObject _countObj;

        /// <summary>
        /// アイコンのボタン
        /// </summary>
        [SerializeField]
        private CustomButton _button;

        private DataInfoBase _itemData;

        public Image itemicon
        {
            get { return this._itemIcon; }
            set { this._itemIcon = value; }
        }

        public Image[] itemIconIndex
        {
            get { return this._itemIconIndex; }
            set { this._itemIconIndex = value; }
        }

        public GameObject selectedObj
        {
            get { return this._selectedObj; }
            set { this._selectedObj = value; }
        }

        public TextMeshProUGUI itemAmountText
        {
            get { return this._itemAmountText; }
            set { this._itemAmountText = value; }
        }

        public CustomButton button
        {
            get { return this._button; }
            set { this._button = value; }
        }

        public DataInfoBase itemData
        {
            get { return this._itemData; }
            set { this._itemData = value; }
        }

        public override void initialize()
        {
            // Everything below needs initializeAction to be set. Without it the marker is not
            // hidden, the count object is not shown and the button gets no listener.
            if (initializeAction != null)
            {
                initializeAction(this);

                _selectedObj.SetActive(false);
                _countObj.SetActive(true);

                // Each call adds another listener, so initializing twice makes one press call
                // onClickItemIcon twice.
                this._button.onClick.AddListener(() => 
                {
                    this.onClickItemIcon();
                });
            }
        }

        public override void refreshIcon()
        {
            if (_stateChangeAction != null) _stateChangeAction(this);
        }

        public override void setItemIcon(DataInfoBase itemData)
        {
            _initIconAction(this, itemData);
        }

        public void setSelectedObj(EquipMaterialInfo selectedData)
        {
            // Requires setIconInfo to have run first. A null _itemData casts to null and throws at
            // .id, and data of another type throws InvalidCastException.
            EquipMaterialInfo iconData = (EquipMaterialInfo) this._itemData;
            _selectedObj.SetActive(iconData.id == selectedData.id);
        }

        public void setIconInfo(DataInfoBase itemData)
        {
            this._itemData = itemData;
            EquipMaterialInfo materialData = (EquipMaterialInfo)this._itemData;

            // The id as a string is the lookup key. A container returned at once is drawn below;
            // otherwise the callback draws the icon when loading ends.
            var imageContainer = UIResourceStorage.getInstance().getImageWithLoad(materialData.id.ToString(), UIResourceStorage.ImageResourceCategory.ItemIcon,
                () =>
                {
                    EquipMaterialInfo iconData = (EquipMaterialInfo)this._itemData;
                    
                    // The icon may have received new data before the load ended. Drawing only when
                    // the stored id still equals the requested one keeps a late image off the
                    // newer icon, and Unity's null check skips a destroyed Image.
                    if (_itemIcon != null && materialData.id == iconData.id)
                    {
                        var exportImage = UIResourceStorage.getInstance().getImage(materialData.id.ToString(), UIResourceStorage.ImageResourceCategory.ItemIcon);
                        if (exportImage != null)
                        {
                            _itemIcon.sprite = exportImage.sprite;
                            _itemIcon.material = exportImage.material;
                        }
                    }
                }
            );
            
            if (imageContainer != null)
            {
                _itemIcon.sprite = imageContainer.sprite;
                _itemIcon.material = imageContainer.material;
            }            
            this._itemAmountText.text = materialData.itemAmount.ToString();
        }

        public void setClickAction(bool isActive, int count)
        {
            setUpdateAction(isActive, count);
        }

        /// <summary>
        /// setClickAction only forwards here; the defaults hide the marker and show 0.
        /// </summary>
        public void setUpdateAction(bool isActive = false, int count = 0)
        {
            _selectedObj.SetActive(isActive);
            _itemCount.text = count.ToString();
        }

        public void onClickItemIcon()
        {
            if(callBack != null) callBack.Invoke(this);
        }
    }
}
