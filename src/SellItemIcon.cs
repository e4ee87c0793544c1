/*
 * Represents one equipment entry in a sell list, exposing its image and text parts as properties
 * and leaving setup, refresh and click handling to actions held by the UIBaseInfo base class. The
 * entry's data is stored as DataInfoBase but read as EquipItemInfo. This lets it block taps on
 * equipped or protected items and show the check mark by comparing guids against one selection or
 * a list of selections.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;

    public class SellItemIcon : UIBaseInfo
    {
        [Header("Set Obj")]
        [SerializeField] Image[] _itemIndex;
        [SerializeField] Image _itemIcon;
        [SerializeField] TextMeshProUGUI _itemName;
        [SerializeField] TextMeshProUGUI _reitetsuAmountText;
        [SerializeField] TextMeshProUGUI _reishiAmountText;
        [SerializeField] TextMeshProUGUI _reijuAmountText;
        [SerializeField] GameObject _lockIcon;
        [SerializeField] GameObject _checkIcon;
        [SerializeField] CustomButton _button;
        [SerializeField] Toggle _lockToggle;

        [SerializeField] GameObject _isEquipMark;

        #region property

        //装備武器のアイコン
        public Image[] itemIndex
        {
            get { return _itemIndex; }
            set { _itemIndex = value; }
        }

        public Image itemIcon
        {
            get { return _itemIcon; }
            set { _itemIcon = value; }
        }

        public TextMeshProUGUI itemName
        {
            get { return _itemName; }
            set { _itemName = value; }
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

        public CustomButton button
        {
            get { return _button; }
            set { _button = value; }
        }

        public Toggle lockToggle
        {
            get { return _lockToggle; }
            set { _lockToggle = value; }
        }

        public GameObject isEquipMark
        {
            get { return _isEquipMark; }
            set { _isEquipMark = value; }
        }

        public DataInfoBase itemData
        {
            get { return _itemData; }
            set { _itemData = value; }
        }

        #endregion
        private DataInfoBase _itemData;

        #region override
        /// <summary>
        /// Runs the base class's initialize action when set, then hides the check mark so the icon
        /// starts unselected.
        /// </summary>
        public override void initialize()
        {
            if(initializeAction != null)
            {
                initializeAction(this);
            }

            _checkIcon.SetActive(false);
        }

        public override void refreshIcon()
        {
            if(_stateChangeAction != null)
            {
                _stateChangeAction(this);
            }
        }

        /// <summary>
        /// Setup of the icon's visuals for the given data is left entirely to the base class's
        /// _initIconAction.
        /// </summary>
        public override void setItemIcon(DataInfoBase itemData)
        {
            _initIconAction(this, itemData);
        }

        #endregion
        #region method

        /// <summary>
        /// 装備中または保護中のものはボタンをタップできないように
        /// </summary>
        public void changeButtonInteractable()
        {
            if(_button != null)
            {
                // The stored data is cast to EquipItemInfo, so any other DataInfoBase type here
                // throws InvalidCastException.
                EquipItemInfo equipData = (EquipItemInfo)_itemData;
                _button.interactable = !equipData.isProtect && !equipData.isEquipment;
            }
        }

        /// <summary>
        /// 単体視点の場合使用
        /// </summary>
        /// <param name="selectedData"></param>
        public void selectedIcon(EquipItemInfo selectedData)
        {
            EquipItemInfo equipData = (EquipItemInfo)_itemData;
            if(_checkIcon != null)
            {
                // Matching is by guid, not by reference, so a separate object for the same item
                // still shows as selected.
                bool isFlag = equipData.guid == selectedData.guid;
                _checkIcon.SetActive(isFlag);
            }
        }

        /// <summary>
        /// 複数視点の場合使用
        /// </summary>
        /// <param name="selectedDataList"></param>
        public void selectedIcon(List<EquipItemInfo> selectedDataList)
        {
            EquipItemInfo equipData = (EquipItemInfo)_itemData;
            if(_checkIcon != null)
            {
                // Without this early exit, an empty list would leave the check mark in its
                // previous state, since the loop would not run.
                bool isEmptyList = selectedDataList.Count == 0;

                if (isEmptyList == true)
                {
                    _checkIcon.SetActive(false);
                    return;
                }

                // Each pass overwrites the check mark, and the loop stops at the first match, so
                // the final state is shown exactly when some entry shares this guid. For guids [a,
                // b, c] and an icon holding b, the mark goes false, then true, and the loop stops.
                foreach(EquipItemInfo data in selectedDataList)
                {
                    bool isCheck = equipData.guid == data.guid;
                    _checkIcon.SetActive(isCheck);

                    if(isCheck == true)
                    {
                        break;
                    }
                }
            }
        }

        public void setLockIcon(bool isFlag)
        {
        }

        public void onClickItemIcon()
        {
            // Hands this icon to the base class's click callback, when one is set.
            if(callBack != null)
            {
                callBack(this);
            }
        }


        #endregion
    } 
}
