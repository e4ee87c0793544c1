/*
 * Shows a newly created equipment item, with a notice when an upper limit was exceeded, and runs
 * the caller's callbacks when closed. loadAndCreatePopup's callback wires the close button, fills
 * the preview and then passes the popup to the caller. The caller can add two data-update actions
 * through setCallBack before the player closes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lambda.UGUILibrary;
using TMPro;

namespace Lambda
{
    public class CreateEquipItemResultPopUp : BGManagedPopup
    {
        private Action m_onClosePopup;

        [SerializeField] EquipmentPreview _equipmentPreview;
        [SerializeField] TextMeshProUGUI _limitOverText;

        [SerializeField] CustomButton _closeBtn;

        private Action dataUpdate;
        private Action updateSyntheticMaterial;

        public static IEnumerator loadAndCreatePopup(Transform parent, EquipItemInfo info, Action onClosePopup, bool isOverUpperLimit, Action<CreateEquipItemResultPopUp> createPopupCallback)
		{
			Action<CreateEquipItemResultPopUp> createCallback = (popup) => {
                //nullチェックの関係でボタンの初期化は必ずここでやる
                popup.btnInit();
				popup.Setinit(info, onClosePopup, isOverUpperLimit);

				if (createPopupCallback != null) createPopupCallback(popup);
			};

			yield return loadAndCreatePopup<CreateEquipItemResultPopUp>(
							 PopupType.CreateEquipItemResult,
			                 parent, 0, Vector3.zero, createCallback);
		}

        public override IEnumerator OnStartReadyCR() {
			return base.OnStartReadyCR();
		}

        public CustomButton closeBtn
        {
            get { return _closeBtn; }
            set { _closeBtn = value; }
        }

        public void Setinit(EquipItemInfo info, Action onClosePopup, bool isOverUpperLimit)
        {
            bool isNone = true;
            Dictionary<string, MasterEquipmentInfo> dicEquipmentInfo = GameManager.getInstance.master.dicEquipmentInfo;

            _equipmentPreview.updatePreview(info);
            // isNone is always true, so the notice is shown exactly when isOverUpperLimit is true.
            _limitOverText.gameObject.SetActive(isOverUpperLimit == isNone);

            m_onClosePopup = onClosePopup;
        }

        private void btnInit()
        {
            // Adds rather than replaces the listener, so it runs once per popup from the load
            // callback.
            _closeBtn.onClick.AddListener(() => onClickCloseBtn());
        }

        public void setCallBack(Action call, Action updateSyntheticMaterial)
        {
            this.dataUpdate = call;
            this.updateSyntheticMaterial = updateSyntheticMaterial;
        }

        /// <summary>
        /// Order on close: data update, synthetic-material update, tutorial mask hidden, the
        /// caller's close action, then OnClose. Any null action is skipped.
        /// </summary>
        public void onClickCloseBtn()
        {
            if(dataUpdate != null)
            {
                dataUpdate();
            }

            if (updateSyntheticMaterial != null)
            {
                updateSyntheticMaterial();
            }

			TutorialController.instance.hideTutorialMask();
            if (m_onClosePopup != null) m_onClosePopup();
            OnClose();
        }
    }
}
