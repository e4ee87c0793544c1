/*
 * Popup that shows the time left on a running facility upgrade and counts it down each frame.
 * initialize stores a closure over the facility data and runs it once. Update keeps running that
 * closure until setCompleteTime sets m_isEnd. Closing runs the caller's callback, re-enables the
 * header, footer and back button, and then closes the popup.
 */
using Lambda.UGUILibrary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    public class UIFacilityUpdateStartDialog : BGManagedPopup
    {
        public const string Prefab_Path_FacilityUpdateStartDialog = "Prefabs/UI/FacilityUpdate/UIFacilityUpdateStartDialog";

        const int HOUR = 60;

        [Header("Set Obj")]
        [SerializeField] TextMeshProUGUI m_remainingTimeToUpdate = default;
        [SerializeField] CustomButton m_closeBtn = null;

        /// <summary>
        /// Once true, Update stops recalculating. It is set when no time remains or when there is
        /// no completion time at all.
        /// </summary>
        bool m_isEnd = false;

        // 残り時間計算
        System.Action setTime;

        public static UIFacilityUpdateStartDialog create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            UIFacilityUpdateStartDialog dialog = UIPopupBase.CreatePopup<UIFacilityUpdateStartDialog>(Prefab_Path_FacilityUpdateStartDialog, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
            dialog.isAutoDestroy = true;

            dialog.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
            return dialog;
        }

        /// <summary>
        /// 残り時間の設定
        /// </summary>
        void setCompleteTime(FacilityInfo facilityInfo)
        {
            if (facilityInfo.completionTime != null)
            {
                // Subtracts Util.Now from the completion time. For example, 1 h 30 min 5 s left
                // gives Days 0, Hours 1, Minutes 30 and Seconds 5.
                var toUpdate = facilityInfo.completionTime.Value - Util.Now;

                if (toUpdate > System.TimeSpan.Zero)
                {
                    m_remainingTimeToUpdate.text = "あと" + Util.getTimetoString(toUpdate.Days, toUpdate.Hours, toUpdate.Minutes, toUpdate.Seconds);
                }
                else
                {
                    // When the time is zero or past due, the text shows zero once and updates
                    // stop.
                    m_isEnd = true;
                    m_remainingTimeToUpdate.text = "あと" + Util.getTimetoString(0, 0, 0, 0);
                }
            }
            else
            {
                m_isEnd = true;
                m_remainingTimeToUpdate.text = "あと" + Util.getTimetoString(0, 0, 0, 0);
            }
        }

        public void initialize(FacilityInfo facilityInfo, System.Action callBack)
        {
            // facilityInfo is captured, so every frame recomputes from the same object instead of
            // re-reading user data.
            setTime = () =>
            {
                setCompleteTime(facilityInfo);
            };

            if (setTime != null) setTime();

            // ボタンの処理
            m_closeBtn.onClick.AddListener(() =>
            {
                if (callBack != null) callBack();

                // 閉じれるようにしておく
                var ui = GameManager.getInstance.UI;
                ui.setInteractableCommonHeader(true);
                ui.setInteractiveMypageFooter(true);
                ui.setInteractableBackButton(true);
                OnClose(this.gameObject);
            });
        }

        // 残り時間の計算
        private void Update()
        {
            // Runs every frame and rewrites the text until m_isEnd is set.
            if(!m_isEnd && setTime != null) setTime();
        }
    }
}
