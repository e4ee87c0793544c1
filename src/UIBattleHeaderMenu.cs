/*
 * Handles the battle header buttons and timer. Start wires the speed and map buttons, and Update
 * ticks the assigned battle timer every frame. The button handlers toggle between two game speeds
 * and two camera zoom levels. Both toggles do nothing while the battle is paused, and the stored
 * mode fields decide what the next press switches to.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Lambda
{
	public class UIBattleHeaderMenu : MonoBehaviour
    {
        public enum ZOOMMODE
        {
            ZOOM1,
            ZOOM2,
        }
        [Header("Mode")]
        public ZOOMMODE m_zoomMode;
        public enum SPEEDMODE
        {
            X1,
            X2,
        }
        /// <summary>
        /// Starts from its serialized value, since Start does not reset it.
        /// </summary>
        public SPEEDMODE m_speedMode;
        public enum AUTOMODE
        {
            MANUAL,
            AUTO,
        }
        [Header("Set Button")]
        public Button m_settingButton;
        public Button m_speedButton;
        public Button m_mapButton;

        [Header("Set Image")]
        public Image m_speedImage;
        public Image m_mapImage;

        [Header("Change Sprite")]
        public Sprite m_speed1Sprite;
        public Sprite m_speed2Sprite;
        public Sprite m_zoom1Sprite;
        public Sprite m_zoom2Sprite;

        [Header("BattleTimer")]
        [SerializeField] BattleTimerObject _battleTimer;
        public BattleTimerObject battleTimer { get { return _battleTimer; } }
        private void Start()
        {
            m_settingButton.onClick.AddListener(() =>
            {
            });
            m_speedButton.onClick.AddListener(() =>
            {
                onSpeedButton();
            });

            m_mapButton.onClick.AddListener(() =>
            {
                onZoomButton();
            });


            // Zoom starts at ZOOM2 whatever the inspector holds, so the first map press switches
            // the camera to mode 1.
            m_zoomMode = ZOOMMODE.ZOOM2;
        }

        public void SetInitBattleTimer(TimeAction action)
        {
            // Forwards the action to the serialized timer, so _battleTimer must be assigned before
            // this is called.
            _battleTimer.SetInit(action);
        }
        private void Update()
        {
            // The timer is optional; without one the header still works, just with no timer
            // updates.
            if (_battleTimer != null)
            {
                _battleTimer.UpdateBattleTimer();
            }

        }

        void onSpeedButton()
        {
            //戦闘中で無い為かポーズ中は押せない様にしている
            if (GameManager.getInstance.state.isBattlePause() == true)
            {
                return;
            }

            // Each press flips the mode: X1 goes to X2 with time scale 2, and X2 goes back to X1
            // with time scale 1.
            if (m_speedMode == SPEEDMODE.X1)
            {
                m_speedMode = SPEEDMODE.X2;
                AppManager.getInstance.setTimeScale(2f);
                m_speedImage.sprite = m_speed2Sprite;
            }
            else
            {
                m_speedMode = SPEEDMODE.X1;
                AppManager.getInstance.setTimeScale(1f);
                m_speedImage.sprite = m_speed1Sprite;
            }
        }

        void onZoomButton()
        {
            //ゲームが進行中かどうかを見たい
            if (GameManager.getInstance.state.isBattlePause() == true)
            {
                return;
            }
            // Presses made while the camera is still changing mode are dropped rather than queued,
            // and the stored zoom mode is left unchanged.
            if (GameManager.getInstance.cameraController.isChangeMode == false)
            {
                if (m_zoomMode == ZOOMMODE.ZOOM1)
                {
                    m_zoomMode = ZOOMMODE.ZOOM2;
                    GameManager.getInstance.cameraController.setCameraMode(2);

                    // The sprite set here is the one named after the mode being left, ZOOM1, and
                    // the branch below does the reverse.
                    m_mapImage.sprite = m_zoom1Sprite;
                }
                else if (m_zoomMode == ZOOMMODE.ZOOM2)
                {
                    m_zoomMode = ZOOMMODE.ZOOM1;
                    GameManager.getInstance.cameraController.setCameraMode(1);
                    m_mapImage.sprite = m_zoom2Sprite;
                }
            }
        }
    }
}
