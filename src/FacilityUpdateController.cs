/*
 * Drives the upgrade panel for one user facility. It finds the master rows for the current and
 * next level, sets the state to executable, in progress or max level, and has the ContentsView
 * draw the matching preview. Start caches the master and user dictionaries that setFacilityState
 * reads, so initialize depends on Start having already run. The execution button opens a confirm
 * dialog, and a successful request there leads to a start dialog. The completion button opens a
 * money dialog that can call startCompletion. isCommunication allows only one completion request
 * at a time, and each reply reloads the view through updateContentsView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lambda.Net;
using UnityEngine;

namespace Lambda
{
    public class FacilityUpdateController : MonoBehaviour
    {
        [Header("SetVIew")]
        [SerializeField] private ContentsView _contentsView = null;

        [SerializeField] private GameObject _parentObj = null;

        // 施設情報
        private FacilityInfo _facilityInfo;

        // 施設ID
        private string _facilityId;

        // 各施設のName（日本語）
        private Dictionary<string, string> _facilityNameDic;

        /// <summary>
        /// The state is chosen by setFacilityState. checkState draws a preview for the first two
        /// values and nothing for MAXLEVEL, whose preview setFacilityState draws itself.
        /// </summary>
        public enum FacilityState
        {
            EXECUTION = 0, // 実行可能
            DURINGEXECUTION, // 実行中
            MAXLEVEL, // 最大レベル
        }

        // 施設アップデートの状態
        private FacilityState _facilityState;

        // 施設マスタ情報
        private Dictionary<string, List<MasterFacilityInfo>> _dicFacilityInfo;

        // 施設Type情報
        private Dictionary<string, List<MasterFacilityTypeInfo>> _dicFacilityTypeInfo;

        // ユーザー所持施設
        private List<FacilityInfo> _userFacilities;

        // 施設更新前の表示
        private Action setDispCondition;

        // 実行前のプレビュー
        private Action setDispExecutionPreview;

        // 施設更新中の表示
        private Action setDispDuringExecutionPreview;

        // 最大レベル
        private const int MAXLEVEL = 50;

        // 施設のステータス設定
        private Action<FacilityState> facilityStateSet;

        // やり直しボタン押下不可能にする
        private Action<bool> changeButtonInteractable;

        /// <summary>
        /// FacilityUpdateDialog casts the master unlock_type to this enum, so these values must
        /// follow the master numbering, which starts at 1.
        /// </summary>
        public enum UNLOCKTYPE
        {
            FACILITYLEVEL = 1, // 施設Level
            USERLEVEL, // ユーザーLevel
        }

        // 施設の現在レベルのマスタ情報
        private MasterFacilityInfo _nowLvMasterInfo;

        // 施設の次レベルのマスタ情報
        private MasterFacilityInfo _nextLvMasterInfo;

        // 施設更新で小判を使用するか聞くダイアログ
        private UIFacilityUpdateUseMoneyDialog m_updateUseKobanDialog;

        // 通信中かどうか
        private bool isCommunication = false;

        private void Start()
        {
            // The view calls back into these three handlers, and updateContentsView lets it ask
            // for a full reload.
            _contentsView.setButton(onClickExecutionBtn, onClickCompletionBtn, updateContentsView);
            _dicFacilityInfo = GameManager.getInstance.master.dicFacilityInfo;
            _dicFacilityTypeInfo = GameManager.getInstance.master.dicFacilityTypeInfo;
            _userFacilities = GameManager.getInstance.user.userFacilities;
        }

        /// <summary>
        /// Finds the facility by id in the user's list, and an id missing from the list leaves
        /// _facilityInfo null, so the next line throws. The callbacks are stored before
        /// setFacilityState because that method calls facilityStateSet at once.
        /// </summary>
        public void initialize(string facilityId, Dictionary<string, string> facilityNameDic, Action<FacilityState> facilityStateSet, Action<bool> changeButtonInteractable)
        {
            _facilityId = facilityId;
            _facilityInfo = GameManager.getInstance.user.userFacilities.FirstOrDefault(n => n.id == _facilityId);
            _contentsView.setFacilityID(_facilityInfo.id);
            this.facilityStateSet = facilityStateSet;
            this.changeButtonInteractable = changeButtonInteractable;
            _facilityNameDic = facilityNameDic;
            _contentsView.initUI(_facilityInfo, _facilityNameDic);
            setFacilityState();
            checkState();
        }

        // Viewを更新する
        private void updateContentsView()
        {
            // Re-reads the facility from the user list so the view shows the latest user data
            // after a request, then rebuilds in the same order as initialize.
            _facilityInfo = GameManager.getInstance.user.userFacilities.FirstOrDefault(n => n.id == _facilityId);
            _contentsView.initUI(_facilityInfo, _facilityNameDic);
            setFacilityState();
            checkState();
        }

        /// <summary>
        /// 施設の状態を設定する
        /// </summary>
        private void setFacilityState()
        {
            // Looks up the rows whose facility_lv equals level and level + 1. A facility id
            // missing from _dicFacilityInfo throws, while a missing row just gives null.
            var nowLvMasterInfo = _dicFacilityInfo[_facilityInfo.id].FirstOrDefault(n => n.facility_lv == _facilityInfo.level);
            var nextLvMasterInfo = _dicFacilityInfo[_facilityInfo.id].FirstOrDefault(n => n.facility_lv == _facilityInfo.level + 1);

            // The existence of a next-level row decides whether an upgrade is possible. For
            // example, at level 10 with rows for levels 1 to 10 only, the facility counts as max
            // level.
            if (nextLvMasterInfo != null)
            {
                // The previews are kept as closures over the rows found above, so checkState can
                // redraw them later without another lookup.
                setDispExecutionPreview = () =>
                {
                    _contentsView.setProductionPreview(nowLvMasterInfo, nextLvMasterInfo);
                    _contentsView.setDispExecutionPreview(nowLvMasterInfo, nextLvMasterInfo);
                };

                setDispDuringExecutionPreview = () =>
                {
                    _contentsView.setProductionPreview(nowLvMasterInfo, nextLvMasterInfo);
                    // Calling productionCompletion here runs none of its body; it only creates the
                    // iterator handed to the view. The last two callbacks reset the state to
                    // EXECUTION and disable the retry buttons.
                    _contentsView.setDispDuringExecutionPreview(
                        _facilityInfo,
                        1,
                        5,
                        productionCompletion(),
                        () => _facilityState = FacilityState.EXECUTION,
                        () => changeButtonInteractable(false));
                };

                // A null completionTime means no upgrade is running.
                if (_facilityInfo.completionTime == null)
                {
                    _facilityState = FacilityState.EXECUTION;
                    facilityStateSet(_facilityState);
                }
                else
                {
                    _facilityState = FacilityState.DURINGEXECUTION;
                    facilityStateSet(_facilityState);
                }

                // These fields are stored only in this branch. At max level they keep the rows
                // from the previous call, or stay null on the first call.
                _nowLvMasterInfo = nowLvMasterInfo;
                _nextLvMasterInfo = nextLvMasterInfo;
            }
            else
            {
                // facilityStateSet is not called in this branch, so the owner is not told about
                // this state.
                _facilityState = FacilityState.MAXLEVEL;
                _contentsView.setmaxlvProductionPreview(nowLvMasterInfo);
            }
        }

        /// <summary>
        /// 実行ボタンを押した時の処理
        /// </summary>
        private void onClickExecutionBtn()
        {
            // The dialog is parented to the canvas named UIFrontCanvas; if there is none, canvas
            // is null and canvas.transform throws.
            var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
            var ui = GameManager.getInstance.UI;
            var updateDialog = FacilityUpdateDialog.create(canvas.transform, Vector3.zero);
            // execFacilityUpdate is passed as the callback, and FacilityUpdateDialog runs it only
            // after its Research request succeeds.
            updateDialog.initialize(_facilityInfo, _nowLvMasterInfo, _nextLvMasterInfo, _facilityNameDic, execFacilityUpdate);
        }

        /// <summary>
        /// 施設更新の実行処理
        /// </summary>
        private void execFacilityUpdate()
        {
            // Re-reads the facility before the start dialog reads its completion time.
            _facilityInfo = GameManager.getInstance.user.userFacilities.FirstOrDefault(n => n.id == _facilityId);
            // ダイアログ表示
            var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
            var dialog =  UIFacilityUpdateStartDialog.create(canvas.transform, Vector3.zero);
            // ダイアログ閉じたらmypageの更新を行う
            dialog.initialize(_facilityInfo, () => updateContentsView());
        }

        /// <summary>
        /// 完了ボタン押下時の処理
        /// </summary>
        private void onClickCompletionBtn(bool isDuringExecution)
        {
            // The money dialog receives the reload handler and productionCompletionByUseKoban,
            // which it can call to finish the upgrade with money.
            var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
            m_updateUseKobanDialog = UIFacilityUpdateUseMoneyDialog.create(canvas.transform, Vector3.zero);
            m_updateUseKobanDialog.initialize(
                    _facilityInfo,
                    _nowLvMasterInfo,
                    _nextLvMasterInfo,
                    updateContentsView,
                    productionCompletionByUseKoban,
                    1,
                    5);
        }

        /// <summary>
        /// 生産完了(通信処理)
        /// </summary>
        /// <returns></returns>
        private IEnumerator productionCompletion()
        {
            // When no request is running, any money dialog this controller opened is closed before
            // the request goes out.
            if (!isCommunication && m_updateUseKobanDialog != null)
            {
                m_updateUseKobanDialog.OnClose(null);
            }

            // This inner callback shows either an error popup or the completion dialog.
            // startCompletion's wrapper then reloads the view and clears isCommunication.
            UnityEngine.Events.UnityAction<APIResult> _finishCallback = (_result) =>
            {
                // エラーだった場合、スマートフォン版ばりに適当な対応しとく
                if (_result.isError)
                {
                    var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();

                    DialogUtility.ShowCommmonMiniPopup(canvas.transform, "拡張を実行できませんでした", () =>
                    {
                        // The buttons are re-enabled only when the error popup is dismissed.
                        changeButtonInteractable(true);
                    });
                }
                else
                {
                    // ダイアログ表示
                    var canvas = GameManager.getInstance.UI.myPageMapMain.commonLayerSet.m_Canvases.Where(x => x.name == "UIFrontCanvas").FirstOrDefault();
                    var dialog = FacilityUpdateCompletionDialog.create(canvas.transform, Vector3.zero);
                    dialog.initialize(
                        _facilityInfo,
                        _nowLvMasterInfo,
                        _nextLvMasterInfo,
                        () =>
                        {
                            updateContentsView();
                            // やり直しボタン押下可能にする
                            changeButtonInteractable(true);
                        });
                }
            };

            // Yielding the nested coroutine makes this one finish only when startCompletion does.
            // Passing false sends the request without money. If a request is already running,
            // startCompletion stops at once and this callback never runs.
            yield return startCompletion(_finishCallback, false);
        }

        /// <summary>
        /// ボタンのインタラクト切り替え
        /// </summary>
        public void setButtonInteractable(bool isInteractable)
        {
            _contentsView.setButtonInteractable(isInteractable);
        }

        /// <summary>
        /// 小判を置いた生産完了(通信処理)
        /// </summary>
        /// <param name="finishCallback"></param>
        private void productionCompletionByUseKoban(UnityEngine.Events.UnityAction<APIResult> finishCallback)
        {
            // The coroutine runs on this component, so Unity stops it if this object is disabled
            // or destroyed.
            StartCoroutine(startCompletion(finishCallback, true));
        }

        /// <summary>
        /// 施設更新完了
        /// </summary>
        /// <param name="finishCallback"></param>
        /// <param name="isKobanUse">小判を使うかどうか</param>
        private IEnumerator startCompletion(UnityEngine.Events.UnityAction<APIResult> finishCallback, bool isKobanUse)
        {
            // 連打対策
            if (isCommunication)
            {
                yield break;
            }

            // The flag is set before the first yield, so a second tap in the same frame already
            // sees it.
            isCommunication = true;

            // Wraps the caller's callback so the view reload and flag reset happen after it, for
            // success and error alike.
            UnityEngine.Events.UnityAction<APIResult> _finishCallback = (_result) =>
            {
                if (finishCallback != null) finishCallback(_result);

                // mypageの施設情報更新
                updateContentsView();

                isCommunication = false;
            };

            // The coroutine waits here until CompleteResearch finishes and calls _finishCallback.
            yield return APICall.CompleteResearch(_finishCallback, _facilityId, isKobanUse);
        }

        /// <summary>
        /// 施設の更新状態を見て表示を切り替える
        /// </summary>
        public void checkState()
        {
            // MAXLEVEL has no case because setFacilityState already drew its preview. The null
            // checks cover a call made before setFacilityState built the closures.
            switch (_facilityState)
            {
                case FacilityState.EXECUTION:
                    if (setDispExecutionPreview != null) setDispExecutionPreview();
                    break;

                case FacilityState.DURINGEXECUTION:
                    if (setDispDuringExecutionPreview != null) setDispDuringExecutionPreview();
                    break;
            }
        }
    }
}
