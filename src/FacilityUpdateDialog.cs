/*
 * Confirmation popup for starting a facility upgrade. initialize fills in the icon, name and
 * description, and checks the current level's resource cost and unlock rule against user data. The
 * execute button is enabled only when every applicable condition holds. Pressing it locks both
 * buttons and starts startExecute, which sends the Research request. On error, that request
 * restores the tutorial step and re-enables the buttons after the error dialog closes. On success,
 * it calls the controller's execFacilityUpdate and closes the popup.
 */
using System.Collections;
using Lambda.Net;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;

namespace Lambda
{
    public class FacilityUpdateDialog : BGManagedPopup
    {
        [Header("SetObj")]
        [SerializeField] private TextMeshProUGUI m_facilityName = default;
        [SerializeField] private TextMeshProUGUI m_facilityDesc = default;
        [SerializeField] private Image m_facilityImage = default;
        [SerializeField] GameObject m_conditionCheck1 = default;
        [SerializeField] GameObject m_conditionCheck2 = default;
        [SerializeField] GameObject m_conditionCheck3 = default;
        [SerializeField] private TextMeshProUGUI m_condition1 = default;
        [SerializeField] private TextMeshProUGUI m_condition2 = default;
        [SerializeField] private TextMeshProUGUI m_condition3 = default;

        [Space(3)]
        [Header("BtnObj")]
        [SerializeField] private CustomButton m_closeButton = null;
        [SerializeField] private CustomButton m_executionButton = null;
        [SerializeField] private TextMeshProUGUI m_executionButtonText = null;

        // 実行処理のコールバック
        private Action execFacilityUpdate;

        // 施設ID
        private string m_facilityId;

        /// <summary>
        /// create loads the popup prefab from this resource path.
        /// </summary>
        public const string Prefab_Path_FacilityUpdateDialog = "Prefabs/UI/FacilityUpdate/FacilityUpdateDialog";

        [Header("Color Set")]
        [SerializeField] private Color32 m_enabledColor = new Color32(255, 247, 205, 255);
        [SerializeField] private Color32 m_disabledColor = new Color32(191, 192, 194, 255);
        [SerializeField] private Color32 m_redColor = new Color32(255, 58, 58, 205);

        /// <summary>
        /// Returns null when CreatePopup does. Otherwise it sets isAutoDestroy and zeroes
        /// sizeDelta, which, with stretched anchors, makes the popup match its parent's size.
        /// </summary>
        public static FacilityUpdateDialog create(Transform popUpParent, Vector3 localPos, int siblingIndex = 0, bool autoSetSiblingIndex = true, bool setParentLayer = false)
        {
            FacilityUpdateDialog dialog = CreatePopup<FacilityUpdateDialog>(Prefab_Path_FacilityUpdateDialog, popUpParent, siblingIndex, localPos, autoSetSiblingIndex, setParentLayer);
            if (dialog == null)
            {
                return null;
            }
            dialog.isAutoDestroy = true;

            dialog.gameObject.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
            return dialog;
        }

        private void Awake()
        {
            // Listeners are added in Awake, once per instance, before initialize can run.
            m_closeButton.onClick.AddListener(() => OnClose(m_closeButton.gameObject));

            m_executionButton.onClick.AddListener(() =>
            {
                // 連続入力対策
                m_executionButton.interactable = false;
                m_closeButton.interactable = false;

                // 実行処理を開始（その前にチュートリアル処理）
                StartCoroutine(startExecute());
            });
        }

