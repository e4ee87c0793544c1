/*
 * Reads the pointer from the mouse or from the first touch, chosen by a platform test made once,
 * and reports phase, finger count, positions, movement deltas and flick direction. GetPhase is the
 * core: it reuses a single TouchInfo, clears it on every call, records start and end points, and
 * calls checkDirection when a press ends, so those fields change through it. The other getters
 * either call GetPhase to see whether the mouse is active or read Input directly. create builds an
 * instance and runs init, which fills in the delta scales.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Lambda
{
    //!< タッチクラス
    public class TouchInfo
    {
        /// <summary>
        /// None when GetPhase saw no input this frame; otherwise a TouchPhase value.
        /// </summary>
        public TouchUtility.TouchState state;
        /// <summary>
        /// In the mouse path 1, or 2 while Left Control is held; on a device the real
        /// Input.touchCount.
        /// </summary>
        public int touchCount;
        public TouchInfo()
        {
            state = TouchUtility.TouchState.None;
            touchCount = 0;
        }
        public void reset()
        {
            state = TouchUtility.TouchState.None;
            touchCount = 0;
        }
    }

    //!< タッチユーティリティークラス
    public class TouchUtility
    {
        //!< フリックの方向
        public enum FlickDirection
        {
            Up,
            Down,
            Right,
            Left,
            None
        }
        /*!< TouchPhase
        * Began : Began、タッチし始めた
        * Moved : 移動、指を動かした
        * Stationary : 停止、移動していないがタッチはしている状態
        * Ended : タッチが終了した状態
        * Canceled : システム側でタッチを強制終了
        */
        public enum TouchState
        {
            /// <summary>
            /// None lies outside the TouchPhase values, and the other members share TouchPhase's
            /// integers so the casts in GetPhase map phases one to one.
            /// </summary>
            None = -1,

            Began = (int)TouchPhase.Began,
            Moved = (int)TouchPhase.Moved,
            Stationary = (int)TouchPhase.Stationary,
            Ended = (int)TouchPhase.Ended,
            Canceled = (int)TouchPhase.Canceled,
        }

        /// <summary>
        /// Single instance returned by every GetPhase call; a caller's reference is overwritten by
        /// the next call.
        /// </summary>
        private TouchInfo m_touchInfo;

        /// <summary>
        /// Last mouse position used by getDeltaPosition; set on press and after each delta read.
        /// </summary>
        public Vector3 m_probPosition;             //!< Touch Position
        public Vector3 m_touchStartPos;              //!< First Touch Point
        public Vector3 m_touchEndPos;                //!< End Touch Point
        /// <summary>
        /// True from mouse press to mouse release; the touch path does not change it.
        /// </summary>
        public bool m_bFlick;
        /// <summary>
        /// Set to None when a press begins and by checkDirection when it ends; readable through
        /// friclDirection.
        /// </summary>
        public FlickDirection m_flickDirection;

        /// <summary>
        /// Filled by init; only m_deltaScaleX and m_deltaScaleY are read later, by
        /// getDeltaPosition.
        /// </summary>
        private float m_nowAspect;
        private float m_rezAspect;
        private float m_aspectLengthWidth;
        private float m_deltaScaleX;
        private float m_deltaScaleY;

        //!< Editor以外
        static private readonly bool isAndroid = (Application.platform == RuntimePlatform.Android);
        static private readonly bool isIOS = (Application.platform == RuntimePlatform.IPhonePlayer);
        /// <summary>
        /// True on every platform other than Android and iPhone, so desktop players also take the
        /// mouse path.
        /// </summary>
        static private readonly bool isEditor = !(isAndroid || isIOS);



        //!< コンストラクタ
        public TouchUtility()
        {
            m_touchStartPos = Vector3.zero;
            m_touchEndPos = Vector3.zero;
            m_touchInfo = new TouchInfo();
        }

        /*!< 作成用メソッド */
        public static TouchUtility create()
        {
            // The constructor alone leaves the delta scales at 0, which makes every scaled delta
            // zero.
            TouchUtility tu = new TouchUtility();
            tu.init();
            return tu;
        }

        /*!< 初期化処理 */
        public void init()
        {
            // ベースのアスペクト比と解像度から、実際の解像度を計算
            m_nowAspect = Camera.main.aspect;
            m_rezAspect = 0.5625f;
            // Trace: a camera aspect of 0.5625 gives 540, so on a 1080-wide screen m_deltaScaleX
            // is 0.5, and a 1920-high screen gives m_deltaScaleY 0.5. init reads Camera.main, so a
            // main camera must exist when it runs.
            m_aspectLengthWidth = m_nowAspect / (m_rezAspect) * 540.0f;
            m_deltaScaleX = m_aspectLengthWidth / Screen.width;
            m_deltaScaleY = 960.0f / Screen.height;
        }

        /*!< タッチ情報を取得する */
        public TouchInfo GetPhase()
        {
            // Cleared first, so a frame with no press, hold or release returns None with count 0.
            m_touchInfo.reset();

            if (isEditor)
            {
                // Down is tested before held because both are true on the press frame.
                if(Input.GetMouseButtonDown(0))
                {
                    //!< クリック始め
                    m_probPosition = Input.mousePosition;
                    m_touchStartPos = Input.mousePosition;
                    m_flickDirection = TouchUtility.FlickDirection.None;
                    m_bFlick = true;
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        //!< 2本指タッチ
                        m_touchInfo.touchCount = 2;
                    }
                    else
                    {
                        //!< 1本指タッチ
                        m_touchInfo.touchCount = 1;
                    }
                    m_touchInfo.state = TouchUtility.TouchState.Began;
                    return m_touchInfo;
                }
                else if(Input.GetMouseButton(0))
                {
                    //!< クリック中
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        //!< 2本指タッチ
                        m_touchInfo.touchCount = 2;
                    }
                    else
                    {
                        //!< 1本指タッチ
                        m_touchInfo.touchCount = 1;
                    }
                    // Every frame with the button held reports Moved, even without mouse movement;
                    // the mouse path never reports Stationary or Canceled.
                    m_touchInfo.state = TouchUtility.TouchState.Moved;
                    return m_touchInfo;
                }
                else if(Input.GetMouseButtonUp(0))
                {
                    //!< クリック終了
                    m_touchEndPos = Input.mousePosition;
                    checkDirection();
                    m_bFlick = false;
                    if (Input.GetKey(KeyCode.LeftControl))
                    {
                        //!< 2本指タッチ
                        m_touchInfo.touchCount = 2;
                    }
                    else
                    {
                        //!< 1本指タッチ
                        m_touchInfo.touchCount = 1;
                    }
                    m_touchInfo.state = TouchUtility.TouchState.Ended;
                    return m_touchInfo;
                }
            }
            else
            {
                //!< スマートフォンタッチ
                if (Input.touchCount > 0)
                {
                    //!< タッチ状態を取得
                    TouchState phase = (TouchState)Input.GetTouch(0).phase;
                    // Only the first touch's phase is used, whatever the finger count.
                    if (phase == TouchState.Began)
                    {
                        //!< タッチ始め
                        m_touchStartPos.x = Input.GetTouch(0).position.x;
                        m_touchStartPos.y = Input.GetTouch(0).position.y;
                        m_touchStartPos.z = 0;
                        m_flickDirection = TouchUtility.FlickDirection.None;
                    }
                    else if (phase == TouchState.Ended)
                    {
                        //!< タッチ終了
                        m_touchEndPos.x = Input.GetTouch(0).position.x;
                        m_touchEndPos.y = Input.GetTouch(0).position.y;
                        m_touchEndPos.z = 0;
                        // A Canceled touch records no end point and leaves the flick direction as
                        // it was.
                        checkDirection();
                    }
                    m_touchInfo.state = (TouchState)Input.GetTouch(0).phase;
                    m_touchInfo.touchCount = Input.touchCount;
                    return m_touchInfo;
                }
            }
            return m_touchInfo;
        }

        /// <summary>
        /// UIの座標を取得
        /// </summary>
        /// <param name="transform">from</param>
        /// <param name="cam">Event_Cameraお願い</param>
        /// <returns></returns>
        public Vector3 getUIPosition(RectTransform transform, Camera cam = null)
        {
            // Returns the pointer in the rectangle's local coordinates with z 0; a device with no
            // touch yields the zero vector.
            Vector2 to = Vector2.zero;
            Camera camer;
            if (cam != null)
            {
                camer = cam;
            }
            else
            {
                camer = Camera.main;
            }
            if (isEditor)
            {
                // In the mouse path the position is converted even when no button is pressed.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(transform, Input.mousePosition, camer, out to);
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(transform, Input.GetTouch(0).position, camer, out to);
                }
            }
            return new Vector3(to.x, to.y);
        }

        /// <summary>
        /// ワールド空間の座標を取得
        /// </summary>
        /// <param name="cam">Event_Cameraお願い</param>
        /// <returns></returns>
        public Vector3 getWorldPosition(Camera cam = null)
        {
            Camera camer;
            if (cam != null)
            {
                camer = cam;
            }
            else
            {
                camer = Camera.main;
            }

            if (isEditor)
            {
                //!< 記録されているか
                TouchInfo info = GetPhase();
                // GetPhase is called only to see whether the button went down, is held or went up;
                // this also runs its side effects, such as setting the start point on a press.
                if (info.state != TouchState.None)
                {
                    return camer.ScreenToWorldPoint(Input.mousePosition);
                }
            }
            else
            {
                //!< 指の本数
                if (Input.touchCount > 0)
                {
                    return camer.ScreenToWorldPoint(Input.GetTouch(0).position);
                }
            }
            // The zero vector also means no input, so it cannot be told apart from a real result
            // at the origin.
            return Vector3.zero;
        }

        /// <summary>
        /// 画面のタッチ座標を取得
        /// </summary>
        /// <param name="idx">Finger Id</param>
        /// <returns></returns>
        public Vector3 touchPosition(int idx = 0)
        {
            // Unlike getPosition, the mouse position is returned even when no button is pressed,
            // and idx is ignored.
            if (isEditor)
            {
                return Input.mousePosition;
            }
            else
            {
                if (Input.touchCount > idx)
                {
                    return Input.GetTouch(idx).position;
                }
            }
            // A finger index at or beyond touchCount returns the zero vector.
            return Vector3.zero;
        }

        /// <summary>
        /// ポジションを取得する
        /// </summary>
        /// <param name="idx">Who idx finger to Tap</param>
        /// <returns></returns>
        public Vector3 getPosition(int idx = 0)
        {
            if (isEditor)
            {
                //!< 記録されているか
                TouchInfo info = GetPhase();
                if (info.state != TouchState.None)
                {
                    // Any index other than 0 gets the screen centre, computed with integer
                    // division: a width of 1081 gives x 540.
                    return (idx == 0) ? Input.mousePosition : new Vector3(Screen.width / 2, Screen.height / 2);
                }
            }
            else
            {
                if (Input.touchCount > idx)
                {
                    return Input.GetTouch(idx).position;
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// ポインタのデルタ(座標の差分)を取得
        /// </summary>
        /// <param name="bScale">解像度を元に調整？</param>
        /// <returns></returns>
        public Vector3 getDeltaPosition(bool bScale = true)
        {
            if (isEditor)
            {
                //!< 記録されているか
                TouchInfo info = GetPhase();
                if (info.state != TouchState.None)
                {
                    Vector3 pos = Input.mousePosition;
                    // Measured from the position stored by the previous read or press; on the
                    // press frame GetPhase has just set that position, so the first delta is zero.
                    Vector3 delta = pos - m_probPosition;
                    if (bScale)
                    {
                        // Scaling example: with m_deltaScaleX 0.5, a 40-pixel move becomes 20.
                        delta.x *= m_deltaScaleX;
                        delta.y *= m_deltaScaleY;
                    }
                    m_probPosition = pos;
                    return delta;
                }
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    // On a device the engine's per-frame deltaPosition of the first touch is used,
                    // so nothing is stored.
                    Vector3 delta = new Vector3(Input.touches[0].deltaPosition.x, Input.touches[0].deltaPosition.y);
                    if (bScale)
                    {
                        delta.x *= m_deltaScaleX;
                        delta.y *= m_deltaScaleY;
                    }
                    return delta;
                }
            }
            return Vector3.zero;
        }

        public bool isTouchBegan()
        {
            TouchInfo info = GetPhase();
            // Presses that begin over a UI element are not counted.
            return (info.state == TouchState.Began && !isTouchEventSystem()) ? true : false;
        }

        public bool isTouchEnded()
        {
            TouchInfo info = GetPhase();
            if (info.state == TouchState.Ended || info.state == TouchState.Canceled)
            {
                // Canceled counts as ended; a release over UI returns false.
                return (!isTouchEventSystem()) ? true : false;
            }
            return false;
        }

        public bool isTouchEventSystem()
        {
            if (isEditor)
            {
                return (EventSystem.current.IsPointerOverGameObject() == true) ? true : false;
            }
            else
            {
                // On a device, UI under pointer 0 counts only while one or two fingers are down;
                // any other count reports false.
                if (EventSystem.current.IsPointerOverGameObject(0))
                {
                    if (Input.touchCount <= 0 || Input.touchCount > 2)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        public void checkDirection()
        {
            // The axis with the larger change decides; a horizontal change above 30 is Right and
            // below -40 is Left, and vertical uses the same limits for Up and Down.
            float fTX = m_touchEndPos.x - m_touchStartPos.x;
            float fTY = m_touchEndPos.y - m_touchStartPos.y;
            if (Mathf.Abs(fTY) < Mathf.Abs(fTX))
            {
                // A dominant move inside those limits leaves m_flickDirection unchanged, which is
                // None after a press began: start (100,100) to end (70,95) gives fTX -30, not
                // below -40, so no direction.
                if (30.0f < fTX)
                {
                    m_flickDirection = FlickDirection.Right;
                }
                else if (-40.0f > fTX)
                {
                    m_flickDirection = FlickDirection.Left;
                }
            }
            else if (Mathf.Abs(fTX) < Mathf.Abs(fTY))
            {
                if (30.0f < fTY)
                {
                    m_flickDirection = FlickDirection.Up;
                }
                else if (-40.0f > fTY)
                {
                    m_flickDirection = FlickDirection.Down;
                }
            }
            else
            {
                // Equal horizontal and vertical changes, including no movement at all, give None.
                m_flickDirection = FlickDirection.None;
            }
        }

        #region Getter/Setter
        /// <summary>
        /// A value written here stays until the next press resets it or the next release recomputes
        /// it.
        /// </summary>
        public FlickDirection friclDirection
        {
            set
            {
                m_flickDirection = value;
            }
            get
            {
                return m_flickDirection;
            }
        }
        #endregion
    }
}
