/*
 * Turns single taps, one-finger drags and two-finger pinches into actor tap events, camera panning
 * over a ground plane and camera zoom. Each frame Update asks isTouchControll whether input is
 * accepted, then runs one handler chosen by the mode flags m_isActorEvent, m_bDragPlane and
 * m_bCameraRoll, in that priority. When no flag is set, onCheckFirstTouch calls the began methods,
 * which set a flag plus the state later frames need: the stored object ID, the drag origin or the
 * starting pinch distance. Handlers end a gesture through resetTouchControll, which clears every
 * flag so the next frame starts over. Phase and pointer position come from GameManager's
 * TouchUtility.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lambda
{
    /// <summary>
    /// Registers itself as GameManager's touch in Start, where it also caches the camera Transform,
    /// builds the ground plane and looks up the CameraAreaSetting on m_camera, so m_camera must be
    /// assigned before Start runs.
    /// </summary>
    public class TouchManager : MonoBehaviour
    {
        /// <summary>
        /// Camera whose screen rays drive 3D actor picking and ground-plane dragging, and whose
        /// Transform is moved while dragging; isTouchControll refuses all input while it is null.
        /// </summary>
        [SerializeField]
        [Header("Object")]
        public Camera m_camera;                               //!< タッチしているCamera
        /// <summary>
        /// Camera used only to build rays for the Physics2D picking path when m_usePhysycs2DEvent
        /// is set.
        /// </summary>
        public Camera m_uiCamera;
        /// <summary>
        /// Cached in Start from m_camera; drag panning writes to its position directly.
        /// </summary>
        private Transform m_cameraTrans;                        //!< タッチしているCameraのTransform
        public int m_zoomMode;
        /// <summary>
        /// Together with m_groundNormal, defines m_groundPlane in Start; changing either later has
        /// no effect because the plane is not rebuilt.
        /// </summary>
        private Vector3 m_groundOrigin = Vector3.zero;          //!< グラウンドの座標
        private Vector3 m_groundNormal = Vector3.up;            //!< グラウンドの向き
        /// <summary>
        /// Zoom change per pixel of pinch-distance change: with 0.2, fingers moving 50 pixels
        /// closer raise the zoom value by 10.
        /// </summary>
        public float zoomMultiple = 0.2f;
        //!< 操作方法の設定
        [SerializeField]
        [Header("Detail")]
        public bool isEditor;
        /// <summary>
        /// The isEditor flag above picks the editor branches in this class and is set separately
        /// from TouchUtility's own platform test; m_enableControll is the master switch read by
        /// Update, and while it is false nothing runs and any active mode flags stay set.
        /// </summary>
        public bool m_enableControll;              //!< 操作を許可するか
        //!< 操作方法の設定
        [SerializeField]
        [Header("Detail Mode")]
        public bool m_enableActorEvent;		//!< ActorをタップしてのEvent
        /// <summary>
        /// Checked only when a pan starts, so clearing it does not stop a drag already in progress.
        /// </summary>
        public bool m_enableDragPlane;		//!< 平面をスワイプすることで平面をドラッグ移動
        /// <summary>
        /// Checked only by beganCamaraRoll, so clearing it does not end a pinch already in
        /// progress.
        /// </summary>
        public bool m_enableCameraRoll;		//!< カメラをズームイン/アウトスライドで移動
        //!< 状態
        [SerializeField]
        [Header("ActorEvent")]
        public bool m_isActorEvent = false;
        /// <summary>
        /// When set, actor taps are also looked for with a 2D raycast from m_uiCamera if the 3D
        /// raycast finds no matching actor, and in the editor a MapActor focused under the UI
        /// pointer keeps input enabled.
        /// </summary>
        public bool m_usePhysycs2DEvent = false;
        /// <summary>
        /// Instance ID of the actor hit when the tap began; onUpdateActorEvent fires the tap only
        /// if the release hits an object with the same ID. 0 is the cleared value set by
        /// resetTouchControll.
        /// </summary>
        private int m_touchObjectID = 0;            //!< タッチしてるActorならそのID

        //!< スワイプ移動
        [SerializeField]
        [Header("Drag Move")]
        public bool m_bDragPlane = false;           //!< 平面の移動状態
        /// <summary>
        /// Becomes true on the first Moved frame of a drag; cleared when a drag starts and on
        /// reset.
        /// </summary>
        public bool m_bDragMoving = false;          //!< 移動中か
        /// <summary>
        /// World point on the ground plane under the finger when the drag began; kept fixed for the
        /// whole drag.
        /// </summary>
        private Vector3 m_dragOrigin;               //!< タップ座標
        /// <summary>
        /// Infinite plane built in Start; both the drag origin and each moved point are projected
        /// onto it.
        /// </summary>
        private Plane m_groundPlane; 				//!< ArrayのTransformから無限平面を作って移動
        /// <summary>
        /// When set, each pan step is pulled back by cameraClamp into the CameraAreaSetting bounds.
        /// </summary>
        public bool m_moveLimit = false;
        //!< カメラ移動
        [SerializeField]
        [Header("Camera Roll")]
        public bool m_bCameraRoll = false;          //!< カメラ移動の操作フラグ
        /// <summary>
        /// Finger distance of the last pinch frame, first set by beganCamaraRoll; compared each
        /// frame to tell zoom out from zoom in.
        /// </summary>
        private float m_previousDistance;
        private Vector2 m_prevVec;
        /// <summary>
        /// False on the first onUpdateCameraRoll frame after a reset, which only records the
        /// direction; distance comparison starts on the next frame.
        /// </summary>
        private bool m_bPrevVec = false;
        /// <summary>
        /// Cached in Start from m_camera; supplies the pan bounds and the zoom limits, taken from
        /// the y of its corner fields.
        /// </summary>
        private CameraAreaSetting m_cameraAreaSetting;
        /// <summary>
        /// Actor GameObject of the last accepted 3D actor tap whose ray also hit the BattleStage
        /// layer; resetTouchControll does not clear it.
        /// </summary>
        [Header("SwipeMove")]
        [SerializeField]
        private GameObject tempActor;
        /// <summary>
        /// Point on the BattleStage layer under that same tap, recorded alongside tempActor.
        /// </summary>
        [SerializeField]
        private Vector3 startPoint;
        [SerializeField]
        private SwipeLineRenderer m_swipeLineRenderer;
        /// <summary>
        /// Cleared by beganActorEvent when the tapped actor is not an ALLY-army ActorAlly; this
        /// class never sets it back to true.
        /// </summary>
        [SerializeField]
        private bool m_firstTapIsAllyActor;

        //!< 処理

        /*!< Start */
        void Start()
        {
            //!< Cameraの設定
            m_cameraTrans = m_camera.transform;
            //!< 平面の情報
            m_groundPlane = new Plane(m_groundNormal, m_groundOrigin);

            //!< 自身でGameManagerにattach
            GameManager.getInstance.touch = this;
            //!< Camera移動制限
            m_cameraAreaSetting = m_camera.GetComponent<CameraAreaSetting>();
        }

        /*!< オブジェクトが消えた時の処理 */
        void OnDestroy()
        {
            // Clears the registration made in Start so GameManager no longer points at this
            // component.
            GameManager.getInstance.touch = null;
        }

        /*!< 処理 */
        void Update()
        {
            //!< タッチされているかのチェック
            if (m_enableControll == true)
            {
                //!< タッチが有効かチェック
                if (!isTouchControll())
                {
                    // Input is refused this frame; mode flags stay as they are unless
                    // isTouchControll itself reset them.
                    return;
                }
                //!< ActorイベントのTouch処理
                if (m_isActorEvent == true)
                {
                    // Only one handler runs per frame; a pending actor tap takes priority over
                    // drag and zoom.
                    onUpdateActorEvent();
                }
                //!< Drag移動のTouch処理
                else if (m_bDragPlane == true)
                {
                    onUpdateDragPlane();
                }
                //!< カメラズームのTouch処理
                else if (m_bCameraRoll == true)
                {
                    onUpdateCameraRoll();
                }
                else
                {
                    //!< 初期Tap処理
                    onCheckFirstTouch();
                }
            }
        }

        /*!< Actorイベント中の更新処理 */
        bool onUpdateActorEvent()
        {
            //!< 一本指以外はリセット
            if (!isEditor && Input.touchCount != 1)
            {
                // An extra finger on a device cancels the pending tap without firing it.
                resetTouchControll();
                return false;
            }
            //!< タッチ情報
            TouchUtility touchUtil = GameManager.getInstance.touchUtility;
            // Nothing happens during Began, Moved or Stationary; the tap is resolved only when the
            // finger lifts or the touch is canceled.
            TouchInfo info = touchUtil.GetPhase();
            //!< 操作中
            bool fix = false;
            switch (info.state)
            {
                //!< 指を離した位置に存在するActorの情報を取得
                case TouchUtility.TouchState.Ended:
                case TouchUtility.TouchState.Canceled:
                    {
                        RaycastHit touch;
                        Ray ray = m_camera.ScreenPointToRay(touchUtil.touchPosition());
                        if (Physics.Raycast(ray, out touch))
                        {
                            // The tap fires only if the release lands on the same object that was
                            // pressed, so sliding off the actor before lifting cancels it.
                            if (touch.collider.gameObject.GetInstanceID() == m_touchObjectID)
                            {
                                //!< タップしたオブジェクトがActorならタップ処理実行
                                ActorObjectInfo actorInfo = ActorObjectInfo.search(touch.collider.gameObject);
                                if (actorInfo != null)
                                {
                                    actorInfo.setTouchEvent();
                                }
                                // Set whenever the same object is hit, even one without
                                // ActorObjectInfo, which keeps the 2D check below from running.
                                fix = true;
                            }
                        }
                        // Runs when the 3D ray hit nothing or hit another object; the UI camera
                        // ray is flattened to 2D by dropping z from its origin and direction.
                        if (!fix && m_usePhysycs2DEvent)
                        {
                            Ray uiRay = m_uiCamera.ScreenPointToRay(touchUtil.touchPosition());
                            RaycastHit2D ui = Physics2D.Raycast((Vector2)uiRay.origin, (Vector2)uiRay.direction);
                            if (ui.collider != null && ui.collider.gameObject.GetInstanceID() == m_touchObjectID)
                            {
                                //!< タップしたオブジェクトがActorならタップ処理実行
                                ActorObjectInfo actorInfo = ActorObjectInfo.search(ui.collider.gameObject);
                                if (actorInfo != null)
                                {
                                    actorInfo.setTouchEvent();
                                }
                            }
                        }
                        // Reset after every release or cancel, tap fired or not, so the next frame
                        // goes back to onCheckFirstTouch.
                        resetTouchControll();
                    }
                    break;
            }
            // Returns true for every frame not reset for a wrong finger count; Update ignores the
            // value.
            return true;
        }

        /*!< 平面移動中の更新処理 */
        void onUpdateDragPlane()
        {
            //!< 一本指以外はリセット
            if (!isEditor && Input.touchCount != 1)
            {
                // A second finger during a pan ends the pan; a pinch can then start from
                // onCheckFirstTouch on a later frame.
                resetTouchControll();
                return;
            }
            //!< タッチ情報取得
            TouchUtility touchUtil = GameManager.getInstance.touchUtility;
            TouchInfo info = touchUtil.GetPhase();
            //!< レイ情報
            float distance;
            Ray touch = m_camera.ScreenPointToRay(touchUtil.touchPosition());
            //!< タッチ状態判定
            switch (info.state)
            {
                case TouchUtility.TouchState.Moved:
                    {
                        //!< 平面の情報でレイをCameraの位置に当てる
                        m_groundPlane.Raycast(touch, out distance);
                        // The camera moves by the gap between the fixed drag origin and the point
                        // now under the finger, so the grabbed ground point follows the finger:
                        // origin (0,0,0) and current point (2,0,1) move the camera by (-2,0,-1).
                        // The next frame measures from the moved view against the same origin.
                        Vector3 targetPos = touch.GetPoint(distance);
                        m_cameraTrans.position += m_dragOrigin - (targetPos);
                        //!< 移動制限
                        if (m_moveLimit)
                        {
                            // Once clamping pulls the camera back at the edge of the area, the
                            // grabbed ground point no longer stays under the finger.
                            Vector3 clampPos = cameraClamp(m_cameraTrans.position);
                            m_cameraTrans.position = clampPos;
                        }
                        m_bDragMoving = true;
                    }
                    break;
                // Began, Stationary and None frames leave the camera alone; only a release or
                // cancel ends the pan.
                case TouchUtility.TouchState.Ended:
                case TouchUtility.TouchState.Canceled:
                    {
                        resetTouchControll();
                    }
                    break;
            }
        }

        /*!< カメラズーム移動の更新処理 */
        void onUpdateCameraRoll()
        {
            //!< 二本指以外はリセット
            if (!isEditor)
            {
                // A pinch needs exactly two touches on a device.
                if (Input.touchCount != 2) {
                    resetTouchControll();
                    return;
                }
            }
            else
            {
                // In the editor any armed pinch is reset on its first update frame, so this path
                // never zooms there.
                resetTouchControll();
                return;
            }
            //!< タッチ座標
            Vector2 tap1 = Input.touches[0].position;
            Vector2 tap2 = Input.touches[1].position;

            //!< 2点のタッチのベクトルを算出する。
            Vector2 vec = (tap1 - tap2).normalized;

            //!< 2点のタッチの距離を算出する。
            float distance = Vector2.Distance(tap1, tap2);
            /*!< 処理 */
            if (m_bPrevVec)
            {
                // The zoom value starts each frame from the current y of GameManager's main
                // camera, not from a stored value.
                float barX = GameManager.getInstance.MainCamera.transform.position.y;         //!< 現在のy座標を取得
                /* ズームアウトの場合はここのif文に入る  */
                if (m_previousDistance > distance)
                {
                    // Fingers moving together raise the value: previous 300 and current 250 with
                    // zoomMultiple 0.2 give +10, capped at the y of m_topRightBack.
                    barX += zoomMultiple * (m_previousDistance - distance); // to right
                    float zoomMax = m_cameraAreaSetting.m_topRightBack.y;             //!< 最大値
                    /* limit movement */
                    if (barX >= zoomMax)
                    {
                        barX = zoomMax;
                    }
                    GameManager.getInstance.cameraController.calcCameraZoom(barX);
                }
                /* ズームインの場合はここのif文に入る  */
                else if (m_previousDistance < distance)
                {
                    // Fingers moving apart lower it by the same rule, floored at the y of
                    // m_bottomLeftForward; equal distances skip both branches and calcCameraZoom
                    // is not called.
                    barX -= zoomMultiple * (distance - m_previousDistance); // to left
                    float zoomMin = m_cameraAreaSetting.m_bottomLeftForward.y;        //!< 最小値
                    /* limit movement */
                    if (barX <= zoomMin)
                    {
                        barX = zoomMin;
                    }
                    GameManager.getInstance.cameraController.calcCameraZoom(barX);
                }
                //!< 情報更新
                m_previousDistance = distance;
                m_prevVec = vec;
            }
            else
            {
                //!< 初期化処理
                m_prevVec = vec;
                // The first frame after a pinch starts records only the direction;
                // m_previousDistance keeps the value from beganCamaraRoll, so the first comparison
                // is against the starting spread.
                m_bPrevVec = true;
            }
        }

        /*!< Tap開始時の処理 */
        void onCheckFirstTouch()
        {
            //!< エディターデバッグ
            if (isEditor)
            {
                // In the editor, when no actor was tapped, both a pan and a pinch are attempted;
                // the pinch only arms when two touches exist.
                if (!beganActorEvent())
                {
                    beganDragPlane();
                    beganCamaraRoll();
                }
            }
            else
            {
                //!< スマートフォンタップ
                if (Input.touchCount == 1)
                {
                    // One finger: an actor tap wins over a pan, because beganDragPlane runs only
                    // when beganActorEvent returns false.
                    if (!beganActorEvent())
                    {
                        beganDragPlane();
                    }
                }
                //!< スマートフォン二本TAP
                else if (Input.touchCount == 2 && GameManager.getInstance.state.isBattleControll())
                {
                    // Two fingers start a zoom only while the game state reports battle control.
                    beganCamaraRoll();
                }
            }
        }

        /*!< Actor イベントの初期タップ処理 */
        bool beganActorEvent()
        {
            //!< フラグチェック
            if (!m_enableActorEvent)
            {
                return false;
            }
            //!< タッチ情報
            TouchUtility touchUtil = GameManager.getInstance.touchUtility;
            // Without a TouchUtility on GameManager no actor tap can start.
            if (touchUtil == null)
            {
                return false;
            }
            TouchInfo info = touchUtil.GetPhase();
            RaycastHit touch;
            Ray ray = m_camera.ScreenPointToRay(touchUtil.touchPosition());
            // The 3D path needs both a hit and the Began phase, so a finger already held from an
            // earlier frame never starts an actor tap.
            if (Physics.Raycast(ray, out touch) && info.state == TouchUtility.TouchState.Began)
            {
                GameObject actorObject = touch.collider.gameObject;
                //!< タップしたオブジェクトの情報が存在するか
                if (actorObject != null)
                {
                    //!< タップしたオブジェクトがActor
                    if (actorObject.tag == "MapActor" || actorObject.tag == "Actor")
                    {
                        // Only objects tagged MapActor or Actor whose ActorObjectInfo reports
                        // isTouchEvent become the pending tap; others fall through to the 2D
                        // check.
                        ActorObjectInfo actorInfo = ActorObjectInfo.search(actorObject);
                        //!< 存在しているActor
                        if (actorInfo != null && actorInfo.isTouchEvent())
                        {
                            //!< オブジェクトのID保存
                            m_touchObjectID = actorObject.GetInstanceID();
                            m_isActorEvent = true;
                            //!< 編成可能な味方Actor以外をタップした場合
                            if (!(actorInfo.actor.army == ARMY.ALLY && (actorInfo.actor as ActorAlly)))
                            {
                                //!< 編成不可能状態
                                m_firstTapIsAllyActor = false;
                            }
                            RaycastHit hit;
                            Ray positionRay = m_camera.ScreenPointToRay(touchUtil.touchPosition());
                            // A second ray limited to the BattleStage layer records where on the
                            // stage the tap landed; the tap is accepted even if this ray misses.
                            if (Physics.Raycast(positionRay,out hit, float.MaxValue, LayerMask.GetMask("BattleStage")))
                            {
                                // BattleStageLayerにRayが当たったときのみ処理を行う
                                string layerName = LayerMask.LayerToName(hit.collider.gameObject.layer);
                                if (layerName.Equals("BattleStage"))
                                {
                                    // ローカル変数に持つのではなくクラスのフィールドに持っておく
                                    tempActor = touch.collider.gameObject;
                                    startPoint = hit.point;
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            // Reached when the 3D ray missed or hit no touchable actor; the 2D path only records
            // the ID and flag, without tempActor or startPoint.
            if (m_usePhysycs2DEvent && info.state == TouchUtility.TouchState.Began)
            {
                Ray ray2 = m_uiCamera.ScreenPointToRay(touchUtil.touchPosition());
                RaycastHit2D touch2 = Physics2D.Raycast((Vector2)ray2.origin, (Vector2)ray2.direction);
                if (touch2.collider != null)
                {
                    GameObject actorObject = touch2.collider.gameObject;
                    //!< タップしたオブジェクトの情報が存在するか
                    if (actorObject != null)
                    {
                        //!< タップしたオブジェクトがActor
                        if (actorObject.tag == "MapActor" || actorObject.tag == "Actor")
                        {
                            ActorObjectInfo actorInfo = ActorObjectInfo.search(actorObject);
                            //!< 存在しているActor
                            if (actorInfo != null && actorInfo.isTouchEvent())
                            {
                                //!< オブジェクトのID保存
                                m_touchObjectID = actorObject.GetInstanceID();
                                m_isActorEvent = true;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /*!< 平面移動の初期タップ処理 */
        bool beganDragPlane()
        {
            //!< フラグチェック
            if (!m_enableDragPlane)
            {
                return false;
            }

            // リバイバル配置中ならカメラの移動を行わない
            if (GameManager.getInstance.battleManager.pointSortieMode)
            {
                return false;
            }

            // No pan starts while the camera controller reports a mode change; a missing
            // controller does not block panning.
            if (GameManager.getInstance.cameraController != null && GameManager.getInstance.cameraController.isChangeMode)
            {
                return false;
            }

            //!< タッチ情報
            TouchUtility touchUtil = GameManager.getInstance.touchUtility;
            TouchInfo info = touchUtil.GetPhase();
            //!< レイ情報
            float distance;
            Ray touch = m_camera.ScreenPointToRay(touchUtil.touchPosition());
            // Only the Began phase arms a pan; a finger that is already down when the other checks
            // pass does not start one.
            if (info.state == TouchUtility.TouchState.Began)
            {
                //!< 平面の情報でレイをCameraの位置に当てる(移動量の把握
                m_groundPlane.Raycast(touch, out distance);
                m_dragOrigin = touch.GetPoint(distance);
                m_bDragPlane = true;
                m_bDragMoving = false;
                return true;
            }
            return false;
        }

        /*!< カメラズーム操作の初期タップ処理 */
        bool beganCamaraRoll()
        {
            //!< フラグチェック
            if (!m_enableCameraRoll)
            {
                return false;
            }

            //!< 指の数
            if (Input.touchCount == 2)
            {
                //!< Tap情報を取得
                m_previousDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                // The starting spread is stored for the first comparison in onUpdateCameraRoll.
                m_bCameraRoll = true;
            }
            // Always returns false, so callers cannot tell whether a pinch was armed; only
            // m_bCameraRoll shows it.
            return false;
        }

        /*!< 操作権があるかどうか */
        bool isTouchControll()
        {
            // Decides per frame whether any handler may run; on a device it also resets the
            // gesture when the finger count leaves the one-to-two range.
            if (m_camera == null)
            {
                return false;
            }
            else if (isEditor)
            {
                //!< UIバグ回避
                if (EventSystem.current.IsPointerOverGameObject())
                {
                    // In the editor, UI under the pointer normally blocks input, except when the
                    // focused object of the StandaloneInputModule is tagged MapActor or a pan is
                    // already in progress; these two cases return true without the demo and
                    // battle-state check below.
                    if (m_usePhysycs2DEvent == true)
                    {
                        StandaloneInputModule sim = (StandaloneInputModule)EventSystem.current.currentInputModule;
                        if (sim != null)
                        {
                            GameObject go = GetCurrentFocusedGameObject(sim);
                            if (go != null && go.tag == "MapActor")
                            {
                                return true;
                            }
                        }
                    }
                    if (m_bDragPlane)
                    {
                        return true;
                    }
                    return false;
                }
            }
            else
            {
                //!< UIバグ回避
                if (EventSystem.current.IsPointerOverGameObject(0))
                {
                    // On a device, UI under the first pointer blocks input but keeps the current
                    // gesture's flags.
                    return false;
                }
                //!< 指の数
                if (Input.touchCount <= 0 || Input.touchCount > 2)
                {
                    // Zero or more than two fingers end any gesture.
                    resetTouchControll();
                    return false;
                }
            }

            //!< デモ中、またはバトル状態が無い場合は入力を受け付けない
            if (GameManager.getInstance.state.isDemo || GameManager.getInstance.state.battleState == StateManager.BATTLESTATE.NONE)
            {
                return false;
            }
            return true;
        }

        /*!< タッチ機能のリセット */
        void resetTouchControll()
        {
            // Clears every mode flag and the stored actor ID so Update falls back to
            // onCheckFirstTouch; tempActor, startPoint and m_previousDistance are kept.
            m_isActorEvent = false;
            m_bDragPlane = false;
            m_bDragMoving = false;
            m_bCameraRoll = false;
            m_bPrevVec = false;
            m_touchObjectID = 0;
        }

        /*!< カメラの範囲 */
        public Vector3 cameraClamp(Vector3 campos)
        {
            // Without a camera controller, or without a CameraAreaSetting, the position passes
            // through unchanged.
            if (GameManager.getInstance.cameraController == null)
            {
                return campos;
            }
            // カメラの範囲設定値取得
            if (m_cameraAreaSetting != null)
            {
                if (!m_cameraAreaSetting.m_areaBounds.Contains(campos))
                {
                    // Outside positions snap to the nearest point of the bounds: with bounds
                    // spanning x from -10 to 10, x = 12 becomes 10 while axes already inside keep
                    // their values.
                    campos = m_cameraAreaSetting.m_areaBounds.ClosestPoint(campos);
                }
            }
            return campos;
        }

        /*!< CameraのGetter */
        public CameraAreaSetting GetCameraAreaSetting()
        {
            // Falls back to a scene search when nothing was cached in Start; the found object is
            // not stored, so each such call searches again.
            return m_cameraAreaSetting ?? FindObjectOfType<CameraAreaSetting>();
        }

        #region Getter/Setter
        /*!< m_zoomMode */
        public int zoomMode
        {
            get
            {
                return m_zoomMode;
            }
            set
            {
                m_zoomMode = value;
            }
        }

        /*!< m_enableControll */
        public bool enableControll
        {
            get
            {
                return m_enableControll;
            }
            set
            {
                m_enableControll = value;
            }
        }

        /*!< m_enableActorEvent */
        public bool enableActorEvent
        {
            get
            {
                return m_enableActorEvent;
            }
            set
            {
                m_enableActorEvent = value;
            }
        }

        /*!< m_enableDragPlane */
        public bool enableDragPlane
        {
            get
            {
                return m_enableDragPlane;
            }
            set
            {
                m_enableDragPlane = value;
            }
        }

        /*!< m_enableCameraRoll */
        public bool enableCameraRoll
        {
            get
            {
                return m_enableCameraRoll;
            }
            set
            {
                m_enableCameraRoll = value;
            }
        }
        #endregion

        /// <summary>
        /// Reflection handle for StandaloneInputModule's non-public GetCurrentFocusedGameObject,
        /// looked up once on first use and shared by all instances.
        /// </summary>
        static private System.Reflection.MethodInfo gcfgo;
        public static GameObject GetCurrentFocusedGameObject(StandaloneInputModule sim)
        {
            if (gcfgo == null)
            {
                gcfgo = typeof(StandaloneInputModule).GetMethod("GetCurrentFocusedGameObject", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            }

            // Yields null when the invoked method's result is not a GameObject.
            return gcfgo.Invoke(sim, null) as GameObject;
        }

    }
}
