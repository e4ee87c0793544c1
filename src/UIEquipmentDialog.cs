/*
 * Dialog that previews a selected equipment item and lists the three amounts it would earn. Each
 * amount is tinted by whether adding it to the user's owned count would pass that item's stock
 * limit. initialize fills the preview and texts and adds listeners to the sell and cancel buttons.
 * Each button runs the caller's action when one was given and otherwise closes the dialog, and
 * each further initialize call adds another handler.
 */
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda 
{
    public class UIEquipmentDialog : UIDialogBase
    {
        [Header("Set Obj")]
        [SerializeField]
        private EquipmentPreview m_equipmentPreview;
        
        [SerializeField]
        private TextMeshProUGUI m_reitetsuAmountText;

        [SerializeField]
        private TextMeshProUGUI m_reishiAmountText;

        [SerializeField]
        private TextMeshProUGUI m_reijuAmountText;

        [Header("[Btn Obj]")]
        [SerializeField]
        private CustomButton m_cancelBtn;

        [SerializeField]
        private CustomButton m_sellBtn;

        [Header("[Text Colors]")]
        [SerializeField]
        private Color m_underLimitColor;

        [SerializeField]
        private Color m_overLimitColor;

        private EquipItemInfo m_selectedItemInfo;

        public void initialize(EquipItemInfo selectedItemInfo, System.Action onClickSellBtn, System.Action onClickCancelBtn = null)
        {
            this.m_selectedItemInfo = selectedItemInfo;

            this.m_equipmentPreview.updatePreview(this.m_selectedItemInfo, null);

            var master = GameManager.getInstance.master;

            // Each amount text is paired with a fixed master item id and the matching amount from
            // the selected item.
            isLimitColorText(this.m_reitetsuAmountText, "60001", selectedItemInfo.reitetsuAmount);
            isLimitColorText(this.m_reishiAmountText, "61001", selectedItemInfo.reishiAmount);
            isLimitColorText(this.m_reijuAmountText, "62001", selectedItemInfo.reijuAmount);

            this.m_reitetsuAmountText.text = "×" + this.m_selectedItemInfo.reitetsuAmount.ToString();
            this.m_reishiAmountText.text = "×" + this.m_selectedItemInfo.reishiAmount.ToString();
            this.m_reijuAmountText.text = "×" + this.m_selectedItemInfo.reijuAmount.ToString();
            

            // When onClickSellBtn is given, only it runs, and this code does not close the dialog.
            this.m_sellBtn.onClick.AddListener(() =>
            {
                if (onClickSellBtn != null)
                {
                    onClickSellBtn();
                }
                else
                {
                    this.OnClose();
                }
            });

            this.m_cancelBtn.onClick.AddListener(() =>
            {
                if (onClickCancelBtn != null)
                {
                    onClickCancelBtn();
                }
                else
                {
                    this.OnClose(this.gameObject);
                }
            });
        }

        /// <summary>
        /// Uses the over-limit colour only when the id is in master data and the owned count plus
        /// earnNum is greater than NumLimit. Example: limit 100, owned 95, earn 10 gives 105, so
        /// over; owned 90 gives exactly 100, so under. A missing user item counts as 0 owned, and
        /// an id absent from master is treated as under.
        /// </summary>
        private void isLimitColorText(TextMeshProUGUI text, string itemId ,int earnNum)
        {
            var master = GameManager.getInstance.master;
            if (master.dicItemInfo.ContainsKey(itemId))
            {
                ItemInfo ownItem = GameManager.getInstance.user.userItemInfo.getUserItemInfo(itemId);
                int ownNum = 0;
                if(ownItem != null)
                {
                    ownNum = ownItem.num;
                }

                if (master.dicItemInfo[itemId].NumLimit < (ownNum + earnNum))
                {
                    text.color = m_overLimitColor;
                }
                else
                {
                    text.color = m_underLimitColor;
                }
            }
            else
            {
                text.color = m_underLimitColor;
            }


        }
    }
}
