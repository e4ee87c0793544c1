/*
 * Builds a camera movement box from two corner points: a centre, a size and a Bounds. The
 * component runs in edit mode as well as at runtime. Start computes the box once and turns
 * alwaysUpdate off. After that, Update recomputes the box every frame only while alwaysUpdate is
 * switched back on.
 */
using UnityEngine;

namespace Lambda
{
    /// <summary>
    /// バトルフィールドのカメラエリアのサイズ設定ツール
    /// 対象：各フィールドのルートオブジェクト
    /// </summary>
    [ExecuteInEditMode]
    public class CameraAreaSetting : MonoBehaviour 
    {
        [Header("カメラ通常時移動エリア設定")]
        // 通常時移動エリア左下前
        public Vector3 m_bottomLeftForward;
        // 通常時移動エリア右上後ろ
        public Vector3 m_topRightBack;

        [Header("カメラエリア関連BOX情報※計算値")]
        // 通常時移動センター位置
        [ReadOnly]
        public Vector3 m_centerPosition;
        // 通常時移動サイズ
        [ReadOnly]
        public Vector3 m_boxSize;

        [Header("常時更新")]
        // 常時更新
        public bool alwaysUpdate;

        public Bounds m_areaBounds = new Bounds();

        // Initialization
        void Start ()
        {
            this.alwaysUpdate = false;
            this.AreaUpdate();
        }

        // Main loop
        void Update () 
        {
            if(this.alwaysUpdate == false)
            {
                return;
            }
            this.AreaUpdate();
        }

        /// <summary>
        /// エリア情報更新
        /// </summary>
        public void AreaUpdate()
        {
            // The centre is the midpoint and the size is the absolute difference on each axis, so
            // the order of the corners does not matter. For example, corners (0,0,0) and (4,-2,6)
            // give centre (2,-1,3) and size (4,2,6).
            this.m_centerPosition = (this.m_bottomLeftForward + this.m_topRightBack) / 2.0f;
            this.m_boxSize = new Vector3(Mathf.Abs(this.m_bottomLeftForward.x - this.m_topRightBack.x), Mathf.Abs(this.m_bottomLeftForward.y - this.m_topRightBack.y), Mathf.Abs(this.m_bottomLeftForward.z - this.m_topRightBack.z));
            this.m_areaBounds = new Bounds(this.m_centerPosition, this.m_boxSize);
        }
    }
}
