/*
 * Controls one tagged UI panel: it fades the panel in and out with optional slide or scale motion
 * through LeanTween, tracks its state, and destroys it after fade-out when m_AutoDestruct is set.
 * Fade-in moves the state from INIT to IN to WAIT. Fade-out moves it to OUT and then to WAIT, or
 * to END when auto-destructing. A new fade is refused while the state is IN or OUT or once the
 * panel is dead. Static and instance helpers scan every object tagged UI to find other
 * controllers, hide their backgrounds or fade them out.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lambda
{
    public class UIController : MonoBehaviour
    {
        [Header("UI Setting")] [SerializeField] public string m_name;
        public string m_layerName;
        public UIARRANGE m_arrange = UIARRANGE.PANEL;
        public INITPOS m_initPosition = INITPOS.CENTER;
        public ANIMETYPE m_inAnimeType = ANIMETYPE.FADE;
        public ANIMETYPE m_outAnimeType = ANIMETYPE.FADE;
        public bool m_PlayOnAwake;
        public bool m_AutoDestruct;

        [SerializeField] [Header("Status")] public UISTATE m_state = UISTATE.INIT;

        /// <summary>
        /// Each flag is set when its phase starts or ends and is not reset in this class, so it
        /// records that the phase has happened at least once.
        /// </summary>
        [SerializeField] [Header("Sequence")] public bool m_StartFadein;
        public bool m_EndFadein;
        public bool m_StartFadeout;
        public bool m_EndFadeout;

        [SerializeField] [Header("Object")] public GameObject m_BGObjet;
        public GameObject m_ViewObjet;

        public CanvasGroup m_mainGroup;

        public CanvasGroup m_BGGroup;

        public CanvasGroup m_ViewGroup;

        [SerializeField] [Header("ControllerOrManagerObj")]
        private GameObject[] m_ControllerOrManagerObj;

        public GameObject[] controllerOrManagerObj
        {
            get { return m_ControllerOrManagerObj; }
        }

        /// <summary>
        /// The fade-in and create callbacks are cleared after one call; m_funcCallbackClose is kept
        /// and runs again on every later close.
        /// </summary>
        public Action m_funcFadeinComplete;
        public Action m_funcFadeoutComplete;
        public Action<GameObject> m_funcCreateComplete;
        public Action m_funcCallbackClose;
        /// <summary>
        /// Duration in seconds passed to every tween, so 1.0 gives a one-second fade.
        /// </summary>
        public float m_animeSpeed = 1.0f;


        public enum UIARRANGE
        {
            PANEL,
            CANVAS,
            ROOT,
        }

        public enum UISTATE
        {
            INIT,
            IN,
            OUT,
            WAIT,
            END,
            UISTATE_NUM,
        }

        public enum ANIMETYPE
        {
            FADE,
            RIGHTSLIDE,
            LEFTSLIDE,
            SCALE,
        }

        public enum INITPOS
        {
            CENTER,
            RIGHT,
            LEFT,
            UP,
            DOWN,
        }

        // Use this for initialization
        private void Start()
        {
            // Runs before the create callback and any fade-in, so the backgrounds of other tagged
            // panels are hidden as this one appears.
            clearAnotherUIBG();

            if (m_funcCreateComplete != null)
            {
                m_funcCreateComplete(this.gameObject);
                m_funcCreateComplete = null;
            }

            if (m_PlayOnAwake == true)
            {
                startFadein();
            }
        }

        /// <summary>
        /// Returns the first other controller found among objects tagged UI, in whatever order
        /// FindGameObjectsWithTag gives them, or null when there is none.
        /// </summary>
        public UIController searchAlreadyUI()
        {
            GameObject[] uis = GameObject.FindGameObjectsWithTag("UI");
            for (int i = 0; i < uis.Length; ++i)
            {
                UIController controller = uis[i].GetComponent<UIController>();
                if (controller != null && controller != this)
                {
                    return controller;
                }
            }

            return null;
        }

        /// <summary>
        /// Counts a panel only while it is not dead, so an auto-destructing panel that has finished
        /// fading out no longer counts as present under its name.
        /// </summary>
        public static bool isAlreadyUI(string name)
        {
            GameObject[] uis = GameObject.FindGameObjectsWithTag("UI");
            var ret = false;

            for (int i = 0; i < uis.Length; ++i)
            {
                UIController controller = uis[i].GetComponent<UIController>();
                if (controller != null)
                {
                    if (controller.m_name == name)
                    {
                        if (controller.isStateDead() == false)
                        {
                            ret = true;
                        }
                    }
                }
            }

            return ret;
        }

        /// キャンバス事に配置するため、親キャンバスのUIController
        /// の操作する必要がある。
        public void preparExcuteUIController()
        {
            // Every other controller is flagged to auto-destruct and asked to fade out; one
            // already fading or dead refuses the fade but still keeps the flag.
            GameObject[] uis = GameObject.FindGameObjectsWithTag("UI");
            for (int i = 0; i < uis.Length; ++i)
            {
                UIController controller = uis[i].GetComponent<UIController>();
                if (controller != null && controller != this)
                {
                    controller.m_AutoDestruct = true;
                    controller.startFadeout();
                }
            }
        }

        public void clearAnotherUIBG()
        {
            GameObject[] uis = GameObject.FindGameObjectsWithTag("UI");
            for (int i = 0; i < uis.Length; ++i)
            {
                UIController controller = uis[i].GetComponent<UIController>();
                if (controller != null && controller != this)
                {
                    controller.m_BGGroup.alpha = 0.0f;
                }
            }
        }

        /// <summary>
        /// The named panel's background is shown again while every other controller is set to
        /// auto-destruct and faded out; all panels that share the name are kept.
        /// </summary>
        public static void activeUI(string name)
        {
            GameObject[] uis = GameObject.FindGameObjectsWithTag("UI");
            for (int i = 0; i < uis.Length; ++i)
            {
                UIController controller = uis[i].GetComponent<UIController>();
                if (controller != null)
                {
                    if (controller.m_name == name)
                    {
                        controller.m_BGGroup.alpha = 1.0f;
                    }
                    else
                    {
                        controller.m_AutoDestruct = true;
                        controller.startFadeout();
                    }
                }
            }
        }

        [ContextMenu("InitPosition")]
        public void initPosition()
        {
            setPosition(m_initPosition);
            m_mainGroup.alpha = 1.0f;

            Vector3 scale = m_ViewObjet.transform.localScale;
            scale.x = 1.0f;
            scale.y = 1.0f;
            m_ViewObjet.transform.localScale = scale;
            Debug.Log("InitPosition");
        }

        /// <summary>
        /// Uses fixed local offsets: UP and DOWN place the view 480 above or below, LEFT and RIGHT
        /// 270 to the side, and anything else centres it; z is kept as it was.
        /// </summary>
        public void setPosition(INITPOS initpos)
        {
            Vector2 pos;
            Vector3 view_localpos = m_ViewObjet.transform.localPosition;
            switch (initpos)
            {
                case INITPOS.DOWN:
                    pos.x = 0;
                    pos.y = -480;
                    break;

                case INITPOS.UP:
                    pos.x = 0;
                    pos.y = 480;
                    break;

                case INITPOS.LEFT:
                    pos.x = -270;
                    pos.y = 0;
                    break;

                case INITPOS.RIGHT:
                    pos.x = 270;
                    pos.y = 0;
                    break;

                default:
                    pos.x = 0;
                    pos.y = 0;
                    break;
            }

            view_localpos.x = pos.x;
            view_localpos.y = pos.y;
            m_ViewObjet.transform.localPosition = view_localpos;
        }

        [ContextMenu("Fadein")]
        public void startFadein()
        {
            // 状態確認
            if (isStateProcessing() == true || isStateDead() == true)
            {
                return;
            }

            // During the animation, raycasts are blocked but input is disabled, so clicks neither
            // reach the panel nor pass through it until the fade completes.
            m_mainGroup.interactable = false;
            m_mainGroup.blocksRaycasts = true;
            m_state = UISTATE.IN;
            m_StartFadein = true;
            // Cancelling tweens on this object stops an earlier alpha tween from writing over the
            // new one.
            LeanTween.cancel(this.gameObject);
            switch (m_inAnimeType)
            {
                case ANIMETYPE.FADE:
                {
                }
                break;
                // RIGHTSLIDE enters from the left (x = -270) and moves right to 0; LEFTSLIDE
                // mirrors this, starting from x = 270.
                case ANIMETYPE.RIGHTSLIDE:
                {
                    setPosition(INITPOS.LEFT);
                    LeanTween.moveLocalX(m_ViewObjet, 0, m_animeSpeed).setEaseOutCirc();
                }
                break;
                case ANIMETYPE.LEFTSLIDE:
                {
                    setPosition(INITPOS.RIGHT);
                    LeanTween.moveLocalX(m_ViewObjet, 0, m_animeSpeed).setEaseOutCirc();
                }
                break;
                case ANIMETYPE.SCALE:
                {
                    setPosition(INITPOS.CENTER);

                    Vector3 scale = m_ViewObjet.transform.localScale;
                    scale.x = 0.0f;
                    scale.y = 0.0f;
                    m_ViewObjet.transform.localScale = scale;
                    LeanTween.scaleX(m_ViewObjet, 1.0f, m_animeSpeed).setEaseOutCirc();
                    LeanTween.scaleY(m_ViewObjet, 1.0f, m_animeSpeed).setEaseOutCirc();
                }
                break;
                default:
                    break;
            }

            // The alpha tween on this object decides when the fade completes; slide and scale
            // tweens run on the view object alongside it with the same duration.
            LeanTween.value(this.gameObject, 0, 1.0f, m_animeSpeed).setOnUpdate((float value) =>
            {
                m_mainGroup.alpha = value;
            }).setOnComplete((() =>
            {
                m_mainGroup.alpha = 1.0f;
                m_state = UISTATE.WAIT;
                m_EndFadein = true;

                if (m_funcFadeinComplete != null)
                {
                    m_funcFadeinComplete();
                    m_funcFadeinComplete = null;
                }

                m_mainGroup.interactable = true;
            }));
        }

        [ContextMenu("Fadeout")]
        public bool startFadeout()
        {
            // 状態確認
            if (isStateProcessing() == true || isStateDead() == true)
            {
                // Returns false when the request is refused, so callers can tell that no fade
                // started.
                return false;
            }

            m_mainGroup.interactable = false;
            m_state = UISTATE.OUT;
            m_StartFadeout = true;
            LeanTween.cancel(this.gameObject);
            switch (m_outAnimeType)
            {
                case ANIMETYPE.FADE:
                {
                }
                break;
                case ANIMETYPE.RIGHTSLIDE:
                {
                    setPosition(INITPOS.CENTER);
                    // On exit, RIGHTSLIDE moves toward +270 and LEFTSLIDE toward -270, each
                    // starting from the centre.
                    LeanTween.moveLocalX(m_ViewObjet, +270, m_animeSpeed).setEaseInCirc();
                }
                break;
                case ANIMETYPE.LEFTSLIDE:
                {
                    setPosition(INITPOS.CENTER);
                    LeanTween.moveLocalX(m_ViewObjet, -270, m_animeSpeed).setEaseInCirc();
                }
                break;
                case ANIMETYPE.SCALE:
                {
                    setPosition(INITPOS.CENTER);

                    Vector3 scale = m_ViewObjet.transform.localScale;
                    scale.x = 1.0f;
                    scale.y = 1.0f;
                    m_ViewObjet.transform.localScale = scale;
                    LeanTween.scaleX(m_ViewObjet, 0.0f, m_animeSpeed).setEaseInCirc();
                    LeanTween.scaleY(m_ViewObjet, 0.0f, m_animeSpeed).setEaseInCirc();
                }
                break;
                default:
                    break;
            }

            LeanTween.value(this.gameObject, 1.0f, 0, m_animeSpeed).setOnUpdate((float value) =>
            {
                m_mainGroup.alpha = value;
            }).setOnComplete((() =>
            {
                m_mainGroup.alpha = 0;
                m_state = UISTATE.WAIT;
                // END is set before the close callback runs, so isAlreadyUI already treats this
                // panel as gone inside that callback.
                if (m_AutoDestruct == true)
                {
                    m_state = UISTATE.END;
                }

                m_EndFadeout = true;

                if (m_funcCallbackClose != null)
                {
                    m_funcCallbackClose();
                }

                if (m_AutoDestruct == true)
                {
                    // Auto-destruction resets the global state to NONE before the object is
                    // destroyed.
                    GameManager.getInstance.state.setState(StateManager.STATE.NONE);
                    destroy();
                }

                // The hidden panel stays non-interactable and lets clicks pass through until it is
                // faded in again.
                m_mainGroup.interactable = false;
                m_mainGroup.blocksRaycasts = false;
            }));

            return true;
        }

        public void forceDestroy()
        {
            // Skips the fade and state checks entirely: it resets the global state, runs the close
            // callback and destroys the panel at once.
            GameManager.getInstance.state.setState(StateManager.STATE.NONE);

            if (m_funcCallbackClose != null)
            {
                m_funcCallbackClose();
            }

            destroy();
        }

        public void callbackClose(Action action)
        {
            m_funcCallbackClose = action;
        }

        private void destroy()
        {
            Destroy(this.gameObject);
        }

        private bool isStateIn()
        {
            return (m_state == UISTATE.IN);
        }

        private bool isStateOut()
        {
            return (m_state == UISTATE.OUT);
        }

        private bool isStateProcessing()
        {
            // IN and OUT count as processing while INIT, WAIT and END do not, so a panel back in
            // WAIT can be faded again.
            if (m_state == UISTATE.IN || m_state == UISTATE.OUT)
            {
                return true;
            }

            return false;
        }

        private bool isStateDead()
        {
            // A panel is dead only when it auto-destructs and has reached END; a panel without
            // m_AutoDestruct is never dead.
            if (m_AutoDestruct == true)
            {
                if (m_state == UISTATE.END)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 全UIをフェードアウトする
        /// </summary>
        public static void fadeoutAllUI()
        {
            // Fades out every tagged controller without changing m_AutoDestruct, so each keeps its
            // own setting, then calls closeUI on the first UIControlBase found.
            var uis = GameObject.FindGameObjectsWithTag("UI");
            var controlBase = FindObjectOfType<UIControlBase>();

            foreach (var ui in uis)
            {
                var controller = ui.GetComponent<UIController>();
                if (controller != null)
                {
                    controller.startFadeout();
                }
            }

            if (controlBase != null)
            {
                controlBase.closeUI(null);
            }
        }
    }
}
