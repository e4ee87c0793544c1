/*
 * Scroll cell showing a material item icon. Scroll lifecycle calls are forwarded to callbacks set
 * from outside, and setIcon fills the cell from an item and a hero. The item image may load
 * asynchronously and is ignored if the cell was given another item in the meantime. A bonus marker
 * shows when the item's area matches the hero's area, and setUpdateAction switches between
 * image-only and count display.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace Lambda {
    /// <summary>
    /// 覚醒アイコンのView.
    /// </summary>
    public class UISpecialityIcon : UIBaseInfo {
        [Header("Set Obj")]
        [SerializeField]
        private Image _itemImage;
        [SerializeField]
        private GameObject _selectObj;
        [SerializeField]
		private TextMeshProUGUI _remainingValue;
        [SerializeField]
        private TextMeshProUGUI _itemCount;
        [SerializeField]
        private GameObject _itemCountObj;
        [SerializeField]
        private GameObject _bonusObj;
        [SerializeField]
        private CustomButton _button;

        /// <summary>
        /// アイコンが持っているデータ.
        /// </summary>
        private DataInfoBase _itemData;
        public DataInfoBase itemData {
            get { return _itemData; }
            set { _itemData = value; }
        }

        /// <summary>
        /// スクロール用セットアップ.
        /// </summary>
        public override void initialize() {
            // The initialize action runs before the default hidden states are applied below.
            if (initializeAction != null) {
                initializeAction(this);
            }
            _selectObj.SetActive(false);
            _bonusObj.SetActive(false);
            _itemCountObj.SetActive(false);
            // Routes button clicks to onClickButton, which forwards them to callBack.
            _button.onClick.AddListener(() => {
                onClickButton();
            });
        }

        /// <summary>
        /// 素材アイコンのステータス更新 スクロールの更新時に呼ばれる.
        /// </summary>
        public override void refreshIcon() {
            // Called on scroll refresh; the state-change action decides how the cell redraws.
            if (_stateChangeAction != null) {
                _stateChangeAction(this);

            }
        }

        public override void setItemIcon(DataInfoBase itemData) {
            // Hands the cell and its data to the init action, which decides how to draw it.
            _initIconAction(this, itemData);
        }

        /// <summary>
        /// アイコンにセット.
        /// </summary>
        /// <param name="itemData"></param>
        /// <param name="heroInfo"></param>
        public void setIcon(DataInfoBase itemData, UserEquipCharacterInfo heroInfo) {
            // Stored before loading starts so the load callback can detect reuse.
            _itemData = itemData;

            // itemData must be an EquipMaterialInfo; the master item dictionary is keyed by the id
            // as a string and the character dictionary by hero id.
            EquipMaterialInfo specialitylData = (EquipMaterialInfo)itemData;
            UIResourceStorage resource = UIResourceStorage.getInstance();
            MasterCharacterInfo masterHeroInfo = GameManager.getInstance.master.dicCharacterInfo[heroInfo.characterId];
            MasterItemInfo masterItemInfo = GameManager.getInstance.master.dicItemInfo[specialitylData.id.ToString()];

            //画像の設定
            ImageContainer itemImage = resource.getImageWithLoad(specialitylData.id.ToString(), UIResourceStorage.ImageResourceCategory.ItemIcon, delegate {
                // Covers the image component being destroyed before the load finishes.
                if (_itemImage == null) {
                    return;
                }
                // Skips the update if the icon has been given another item before the load finishes.
                if (_itemData != itemData) {
                    return;
                }
                ImageContainer loadImage = resource.getImage(specialitylData.id.ToString(), UIResourceStorage.ImageResourceCategory.ItemIcon);
                if (loadImage != null) {
                    _itemImage.sprite = loadImage.sprite;
                    _itemImage.material = loadImage.material;
                }
            });
            // Immediate sprite and material when the image was already available.
            if (itemImage != null) {
                _itemImage.sprite = itemImage.sprite;
                _itemImage.material = itemImage.material;
            }



            // Value2 is parsed as an AREAID, falling back to OTHER if parsing fails; the bonus
            // shows when it equals the hero's area.
            _bonusObj.SetActive( masterHeroInfo.area == Util.TryParseToEnum<AREAID>(masterItemInfo.Value2, AREAID.OTHER));
			_remainingValue.text = specialitylData.itemAmount.ToString();
        }

        /// <summary>
        /// 図鑑画面の場合は画像のみ.
        /// 魂合成の場合はステータスあん数も設定.
        /// </summary>
        /// <param name="itemDataCountDic">Item data count dic.</param>
        public void setUpdateAction(Dictionary<int, EquipMaterialInfo> itemDataCountDic = null) {
            // With no dictionary, the default, only the image is shown.
            if (itemDataCountDic == null) {
                _selectObj.SetActive(false);
                _itemCountObj.SetActive(false);
            } else {
                _selectObj.SetActive(true);
                _itemCountObj.SetActive(true);
                EquipMaterialInfo specialityData = (EquipMaterialInfo)_itemData;
                // Count is looked up by item id; an id missing from the dictionary makes the
                // indexer throw.
                _itemCount.text = itemDataCountDic[specialityData.id].itemAmount.ToString();
            }
        }

        /// <summary>
        /// ボタンが押された後に canvas から呼ばれる.
        /// </summary>
        public void onClickButton() {
            // No callback set means clicks do nothing.
            if(callBack != null) {
                callBack(this);
            }
        }
    }
}
