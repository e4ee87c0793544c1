/*
 * Slides registered HUD panels between an out position and an in position and fades them through
 * their CanvasGroup. Each HUDInfo in m_uiList carries an anchor plus in and out offsets.
 * updatePosition maps a progress value, 0 for out and 1 for in, to a point between the two
 * positions derived from a fixed basis point, and it also sets alpha. fadein and fadeout drive
 * that progress with LeanTween value tweens, either for one panel chosen by index or name, or for
 * every isAuto panel when the index is -1. Panels are identified by list index, so removing one
 * shifts the indices of those after it, and Awake registers the manager with GameManager's UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lambda
{
    public class HUDManager : MonoBehaviour
    {
        /// <summary>
        /// Order matters here: the list index is the id used by addUI, removeUI, fadein, fadeout
        /// and cancelTween, and it is the key in m_tweenIds.
        /// </summary>
        [HeaderAttribute("UI Object")]
        [SerializeField]
        /// <summary>
        /// UIリスト
        /// </summary>
        public List<HUDInfo> m_uiList;

        public RectTransform m_offsetTransform;

        /// <summary>
        /// イン位置を計算済みか
        /// </summary>
        private bool m_bCalcBasisPos = false;

        /// <summary>
        /// セーフエリアを考慮するか
        /// </summary>
        [SerializeField]
        private bool m_useSafeArea = false;

        /// <summary>
        /// Both anime speeds are tween durations in seconds, so a larger value means a slower
        /// slide.
        /// </summary>
        [HeaderAttribute("Setting")]
        [SerializeField]
        /// <summary>
        /// インアニメ時間
        /// </summary>
        public float m_inAnimeSpeed = 2.0f;

        /// <summary>
        /// アウトアニメ時間
        /// </summary>
        public float m_outAnimeSpeed = 2.0f;

        /// <summary>
        /// Every updatePosition call writes m_progress, whichever panel it targets, and nothing
        /// inside this class reads it.
        /// </summary>
        [HeaderAttribute("Info")]
        [SerializeField]
        /// <summary>
        /// インアウトの進行度
        /// </summary>
        public float m_progress = 1.0f;

        /// <summary>
        /// ベース位置
        /// </summary>
        private Vector2 m_basisPos = Vector3.zero;

        /// <summary>
        /// 実行中トゥイーンID（インデックス別）
        /// </summary>
        private Dictionary<int, int> m_tweenIds = new Dictionary<int, int>();


        /// <summary>
        /// インアウトオブジェクト
        /// </summary>
        [Serializable]
        public class HUDInfo
        {
            /// <summary>
            /// 名称
            /// </summary>
            public string name;

            /// <summary>
            /// UIオブジェクト
            /// </summary>
            public GameObject ui;

            /// <summary>
            /// UIグループオブジェクト
            /// </summary>
            public CanvasGroup uiGroup;

            /// <summary>
            /// 基準ポイント
            /// </summary>
            public TextAnchor anchor = TextAnchor.MiddleCenter;

            /// <summary>
            /// インの座標
            /// </summary>
            public Vector2 inPositon = Vector2.zero;

            /// <summary>
            /// アウトの座標
            /// </summary>
            public Vector2 outPositon = Vector2.zero;

            /// <summary>
            /// 自動動作フラグ
            /// </summary>
            public bool isAuto = true;

            /// <summary>
            /// インしているか
            /// </summary>
            [NonSerialized]
            public bool isIn = false;
        }

        [ContextMenu("Fade in")]
        public void testfadein() {
            fadein();
        }

        [ContextMenu("Fade out")]
        public void testfadeout() {
            fadeout();
        }

        private void Awake()
        {
            // Other code reaches this manager through GameManager.getInstance.UI.HUD, so only one
            // HUDManager is registered there at a time.
            GameManager.getInstance.UI.HUD = this;
            m_useSafeArea = AppManager.getInstance.isUseSafeAreaDevice();
        }

        // Use this for initialization
        void Start()
        {
            // updatePosition also calls setBasisPosition when the flag is unset, so positioning
            // done before Start still uses the basis point.
            setBasisPosition();
        }
        private void OnDedstory()
        {
            GameManager.getInstance.UI.HUD = null;
        }

        /// <summary>
        /// UI追加
        /// </summary>
        /// <param name="info">情報</param>
        /// <returns>インデックス</returns>
		public int addUI(HUDInfo info)
        {
            // The returned index is the new item's position in the list, and it stays valid only
            // until an earlier item is removed.
            int ret = m_uiList.Count;
            m_uiList.Add(info);
            return ret;
        }

        /// <summary>
        /// UI削除
        /// </summary>
        /// <param name="idx">インデックス</param>
        public void removeUI(int idx)
        {
            // An index outside the list does nothing. Remove deletes the first list entry that is
            // the same HUDInfo reference, which is entry i unless that object was added more than
            // once.
            for(int i = 0; i < m_uiList.Count; i++){
                if (idx == i) {
                    m_uiList.Remove(m_uiList[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// インする
        /// </summary>
		public void fadein(string name, Action complateCallback = null, bool notOpenOnFailure = true)
        {
            int idx = findUIIdx(name);
            // When the name is missing and notOpenOnFailure is false, idx stays -1 and the call
            // animates every isAuto panel instead.
            if (idx == -1)
            { 
                if (notOpenOnFailure) {
                    return;
                }
            }
            fadein(complateCallback, idx);
        }

        /// <summary>
        /// アウトする
        /// </summary>
        public void fadeout(string name, Action complateCallback = null, bool notOpenOnFailure = true)
        {
            // The same fallback applies as in fadein: a missing name with notOpenOnFailure false
            // fades out every isAuto panel.
            int idx = findUIIdx(name);
            if (idx == -1) {
                if (notOpenOnFailure) {
                    return;
                }
            }
            fadeout(complateCallback, idx);
        }
        /// <summary>
        /// インする
        /// </summary>
        public void fadein(Action completeCallback = null, int idx = -1)
        {
            // Cancels any running in or out tween for the same panel (or all, for idx -1) so two
            // tweens never fight over the positions.
            cancelTween(idx);
            // Snapping to progress 0 first makes the slide always start from fully out, even when
            // the panel was partway in.
            updatePosition(0.0f, idx);
            // The tween id is stored under idx, including -1 for the all-panels case, so
            // cancelTween can stop it later. EaseOutBack overshoots past 1 near the end, so
            // positions briefly go beyond the in point, and isIn stays false until onComplete
            // snaps to exactly 1.
            m_tweenIds[idx] = LeanTween.value(gameObject, 0.0f, 1.0f, m_inAnimeSpeed).setOnUpdate((value) =>
            {
                updatePosition(value, idx);
            }).setOnComplete(() =>
            {
                // The completion callback runs after this final snap, so it sees isIn set to true
                // for the animated panels.
                updatePosition(1.0f, idx);
                if (completeCallback != null)
                {
                    completeCallback();
                }
            }).setEaseOutBack().uniqueId;
        }

        /// <summary>
        /// アウトする
        /// </summary>
        public void fadeout(Action completeCallback = null, int idx = -1)
        {
            cancelTween(idx);
            // The out slide always starts from fully in, whatever the current position is.
            updatePosition(1.0f, idx);
            // EaseInCubic stays within 0 to 1, so unlike fadein this slide does not overshoot.
            m_tweenIds[idx] = LeanTween.value(gameObject, 1.0f, 0.0f, m_outAnimeSpeed).setOnUpdate((value) =>
            {
                updatePosition(value, idx);
            }).setOnComplete(() =>
            {
                // Progress 0 marks the panels as out, sets alpha to 0 and turns off
                // blocksRaycasts, so a hidden panel stops taking input.
                updatePosition(0.0f, idx);
                if (completeCallback != null)
                {
                    completeCallback();
                }
            }).setEaseInCubic().uniqueId;
        }

        /// <summary>
        /// With a negative idx, every LeanTween on this GameObject is cancelled. That includes
        /// per-panel tweens, because all of them are created on gameObject. With an index, only the
        /// id stored for it is cancelled. Ids stay in m_tweenIds after a tween ends, so the stored
        /// id may belong to a tween that has already finished.
        /// </summary>
        private void cancelTween(int idx)
        {
            int id;
            if (idx < 0)
            {
                LeanTween.cancel(gameObject);
            }
            else if (m_tweenIds.TryGetValue(idx, out id))
            {
                LeanTween.cancel(id);
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        [ContextMenu("Init Position")]
        void initPosition() {
            // This helper and the two context-menu helpers below it preview the fully in, fully
            // out and halfway poses for all isAuto panels.
            updatePosition(1.0f);
        }

        /// <summary>
        /// アウト時の位置
        /// </summary>
        [ContextMenu("Out Position")]
        void outPosition() {
            updatePosition(0.0f);
        }

        /// <summary>
        /// 中間位置
        /// </summary>
        [ContextMenu("half Position")]
        void halfPosition() {
            updatePosition(0.5f);
        }

        /// <summary>
        /// UIインデックス検索
        /// </summary>
        /// <param name="uiname"></param>
        /// <returns></returns>
        private int findUIIdx(string uiname)
        {
            // Returns the index of the first entry with the name, or -1. An entry that repeats an
            // earlier name is never found here.
            for (int i = 0; i < m_uiList.Count; i++)
            {
                if (m_uiList[i].name == uiname)
                    return i;
            }
            return -1;
        }


        public GameObject findUI(string uiname)
        {
            for (int i = 0; i < m_uiList.Count; i++)
            {
                if (m_uiList[i].name == uiname)
                    return m_uiList[i].ui;
            }
            return null;
        }
        public bool isUIFadein(string uiname)
        {
            for (int i = 0; i < m_uiList.Count; i++)
            {
                // Only the first entry with the name is checked. isIn is true only after a slide
                // has ended at exactly progress 1, so it reads false while the tween runs.
                if (m_uiList[i].name == uiname)
                {
                    if (m_uiList[i].isIn) {
                        return true;
                    }
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// 位置更新
        /// </summary>
        public void updatePosition(float progress, int idx = -1)
        {
            if (m_bCalcBasisPos == false) {
                setBasisPosition();
            }

            m_progress = progress;

            for (int i = 0; i < m_uiList.Count; i++)
            {
                // With an index, only that panel moves, whatever its isAuto value. With a negative
                // index, only panels whose isAuto is true move. An index past the end moves
                // nothing.
                if (idx >= 0)
                {
                    if (i != idx)
                    {
                        continue;
                    }
                }
                else {
                    if (m_uiList[i].isAuto == false) {
                        continue;
                    }
                }

                if (m_uiList[i].ui != null)
                {
                    Vector2 inPosition = Vector2.zero;
                    Vector2 outPositon = Vector2.zero;
                    // Offsets are applied from the basis point, mirrored by anchor. Left anchors
                    // use x = -270 plus the offset and right anchors 270 minus it; upper anchors
                    // use y = 480 minus the offset and lower anchors -480 plus it. Example:
                    // UpperRight with inPositon (20, 30) gives (250, 450).
                    switch (m_uiList[i].anchor)
                    {
                        case TextAnchor.UpperLeft:
                            inPosition.x = m_basisPos.x + m_uiList[i].inPositon.x;
                            inPosition.y = m_basisPos.y - m_uiList[i].inPositon.y;
                            outPositon.x = m_basisPos.x + m_uiList[i].outPositon.x;
                            outPositon.y = m_basisPos.y - m_uiList[i].outPositon.y;
                            break;
                        case TextAnchor.UpperCenter:
                            inPosition.x = m_uiList[i].inPositon.x;
                            inPosition.y = m_basisPos.y - m_uiList[i].inPositon.y;
                            outPositon.x = m_uiList[i].outPositon.x;
                            outPositon.y = m_basisPos.y - m_uiList[i].outPositon.y;
                            break;
                        case TextAnchor.UpperRight:
                            inPosition.x = -m_basisPos.x - m_uiList[i].inPositon.x;
                            inPosition.y = m_basisPos.y - m_uiList[i].inPositon.y;
                            outPositon.x = -m_basisPos.x - m_uiList[i].outPositon.x;
                            outPositon.y = m_basisPos.y - m_uiList[i].outPositon.y;
                            break;
                        case TextAnchor.MiddleLeft:
                            inPosition.x = m_basisPos.x + m_uiList[i].inPositon.x;
                            inPosition.y = m_uiList[i].inPositon.y;
                            outPositon.x = m_basisPos.x + m_uiList[i].outPositon.x;
                            outPositon.y = m_uiList[i].outPositon.y;
                            break;
                        case TextAnchor.MiddleRight:
                            inPosition.x = -m_basisPos.x - m_uiList[i].inPositon.x;
                            inPosition.y = m_uiList[i].inPositon.y;
                            outPositon.x = -m_basisPos.x - m_uiList[i].outPositon.x;
                            outPositon.y = m_uiList[i].outPositon.y;
                            break;
                        case TextAnchor.LowerLeft:
                            inPosition.x = m_basisPos.x + m_uiList[i].inPositon.x;
                            inPosition.y = -m_basisPos.y + m_uiList[i].inPositon.y;
                            outPositon.x = m_basisPos.x + m_uiList[i].outPositon.x;
                            outPositon.y = -m_basisPos.y + m_uiList[i].outPositon.y;
                            break;
                        case TextAnchor.LowerCenter:
                            inPosition.x = m_uiList[i].inPositon.x;
                            inPosition.y = -m_basisPos.y + m_uiList[i].inPositon.y;
                            outPositon.x = m_uiList[i].outPositon.x;
                            outPositon.y = -m_basisPos.y + m_uiList[i].outPositon.y;
                            break;
                        case TextAnchor.LowerRight:
                            inPosition.x = -m_basisPos.x - m_uiList[i].inPositon.x;
                            inPosition.y = -m_basisPos.y + m_uiList[i].inPositon.y;
                            outPositon.x = -m_basisPos.x - m_uiList[i].outPositon.x;
                            outPositon.y = -m_basisPos.y + m_uiList[i].outPositon.y;
                            break;
                        // MiddleCenter and any other anchor use the offsets as absolute positions.
                        default:
                            inPosition.x = m_uiList[i].inPositon.x;
                            inPosition.y = m_uiList[i].inPositon.y;
                            outPositon.x = m_uiList[i].outPositon.x;
                            outPositon.y = m_uiList[i].outPositon.y;
                            break;
                    }
                    Vector2 vec = m_uiList[i].ui.transform.localPosition;
                    // This is an exact comparison: only progress 1.0 snaps to the in point and
                    // sets isIn, while overshoot values above 1 take the interpolation branch.
                    if (progress == 1.0f)
                    {
                        vec = inPosition;
                        m_uiList[i].isIn = true;
                    }
                    else if (progress <= 0.0f)
                    {
                        vec = outPositon;
                        m_uiList[i].isIn = false;
                    }
                    else
                    {
                        // Example: out (0, -100), in (0, 50) and progress 0.4 give win (0, 60), so
                        // y = -100 + 60 = -40.
                        Vector2 win = (inPosition - outPositon) * progress;
                        vec.x = outPositon.x + win.x;
                        vec.y = outPositon.y + win.y;
                        m_uiList[i].isIn = false;
                    }
                    m_uiList[i].ui.transform.localPosition = vec;

                    if (m_uiList[i].uiGroup != null) {
                        // Alpha follows progress, so the panel fades along with its slide;
                        // blocksRaycasts is off only at exactly 0.
                        m_uiList[i].uiGroup.alpha = progress;
                        if (m_uiList[i].uiGroup.alpha == 0.0f) {
                            m_uiList[i].uiGroup.blocksRaycasts = false;
                        }
                        else {
                            m_uiList[i].uiGroup.blocksRaycasts = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 最新の状態に更新
        /// </summary>
        public void requestUpdate() {
            // The header and each of the two footers are refreshed only when present, while ui
            // itself is used without a null check.
            UIManager ui = GameManager.getInstance.UI;
            if (ui.uiCommonHeader != null) {
                ui.uiCommonHeader.requestUpdate();
            }
            if (ui.uiMapFooter != null)
            {
                ui.uiMapFooter.requestUpdate();
            }
            if (ui.uiMyPageFooter != null)
            {
                ui.uiMyPageFooter.requestUpdate();
            }
        }

        /// <summary>
        /// The basis point is fixed and shared by all anchors, and setting the flag stops
        /// updatePosition from calling this again.
        /// </summary>
        private void setBasisPosition()
        {
            m_basisPos.x = -270f;
            m_basisPos.y = 480f;
            m_bCalcBasisPos = true;
        }
    }
}
