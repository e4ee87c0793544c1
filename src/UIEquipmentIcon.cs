/*
 * Drives one equipment icon in a selection list. iconSetting fills the icon from an equipment guid
 * or an EquipItemInfo, or turns it into the remove entry when the guid is -1, and stores that item
 * as the icon's data. setMask, setEmark, dispbonusMark and dispSelectedObj then toggle overlay
 * objects by comparing the stored item with a hero's equipped slot ids and with all the user's
 * heroes. These methods cast the stored data to EquipItemInfo, so iconSetting or the equipmentData
 * setter has to run first. Clicks are forwarded to the base-class callBack.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda{
    /// <summary>
    /// 装備アイコンクラス
    /// </summary>
    public class UIEquipmentIcon : UIBaseInfo
    {
        [Header("Set Obj")]
        [SerializeField] private Image _equipItemIcon;
        [SerializeField] private Image _removeImage;
        [SerializeField] private TextMeshProUGUI _removeText;
        [SerializeField] private GameObject _mask;
        [SerializeField] private GameObject _equipMark;
        [SerializeField] private GameObject _otherEquipMark;
        [SerializeField] private GameObject _lockIcon;
        [SerializeField] private GameObject _bonusIcon;
        [SerializeField] private GameObject _selectedObj;
        [SerializeField] private CustomButton _button;

        /// <summary>
        /// Item this icon stands for. An EquipItemInfo whose guid is -1 marks the remove entry. It
        /// is set by iconSetting or by the property.
        /// </summary>
        private DataInfoBase _equipmentData;
        public DataInfoBase equipmentData {
            get { return _equipmentData; }
            set{ _equipmentData = value; }
        }

        /// <summary>
        /// Hides every overlay so a newly created icon starts blank, then runs the base-class
        /// initialization hook. Each call adds one more click listener, so calling this twice would
        /// invoke callBack twice per click.
        /// </summary>
        public override void initialize()
        {
            _removeImage.gameObject.SetActive(false);
            _mask.SetActive(false);
            _equipMark.SetActive(false);
            _otherEquipMark.SetActive(false);
            _lockIcon.SetActive(false);
            _bonusIcon.SetActive(false);
            _selectedObj.SetActive(false);

            if(initializeAction != null)
            {
                initializeAction(this);
            }

            _button.onClick.AddListener(() =>
            {
                if (callBack != null)
                {
                    callBack(this);
                }
            });
        }

        public override void refreshIcon()
        {
            if(_stateChangeAction != null)
            {
                _stateChangeAction(this);
            }
        }

        public override void setItemIcon(DataInfoBase itemData)
        {
            _initIconAction(this, itemData);
        }

        /// <summary>
        /// A slot id of 0 means that slot is empty; categories other than the three listed count as
        /// empty.
        /// </summary>
        private bool isNotEquip(HeroInfo heroInfo , EQUIPMENTCATEGORY category)
        {
            switch (category)
            {
                case EQUIPMENTCATEGORY.WEAPON:
                    return heroInfo.equipWeaponID == 0;
                case EQUIPMENTCATEGORY.PROTECTOR:
                    return heroInfo.equipArmorID == 0;
                case EQUIPMENTCATEGORY.ACCESSORY:
                    return heroInfo.equipAccessoryID == 0;
                default:
                    return true;
            }
        }

        /// <summary>
        /// -1 is the guid iconSetting gives the remove entry, so this test is how the other methods
        /// recognise it.
        /// </summary>
        private bool isRemoveButton(EquipItemInfo equipment)
        {
            // 「はずす」ボタンを表示するかどうか
            long removeGuid = -1;
            return equipment.guid == removeGuid;
        }

        /// <summary>
        /// Greys out the icon when the hero cannot pick it for the slot in category, checked in
        /// this order: the remove entry is masked only when that slot is already empty; an item of
        /// another category is masked; the item the hero already wears in that slot is masked;
        /// otherwise the icon stays clear only if the master data lists the hero's job for this
        /// equipment.
        /// </summary>
        public void setMask(HeroInfo heroInfo , EQUIPMENTCATEGORY category)
        {
            EquipItemInfo equipment = (EquipItemInfo)_equipmentData;
            if (isRemoveButton(equipment))
            {
                if (isNotEquip(heroInfo,category))
                {
                    _mask.SetActive( isNotEquip(heroInfo, category));
                    return;
                }
                else
                {
                    _mask.SetActive(false);
                    return;
                }
            }

            if(category != equipment.equipmentType)
            {
                _mask.SetActive(category != equipment.equipmentType);
                return;
            }

            if (isEquipMyself(heroInfo, category))
            {
                _mask.SetActive(isEquipMyself(heroInfo, category));
                return;
            }

            List<string> equipableJobInfo = GameManager.getInstance.master.GetEquipableJobInfo(equipment.equipmentId);
            if (equipableJobInfo != null)
            {
                // Master data holds jobs as strings, so the enum's integer value is compared as
                // text; for example, a jobType with value 3 must appear as "3".
                string jobType = ((int)heroInfo.jobType).ToString();
                bool isMatching = equipableJobInfo.Any(n => n == jobType);
                _mask.SetActive(isMatching == false);
            }
            else
            {
                // Without a job list for this equipmentId, the item is treated as unequipable and
                // masked.
                _mask.SetActive(true);
            }
        }

        /// <summary>
        /// True when the hero's slot for category holds this icon's guid; unlisted categories give
        /// false.
        /// </summary>
        private bool isEquipMyself(HeroInfo heroInfo, EQUIPMENTCATEGORY category)
        {
            EquipItemInfo info = (EquipItemInfo)_equipmentData;
            switch (category)
            {
                case EQUIPMENTCATEGORY.WEAPON:
                    return heroInfo.equipWeaponID == info.guid;
                case EQUIPMENTCATEGORY.PROTECTOR:
                    return heroInfo.equipArmorID == info.guid;
                case EQUIPMENTCATEGORY.ACCESSORY:
                    return heroInfo.equipAccessoryID == info.guid;
                default:
                    return false;
            }
        }


        /// <summary>
        /// Shows which hero wears this item. If any of the user's heroes holds its guid in the
        /// category's slot, the own-equipped mark is shown when that hero is the given one, and the
        /// other-hero mark is shown otherwise; if none does, both marks are hidden. For a category
        /// outside the three cases, neither mark is touched.
        /// </summary>
        public void setEmark(HeroInfo heroInfo , EQUIPMENTCATEGORY category)
        {
            EquipItemInfo equipment = (EquipItemInfo)_equipmentData;
            List<HeroInfo> heroInfoList = GameManager.getInstance.user.userHeroInfo.heros;
            bool isEquip = false;
            switch (category)
            {
                case EQUIPMENTCATEGORY.WEAPON:
                    isEquip = heroInfoList.Any(n => n.equipWeaponID == equipment.guid);
                    if(isEquip)
                    {
                        setEmark(isEquipMyself(heroInfo, category));
                        setOtherEmark(isEquipMyself(heroInfo, category) == false);
                    }
                    else
                    {
                        setEmark(false);
                        setOtherEmark(false);
                    }
                    break;

                case EQUIPMENTCATEGORY.PROTECTOR:
                    isEquip = heroInfoList.Any(n => n.equipArmorID == equipment.guid);
                    if (isEquip)
                    {
                        setEmark(isEquipMyself(heroInfo, category));
                        setOtherEmark(isEquipMyself(heroInfo, category) == false);
                    }
                    else
                    {
                        setEmark(false);
                        setOtherEmark(false);
                    }
                    break;

                case EQUIPMENTCATEGORY.ACCESSORY:
                    isEquip = heroInfoList.Any(n => n.equipAccessoryID == equipment.guid);
                    if (isEquip)
                    {
                        setEmark(isEquipMyself(heroInfo, category));
                        setOtherEmark(isEquipMyself(heroInfo, category) == false);
                    }
                    else
                    {
                        setEmark(false);
                        setOtherEmark(false);
                    }
                    break;
            }
        }

        private void setEmark(bool isEquipMyself)
        {
            _equipMark.SetActive(isEquipMyself);
        }

        private void setOtherEmark(bool isEquipOther)
        {
            _otherEquipMark.SetActive(isEquipOther);
        }

        /// <summary>
        /// A guid of -1 builds the remove entry, using the remove image's sprite and the default UI
        /// material. Any other guid copies the listed fields from the user's matching equipment
        /// into a new EquipItemInfo and passes it to the other overload. A guid missing from
        /// equipmentList makes FirstOrDefault return null, and the field read then throws.
        /// </summary>
        public void iconSetting(long guid, bool maskOn = false)
        {
            if (guid == -1)
            {
                EquipItemInfo removeEquipment = new EquipItemInfo();
                removeEquipment.guid = -1;
                _equipmentData = removeEquipment;
                _equipItemIcon.sprite = _removeImage.sprite;
                _removeText.text = "はずす";
                _equipItemIcon.material = Graphic.defaultGraphicMaterial;
            }
            else
            {
                List<EquipItemInfo> itemInfoList = GameManager.getInstance.user.userItemInfo.equipmentList;
                EquipItemInfo equipment = new EquipItemInfo();
                equipment.guid = guid;
                equipment.equipmentId = itemInfoList.FirstOrDefault(n => n.guid == guid).equipmentId;
                equipment.equipmentType = itemInfoList.FirstOrDefault(n => n.guid == guid).equipmentType;
                equipment.isProtect = itemInfoList.FirstOrDefault(n => n.guid == guid).isProtect;
                equipment.offence = itemInfoList.FirstOrDefault(n => n.guid == guid).offence;
                equipment.force = itemInfoList.FirstOrDefault(n => n.guid == guid).force;
                iconSetting(equipment, maskOn);
            }
        }

        /// <summary>
        /// Stores the item, then asks the resource storage for its icon. If that call returns an
        /// image, it is applied at once; the callback re-reads the image from storage when loading
        /// completes.
        /// </summary>
        public void iconSetting(DataInfoBase equipmentData, bool maskOn = false)
        {
            _equipmentData=equipmentData;

            List<EquipItemInfo> itemInfoList = GameManager.getInstance.user.userItemInfo.equipmentList;
            EquipItemInfo selectData = (EquipItemInfo)equipmentData;

            UIResourceStorage resource = UIResourceStorage.getInstance();
            var category = UIResourceStorage.ImageResourceCategory.EquipmentIcon;
            ImageContainer data = resource.getImageWithLoad(selectData.equipmentId, category, () =>
            {
                // Unity reports a destroyed Image as null, so a load that finishes after the icon
                // is gone does nothing.
                if (_equipItemIcon == null)
                {
                    return;
                }

                EquipItemInfo selectedData = _equipmentData as EquipItemInfo;
                // The icon may have been reassigned while loading, for example set to id 10 and
                // then to 20 before the image for 10 arrives; the late callback for 10 then sees
                // 20 and leaves the newer image alone.
                if (selectedData == null || selectedData.equipmentId != selectData.equipmentId)
                {
                    return;
                }

                ImageContainer loadData = resource.getImage(selectData.equipmentId, category);
                if (loadData != null)
                {
                    _equipItemIcon.sprite = loadData.sprite;
                    _equipItemIcon.material = loadData.material;
                }
            });

            if (data != null)
            {
                _equipItemIcon.sprite = data.sprite;
                _equipItemIcon.material = data.material;
            }
            // Clears the remove label in case this icon showed the remove entry before.
            _removeText.text = string.Empty;
        }

        public void dispbonusMark(bool isBoost)
        {
            _bonusIcon.SetActive(isBoost);
        }

        /// <summary>
        /// Shows the selection frame when selectedData has the same guid as this icon; null hides
        /// it.
        /// </summary>
        public void dispSelectedObj(EquipItemInfo selectedData)
        {
            EquipItemInfo info = (EquipItemInfo)_equipmentData;
            _selectedObj.SetActive(selectedData != null ? selectedData.guid == info.guid : false);
            return;
        }

        public void setLockStates(bool maskOn)
        {
        }
    }
}
