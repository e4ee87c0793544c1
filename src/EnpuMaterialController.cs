/*
 * Lets the player cycle through enpu items with left and right arrows and shows the selected
 * item's name, owned count, required count and deadline. initialize selects the first entry unless
 * one is already selected, then wires the arrows. setEnpuInfo redraws the panel after firing the
 * optional callback set through setChangeEnpuCall. Update keeps the required-count display in step
 * every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda
{
    public class EnpuMaterialController : MonoBehaviour
    {
        [Header("Set Obj")]
        [SerializeField] TextMeshProUGUI _enpuName;
        [SerializeField] TextMeshProUGUI _enpuAmount;
        [SerializeField] TextMeshProUGUI _needEnpu;
        [SerializeField] Color _enoughtEnpuColor;
        [SerializeField] Color _notEnoughtEnpuColor;
        [SerializeField] GameObject _notEnoughtEnpuText;
        [SerializeField] TextMeshProUGUI _deadLineText;

        [SerializeField] CustomButton _arrowRight;
        [SerializeField] CustomButton _arrowLeft;

        /// <summary>
        /// Survives repeated initialize calls, so re-initializing keeps the current selection
        /// instead of returning to the first entry.
        /// </summary>
        private EquipEnpuInfo _selectedEnpuData;

        private Action _changeEnpuCall;

        public TextMeshProUGUI enpuName
        {
            get { return _enpuName; }
            set { _enpuName = value; }
        }

        public TextMeshProUGUI enpuAmount
        {
            get { return _enpuAmount; }
            set { _enpuAmount = value; }
        }

        public TextMeshProUGUI needEnpu
        {
            get { return _needEnpu; }
            set { _needEnpu = value; }
        }


        public GameObject notEnoughtEnpuText
        {
            get { return _notEnoughtEnpuText; }
            set { _notEnoughtEnpuText = value; }
        }

        public TextMeshProUGUI deadLineText
        {
            get { return _deadLineText; }
            set { _deadLineText = value; }
        }

        public CustomButton arrowRight
        {
            get { return _arrowRight; }
            set { _arrowRight = value; }
        }

        public CustomButton arrowLeft
        {
            get { return _arrowLeft; }
            set { _arrowLeft = value; }
        }

        public EquipEnpuInfo selectedEnpuData
        {
            get { return _selectedEnpuData; }
        }

        /// <summary>
        /// Every frame re-reads needEnpu on the selected entry, so a required count changed
        /// elsewhere updates its text, colour and shortage marker without setEnpuInfo. Name, owned
        /// count and deadline are not refreshed here.
        /// </summary>
        private void Update()
        {
            if (_selectedEnpuData != null)
            {
                _needEnpu.text = _selectedEnpuData.needEnpu.ToString();

                // The shortage state shows only when the requirement is strictly greater than the
                // owned amount; equal counts count as enough.
                if (_selectedEnpuData.needEnpu > _selectedEnpuData.enpuAmount)
                {
                    _notEnoughtEnpuText.SetActive(true);
                    _needEnpu.color = _notEnoughtEnpuColor;
                }
                else
                {
                    _notEnoughtEnpuText.SetActive(false);
                    _needEnpu.color = _enoughtEnpuColor;
                }
            }
        }

        public void initialize(List<EquipEnpuInfo> enpuList)
        {
            // An empty list gets one default-constructed entry with a fixed item id, so
            // enpuList[0] is always valid. The entry is added to the caller's own list.
            if(enpuList.Count == 0){
                EquipEnpuInfo tempData = new EquipEnpuInfo();
                tempData.enpuItemId = "63001";
                enpuList.Add(tempData);
            }

            if (_selectedEnpuData == null) _selectedEnpuData = enpuList[0];

            setEnpuInfo();

            // Right arrow advances and wraps: with three entries, index 2 goes to 0. The lambda
            // captures enpuList, so later taps use that same list.
            _arrowRight.onClick.AddListener(() => 
            {
                int targetIndex = enpuList.IndexOf(_selectedEnpuData);

                if (targetIndex == enpuList.Count - 1)
                { 
                    targetIndex = 0;
                }
                else
                {
                    targetIndex = targetIndex + 1; 
                }

                _selectedEnpuData = enpuList[targetIndex];
                setEnpuInfo();
            });


            // Left arrow steps back and wraps: with three entries, index 0 goes to 2.
            _arrowLeft.onClick.AddListener(() => 
            {
                int targetIndex = enpuList.IndexOf(_selectedEnpuData);

                if (targetIndex == 0)
                { 
                    targetIndex = enpuList.Count - 1;
                }
                else
                {
                    targetIndex = targetIndex - 1; 
                }

                _selectedEnpuData = enpuList[targetIndex];
                setEnpuInfo();
            });
        }

        public void setEnpuInfo()
        {
            // The change callback runs after _selectedEnpuData already points at the new entry but
            // before the panel is redrawn.
            if(_changeEnpuCall != null) _changeEnpuCall();

            _enpuName.text = _selectedEnpuData.enpuName;
            _enpuAmount.text = _selectedEnpuData.enpuAmount.ToString();
            _needEnpu.text = _selectedEnpuData.needEnpu.ToString();

            if (_selectedEnpuData.needEnpu > _selectedEnpuData.enpuAmount)
            {
                _notEnoughtEnpuText.SetActive(true);
                _needEnpu.color = _notEnoughtEnpuColor;
            }
            else
            {
                _notEnoughtEnpuText.SetActive(false);
                _needEnpu.color = _enoughtEnpuColor;
            }

            Dictionary<string, MasterItemInfo> dicItemInfo = GameManager.getInstance.master.dicItemInfo;
            // The deadline is shown only when the item master has this id and its DispFlg is true;
            // otherwise the text is cleared.
            if (dicItemInfo.ContainsKey(_selectedEnpuData.enpuItemId))
            {
                if (dicItemInfo[_selectedEnpuData.enpuItemId].DispFlg == true)
                {
                    _deadLineText.text = _selectedEnpuData.deadLine;
                }
                else
                {
                    _deadLineText.text = string.Empty;
                }
            }
            else
            {
                _deadLineText.text = string.Empty;
            }
        }

        public void setChangeEnpuCall(Action call)
        {
            _changeEnpuCall = call;
        }
    } 
}
