/*
 * Adds a sell button to the equipment preview. Each visibility change enables the button only
 * while the plate is visible and the shown item is neither protected nor equipped.
 */
using UnityEngine.UI;
using UnityEngine;
using Lambda;

namespace Lambda
{
    /// <summary>
    /// マイメニューの装備タブ ビュー情報
    /// </summary>
    public class UIMenuEquipmentInfoPlate : EquipmentPreview
    {
        [Header("EquipmentInfoPlate Set Obj")]
        [SerializeField]
        private CustomButton m_equipSellBtn;
        public CustomButton equipSellBtn
        {
            get { return m_equipSellBtn; }
        }

        protected override void setVisiblePlateInfo(bool isVisible)
        {
            base.setVisiblePlateInfo(isVisible);
            equipSellBtn.interactable = ( isVisible && !_equipmentData.isProtect && !_equipmentData.isEquipment);
        }
    }
}
