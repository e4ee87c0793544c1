/*
 * Wires the MyPage footer buttons to screen changes on m_main. Each handler logs a tracking tag.
 * The menu, story and battle handlers first leave the map through changeMyPage(false, ...) when it
 * is showing, then run CheckGetBonus if a LoginBonusController is assigned, and only then open
 * their screen and clear the back-button functions. The MyPage button returns to MyPage and
 * restarts its BGM, while the map button opens the map only when it is not already shown;
 * InvokeButtonClick replays these same handlers from code.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lambda
{
    public class UIMyPageFooter : MonoBehaviour
    {
        /// <summary>
        /// Names the buttons InvokeButtonClick can trigger; any other value reaches the default
        /// case and does nothing.
        /// </summary>
        public enum FooterButtonType
        {
            myPage = 0,
            battle = 1,
            scenario = 2,
            menu = 3,
            topMap = 4,
        }

        [SerializeField]
        private MyPageMapMain m_main;

        /// <summary>
        /// Read-only access to the MyPageMapMain that all handlers drive.
        /// </summary>
        public MyPageMapMain main { get { return this.m_main; } }

        [SerializeField]
        private CustomButton m_mypageButton;
        [SerializeField]
        private CustomButton m_battleButton;
        [SerializeField]
        private CustomButton m_scenarioButton;
        [SerializeField]
        private CustomButton m_menuButton;
        [SerializeField]
        private CustomButton m_toMapButton;

        /// <summary>
        /// When this is left unassigned, the handlers open their screens without a bonus check.
        /// </summary>
        [SerializeField]
        private LoginBonusController m_LoginBonus;

        void Awake()
        {
            // Registers on the shared UI holder; OnDestroy clears it again.
            GameManager.getInstance.UI.uiMyPageFooter = this;
        }

        void OnDestroy()
        {
            GameManager.getInstance.UI.uiMyPageFooter = null;
        }

        void Start()
        {
            this.m_mypageButton.onClick.AddListener(() =>
            {
                TutorialController.instance.hideTutorialMask();
                TrackingSDKManager.setTrackPointWithInterval(TrackingSDKManager.TRACKTAG.Tap_MyPage);

                // 拠点オブジェクト消す
                if (this.main.isShowMap)
                {
                    if(m_LoginBonus != null)
                    {
                        // From the map, changeMyPage(true, null) returns to MyPage with no
                        // follow-up callback.
                        this.main.changeMyPage(true, null);
                    }
                    else
                    {
                        this.main.changeMyPage(true, null);
                    }
                }
                else
                {
                    GameManager.getInstance.UI.uiBackButton.backMyPage();//ここで白暗転
                    if (this.m_main != null)
                    {
                        // Badges are refreshed only on this path, after backMyPage.
                        this.m_main.showBadge();
                    }
                }

                // マイページに戻ったらマイページのBGMが鳴る
                SoundManager.PlayBGM(BGM.MyPage, true, true);
            });

            this.m_toMapButton.onClick.AddListener(() =>
            {
                // Pressing the button while the map is already shown does nothing.
                if (this.main.isShowMap)
                {
                }
                else
                {
                    if (this.m_main != null)
                    {
                        TrackingSDKManager.setTrackPointWithInterval(TrackingSDKManager.TRACKTAG.Tap_ToMap);
                        // The coroutine runs on this component, so it stops if this object is
                        // deactivated or destroyed before it finishes.
                        this.StartCoroutine(AppManager.getInstance.sendMapClickEvent());
                        // changeMap receives null here, as it does for the banner's map
                        // destination.
                        this.m_main.changeMap(null);
                    }
                }
            });

            this.m_menuButton.onClick.AddListener(() =>
            {
                // LoginBonusが入っていた場合にチュートリアルが表示できないので一部処理を下記へ移動
                UnityEngine.Events.UnityAction meneEvent = () =>
                {
                    this.m_main.changeUI(UIControlBase.TYPE.MENU);
                    GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
                };

                // Tracking is logged immediately, before any transition or bonus check.
                TrackingSDKManager.setTrackPointWithInterval(TrackingSDKManager.TRACKTAG.Tap_Menu);

                // 拠点オブジェクト生成
                if (this.main.isShowMap)
                {
                    // Order matters: the transition finishes first, then the bonus check runs, and
                    // the menu opens only once CheckGetBonus invokes its callback.
                    this.main.changeMyPage(false, () =>
                    {
                        if (m_LoginBonus != null)
                        {
                            m_LoginBonus.CheckGetBonus(() => {
                                meneEvent();
                            });
                        }
                        else
                        {
                            meneEvent();
                        }
                    });
                }
                else
                {
                    // Already off the map, so the bonus check runs straight away.
                    if(m_LoginBonus != null)
                    {
                        m_LoginBonus.CheckGetBonus(() => {
                            meneEvent();
                        });
                    }
                    else
                    {
                        meneEvent();
                    }                       
                    
                }
            });

            this.m_scenarioButton.onClick.AddListener(() =>
            {
                // Same sequence as the menu button, except the tutorial mask is hidden first.
                TutorialController.instance.hideTutorialMask();
                TrackingSDKManager.setTrackPointWithInterval(TrackingSDKManager.TRACKTAG.Tap_Story);

                // LoginBonusが入っていた場合にチュートリアルが表示できないので一部処理を下記へ移動
                UnityEngine.Events.UnityAction storyEvent = () =>
                {
                    this.m_main.changeUI(UIControlBase.TYPE.SCENARIO);
                    GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
                };

                // 拠点オブジェクト生成
                if (this.main.isShowMap)
                {
                    this.main.changeMyPage(false, () =>
                    {
                        if (m_LoginBonus != null)
                        {
                            m_LoginBonus.CheckGetBonus(() => {
                                storyEvent();
                            });
                        }
                        else
                        {
                            storyEvent();
                        }
                    });
                }
                else
                {
                    if (m_LoginBonus != null)
                    {
                        m_LoginBonus.CheckGetBonus(() => {
                            storyEvent();
                        });
                    }
                    else
                    {
                        storyEvent();
                    }
                }

            });

            this.m_battleButton.onClick.AddListener(() =>
            {
                // LoginBonusが入っていた場合にチュートリアルが表示できないので一部処理を下記へ移動
                TutorialController.instance.hideTutorialMask();
                TrackingSDKManager.setTrackPointWithInterval(TrackingSDKManager.TRACKTAG.Tap_PvP);

                // Everything after tracking waits on the PVP tutorial slide at step 10. Navigation
                // runs only from its completion callback and then follows the same
                // transition-then-bonus order as the menu button.
                StartCoroutine(
                    TutorialController.instance.showTutorialSlide(TUTORIAL.PVP, 10, () =>
                    {
                        UnityEngine.Events.UnityAction battleEvent = () =>
                        {
                            this.m_main.changeUI(UIControlBase.TYPE.BATTLE);
                            GameManager.getInstance.UI.uiBackButton.clearBackButtonFunctions();
                        };

                        // 拠点オブジェクト生成
                        if (this.main.isShowMap)
                        {
                            this.main.changeMyPage(false, () =>
                            {
                                if(m_LoginBonus != null)
                                {
                                    m_LoginBonus.CheckGetBonus(() => {
                                        battleEvent();
                                    });
                                }
                                else
                                {
                                    battleEvent();
                                }
                            });
                        }
                        else
                        {
                            if(m_LoginBonus != null)
                            {
                                m_LoginBonus.CheckGetBonus(() => {
                                    battleEvent();
                                });
                            }
                            else
                            {
                                battleEvent();
                            }
                        }
                    })
                );
            });
        }

        /// <summary>
        /// Invokes the same listeners a tap would, so before Start has run, the handlers added
        /// there are not yet attached.
        /// </summary>
        public void InvokeButtonClick(FooterButtonType buttonType)
        {
            switch (buttonType)
            {
                case FooterButtonType.myPage:
                    this.m_mypageButton.onClick.Invoke();
                    break;
                case FooterButtonType.menu:
                    this.m_menuButton.onClick.Invoke();
                    break;
                case FooterButtonType.battle:
                    this.m_battleButton.onClick.Invoke();
                    break;
                case FooterButtonType.scenario:
                    this.m_scenarioButton.onClick.Invoke();
                    break;
                case FooterButtonType.topMap:
                    this.m_toMapButton.onClick.Invoke();
                    break;
                default:
                    break;
            }
        }

        public void requestUpdate()
        {

        }
        void onDraw()
        {
        }
    }

}