        /// <summary>
        /// 全体初期化
        /// </summary>
        /// <param name="facilityInfo"></param>
        /// <param name="nowLvMasterInfo"></param>
        /// <param name="nextLvMasterInfo"></param>
        public void initialize(FacilityInfo facilityInfo, MasterFacilityInfo nowLvMasterInfo, MasterFacilityInfo nextLvMasterInfo, Dictionary<string, string> facilityNameDic, Action execFacilityUpdate)
        {
            // The id is kept for the Research request that startExecute sends.
            m_facilityId = facilityInfo.id;

            this.execFacilityUpdate = execFacilityUpdate;

            var masteInfo = GameManager.getInstance.master;

            // When no icon is found, the prefab's own sprite stays.
            var icon = UIResourceStorage.getInstance().getImage(facilityInfo.id, UIResourceStorage.ImageResourceCategory.FacilityIcon);

            if (icon != null)
            {
                m_facilityImage.sprite = icon.sprite;
            }

            // 施設名
            m_facilityName.text = facilityNameDic[nowLvMasterInfo.facility_id];

            // 施設概要
            var facilityTypeDic = GameManager.getInstance.master.dicFacilityTypeInfo;
            // Picks the type row whose name equals the facility's display name; with no match,
            // facilityTypeMaster is null and the next line throws. facilityNameDic must contain
            // both nowLvMasterInfo.facility_id and facilityInfo.id.
            var facilityTypeMaster = facilityTypeDic[facilityInfo.facilityType].FirstOrDefault(n => n.name == facilityNameDic[facilityInfo.id]);
            m_facilityDesc.text = facilityTypeMaster.desc;

            // 実行条件の判定
            // リソース回収権の分岐
            var isExecutableResource = true;
            var isExecutableUnlock = true;
            var isExecutableTime = true;

            // A zero cost skips the resource check; for example, expense_num 0 leaves
            // isExecutableResource true and m_condition1 as set in the prefab.
            if (nowLvMasterInfo.expense_num != 0)
            {
                // Only the two listed expense types are checked, and any other type leaves the
                // flag true. "N0" formats with the current culture's group separators, so 12000
                // becomes 12,000.
                switch (nowLvMasterInfo.expense_type)
                {
                    case "20001":
                        m_condition1.text = "必要資源 銭：" + nowLvMasterInfo.expense_num.ToString("N0");
                        checkConditionObj(m_condition1, m_conditionCheck1, GameManager.getInstance.user.money >= nowLvMasterInfo.expense_num);
                        isExecutableResource = GameManager.getInstance.user.money >= nowLvMasterInfo.expense_num;
                        break;

                    case "20101":
                        m_condition1.text = "必要資源 兵糧：" + nowLvMasterInfo.expense_num.ToString("N0");
                        checkConditionObj(m_condition1, m_conditionCheck1, GameManager.getInstance.user.provisions >= nowLvMasterInfo.expense_num);
                        isExecutableResource = GameManager.getInstance.user.provisions >= nowLvMasterInfo.expense_num;
                        break;
                }
            }

            // 解禁条件の分岐
            if (nowLvMasterInfo.unlock_flg)
            {
                // A value of 1 selects the facility-level rule and 2 the user-level rule; any
                // other value matches no case and leaves the flag true.
                switch ((FacilityUpdateController.UNLOCKTYPE)nowLvMasterInfo.unlock_type)
                {
                    case FacilityUpdateController.UNLOCKTYPE.FACILITYLEVEL:
                        {
                            m_condition2.text = facilityNameDic[nowLvMasterInfo.unlock_facility.ToString()] + "の施設Lvが" + nowLvMasterInfo.unlock_lv + "に到達";
                        }

                        var facilityInfos = GameManager.getInstance.user.userFacilities;
                        // The unlock facility's id is compared as a string. If the user does not
                        // own that facility, conditionFacilityInfo is null and the next line
                        // throws.
                        var conditionFacilityInfo = facilityInfos.FirstOrDefault(n => n.id == nowLvMasterInfo.unlock_facility.ToString());
                        checkConditionObj(m_condition2, m_conditionCheck2, conditionFacilityInfo.level >= nowLvMasterInfo.unlock_lv);
                        isExecutableUnlock = conditionFacilityInfo.level >= nowLvMasterInfo.unlock_lv;
                        break;

                    case FacilityUpdateController.UNLOCKTYPE.USERLEVEL:
                        {
                            var user = GameManager.getInstance.user;
                            // For example, with unlock_lv 10 and user level 12, the check mark
                            // shows and isExecutableUnlock is true.
                            m_condition2.text = "段位が" + nowLvMasterInfo.unlock_lv + "に到達";
                            checkConditionObj(m_condition2, m_conditionCheck2, user.level >= nowLvMasterInfo.unlock_lv);
                            m_executionButton.interactable = user.level == nowLvMasterInfo.unlock_lv;
                            m_executionButtonText.color = user.level == nowLvMasterInfo.unlock_lv ? m_enabledColor : m_disabledColor;
                            isExecutableUnlock = user.level >= nowLvMasterInfo.unlock_lv;
                        }
                        break;
                }
            }

            // Sets the final button state from the flags, replacing any value set in the
            // user-level case. For example, having enough resources but an unmet unlock level
            // disables the button.
            m_executionButton.interactable = isExecutableResource && isExecutableUnlock && isExecutableTime;
            m_executionButtonText.color = (isExecutableResource && isExecutableUnlock && isExecutableTime) ? m_enabledColor : m_disabledColor;
        }

        // 実行処理（チュートリアルとか）
        IEnumerator startExecute()
        {
            // The tutorial step is read when the reply arrives. On error, it is written back when
            // the error dialog is closed.
            UnityEngine.Events.UnityAction<APIResult> _finishCallback = (_result) =>
            {
                // チュートリアル状態を取得しとく
                var tstep = GameManager.getInstance.user.TutorialStatus(TUTORIAL.FACILITY);

                // チュートリアルマスク
                TutorialController.instance.hideTutorialMask();

                // UIManager取得しとく
                var ui = GameManager.getInstance.UI;

                // エラーだったら適当に対応しとく
                if (_result.isError)
                {
                    // 表示順はMiniDialogの方が上になる
                    DialogUtility.ShowCommonDialog("エラー", "拡張に失敗しました", "閉じる", () =>
                    {
                        // チュートリアル状態を戻す
                        GameManager.getInstance.user.setTutorialStatus(TUTORIAL.FACILITY, tstep);
                        
                        // 閉じれるようにする
                        ui.setInteractableCommonHeader(true);
                        // Re-enables the shared header, footer and back button along with this
                        // dialog's buttons, so the user can retry or leave.
                        ui.setInteractiveMypageFooter(true);
                        ui.setInteractableBackButton(true);
                        m_executionButton.interactable = true;
                        m_closeButton.interactable = true;
                    }, DialogCommon.Style.Mini);
                }
                else
                {
                    // 実行処理
                    if (execFacilityUpdate != null) execFacilityUpdate();

                    // 閉じれるようにしておく
                    ui.setInteractableCommonHeader(true);
                    // The success path re-enables the same shared UI after execFacilityUpdate has
                    // opened the start dialog, then closes this popup.
                    ui.setInteractiveMypageFooter(true);
                    ui.setInteractableBackButton(true);
                    OnClose(null);
                }
            };

            // 拡張API（通信処理）
            yield return APICall.Research(_finishCallback, m_facilityId);
        }

        /// <summary>
        /// Conditionの参照元の文字色を設定する
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="flg"></param>
        private void checkConditionObj(TextMeshProUGUI condition, GameObject conditionCheck, bool flg)
        {
            // A met condition gets the enabled colour and a visible check mark, while an unmet one
            // turns red with the mark hidden.
            condition.color = flg ? m_enabledColor : m_redColor;
            conditionCheck.SetActive(flg);
        }
    }
}
