/*
 * A popup that lets the player finish a running facility expansion at once by paying koban, with
 * the remaining time and the cost shown and refreshed every frame. create builds it from the
 * prefab, and initialize must follow, because it stores the rates and facility data, wires both
 * buttons and turns on the per-frame refresh. The completion button either opens a purchase dialog
 * when the balance is short or passes a result callback to the caller's startComplete delegate. On
 * success a coroutine reloads facility data, closes this popup and opens the completion dialog.
 */
using Lambda.Net;
using Lambda.UGUILibrary;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
    public class UIFacilityUpdateUseMoneyDialog : BGManagedPopup
    {
        [Header("useMoney dialog")]
        [SerializeField] private TMPro.TextMeshProUGUI m_useMoneyPopup_completionTimeText;
        [Space(3.0f)]
        [SerializeField] private TMPro.TextMeshProUGUI m_needMoneyText;          // 消費コバン 
        [SerializeField] private CustomButton m_completionBtn;          // 完了時間へ選択ボタン
        [SerializeField] private TMPro.TextMeshProUGUI m_completionBtnText;     // 完了ボタンのテキスト

        [SerializeField] private CustomButton m_closeBtn;               // 閉じるボタン

        /// <summary>
        /// Together with m_rateTime this sets the price: m_rateKoban koban for each started block
        /// of m_rateTime minutes.
        /// </summary>
        private int m_rateKoban;    //  短縮する際のレート(コバン)
        private int m_rateTime;     //  短縮する際のレート(分)

        private int m_needMoney;    //  必要金額

        private FacilityInfo m_facilityInfo;    //  設備の拡張情報

        /// <summary>
        /// True while Update should keep refreshing; initialize sets it, and updatePreview clears
        /// it once the completion time has passed.
        /// </summary>
        private bool m_isDuringExecution;
        public const string Prefab_Path_FacilityUpdateUseMoneyDialog = "Prefabs/UI/FacilityUpdate/UIFacilityUpdateUseMoneyDialog";

        public static UIFacilityUpdateUseMoneyDialog create(Transform popupParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            var dialog = UIPopupBase.CreatePopup<UIFacilityUpdateUseMoneyDialog>(Prefab_Path_FacilityUpdateUseMoneyDialog, popupParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
            dialog.isAutoDestroy = true;
            dialog.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
            return dialog;
        }

        /// <summary>
        /// 完了時間へ選択を更新する
        /// </summary>
        /// <param name="facilityInfo"></param>
        void updatePreview(FacilityInfo facilityInfo)
        {
            var diffTime = (TimeSpan)(facilityInfo.completionTime - Util.Now);
            // While time remains, the cost is the remaining minutes divided by m_rateTime, rounded
            // up, times m_rateKoban. For example, rateKoban 10, rateTime 15 and 31 minutes left
            // give ceil(2.07) = 3 blocks, so 30 koban. Otherwise the refresh stops, the cost drops
            // to zero and the completion button is disabled and greyed.
            if (diffTime > TimeSpan.Zero)
            {
                // 完了時間のテキスト更新
                m_useMoneyPopup_completionTimeText.text = "あと" + Util.getTimetoString(diffTime.Days, diffTime.Hours, diffTime.Minutes, diffTime.Seconds);
                // 必要金額更新
                m_needMoney = m_rateKoban * (int)Math.Ceiling(diffTime.TotalMinutes / m_rateTime);
                m_needMoneyText.text = m_needMoney.ToString("N0");
            }
            else
            {
                // 拡張完了
                m_isDuringExecution = false;
                // 完了時間のテキスト更新
                m_useMoneyPopup_completionTimeText.text = "あと" + Util.getTimetoString(TimeSpan.Zero.Days, TimeSpan.Zero.Hours, TimeSpan.Zero.Minutes, TimeSpan.Zero.Seconds);
                //  必要金額をリセットする
                m_needMoney = 0;
                //  完了ボタンを非活性にする
                m_completionBtn.interactable = false;
                //  完了ボタンのテキストの色を変える
                m_completionBtnText.color = (Color32)new Color32(191, 192, 194, 255);   // 灰色
            }
        }

        #region Command
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="facilityInfo">        表示するのに使用する情報  </param>
        /// <param name="updateContentsView">  完了時に呼び出すコールバック </param>
        public void initialize(FacilityInfo facilityInfo, MasterFacilityInfo oldMasterFacility, MasterFacilityInfo newMasterFacility, Action updateContentsView, Action<UnityAction<APIResult>> startComplete, int rateKoban, int rateTime)
        {
            m_rateKoban = rateKoban;
            m_rateTime = rateTime;
            m_facilityInfo = facilityInfo;

            // Run once here so the time and cost texts are filled before the first frame.
            updatePreview(facilityInfo);

            // コールバックがある場合のみ完了ボタンを有効にする
            if (updateContentsView != null)
            {
                // The listener reads the facilityInfo argument again at click time rather than
                // relying on the cached text.
                m_completionBtn.onClick.AddListener(()=> {
                    var diffTime = (TimeSpan)(facilityInfo.completionTime - Util.Now);
                    // 1秒以下なら反応しない。
                    if (diffTime < new TimeSpan(0, 0, 1))
                    {
                        return;
                    }

                    // UIを変更するために出しているPopupLayerを見つける
                    var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();

                    // Compares the balance against the cost from the latest per-frame refresh.
                    if (GameManager.getInstance.user.userBaseInfo.koban < m_needMoney)
                    {
                        // コバンが足りない場合は購入ダイアログを出す
                        FacilityUpdateBuyMoneyDialog dialog = FacilityUpdateBuyMoneyDialog.create(canvas.transform, Vector3.zero, 0, true, false);
                        // Closing the purchase dialog also closes this popup.
                        dialog.initialize(m_needMoney, () => OnClose());
                    }
                    else
                    {
                        // すぐに拡張するリクエストを送る
                        if (updateContentsView != null)
                        {
                            // Both buttons stay disabled while the request runs; on error they are
                            // not re-enabled, because the error dialog closes the popup instead.
                            m_completionBtn.interactable = false;
                            m_closeBtn.interactable = false;

                            // 要求用コールバック
                            UnityAction<APIResult> action = (APIResult _result) =>
                            {
                                if (_result.isError == true)
                                {
                                    // エラー発生
                                    DialogUtility.ShowCommonDialog("エラー", "拡張できませんでした", "閉じる", () => OnClose(), dialogStyle: DialogCommon.Style.Mini);
                                    return;
                                }
                                else
                                {
                                    StartCoroutine(updateFacilityDataAndOpenResultDialog(oldMasterFacility, newMasterFacility, updateContentsView));
                                }
                            };
                            // The caller's delegate sends the request and must call action with
                            // its result.
                            startComplete.Invoke(action);
                        }
                    }
                });
            }

            // The close button is wired even when no callback was given, so the popup can always
            // be dismissed.
            m_closeBtn.onClick.AddListener(()=> OnClose());
            // Set after the first preview, so even an expansion that has already finished is
            // refreshed once more by Update, which clears the flag again.
            m_isDuringExecution = true;
        }

        IEnumerator updateFacilityDataAndOpenResultDialog(MasterFacilityInfo oldMasterFacility, MasterFacilityInfo newMasterFacility, Action callback)
        {
            // Waits for the facility data to reload so the completion dialog shows the updated
            // state.
            yield return APICall.GetFacilityData(null);

            if (callback != null)
            {
                // This popup is closed first, and the completion dialog is then opened on the
                // front canvas with the stored facility info.
                OnClose();
                var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
                FacilityUpdateCompletionDialog dialog = FacilityUpdateCompletionDialog.create(canvas.transform, Vector3.zero, 0, true, false);
                dialog.initialize(m_facilityInfo, oldMasterFacility, newMasterFacility, callback);
            }
        }
        #endregion
        
        /// <summary>
        /// Refreshes the countdown and cost every frame until the expansion completes or initialize
        /// has not yet run.
        /// </summary>
        void Update()
        {
            // 拡張していない場合は更新しない
            if(m_isDuringExecution == false)
            {
                return;
            }

            updatePreview(m_facilityInfo);
        }
    }
}
