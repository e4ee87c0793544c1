using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UniRx;

namespace Lambda
{
    /// <summary>
    /// Drives one scenario: loads the script, runs command groups one at a time through the
    /// listeners, and advances on tap, auto timer or a script-driven auto command once every
    /// listener is idle.
    /// </summary>
    public class AdventureController : MonoBehaviour
    {
        /// <summary>
        /// Maps a story category to the folder segment used in the scenario bundle path; a category
        /// missing here throws when the path is built in InitStartBase.
        /// </summary>
        public static Dictionary<MasterAdvChapterInfo.StoryCategoryNo, string> advAssetDir = new Dictionary<MasterAdvChapterInfo.StoryCategoryNo, string>
        {
            { MasterAdvChapterInfo.StoryCategoryNo.MainStory, "story" },
            { MasterAdvChapterInfo.StoryCategoryNo.CharacterStory, "character" },
            { MasterAdvChapterInfo.StoryCategoryNo.EventStory, "event" },
            { MasterAdvChapterInfo.StoryCategoryNo.Etc, "etc" }
        };
        /// <summary>
        /// The one live instance. The static setters route to it and CreateAdventur refuses a
        /// second while it is set. It is assigned in Start, not at creation.
        /// </summary>
        private static AdventureController m_adventureMain = null;
        [Header("[System]")]
        [SerializeField]
        ScenarioAnalyzer m_analyzer;
        [SerializeField]
        Camera m_advcamera;
        [Header("[Listener]")]
        [SerializeField]
        MessageListener m_messageListener;
        [SerializeField]
        List<ActorListener> m_actorListeners;
        [SerializeField]
        BackgroundListener m_backgroundListener;
        [SerializeField]
        MaskListener m_maskListener;
        [SerializeField]
        LabelListener m_labelListener;
        [SerializeField]
        SelectListener m_selectListener;
        [SerializeField]
        EffectListener m_effectListener;
        [SerializeField]
        BGMListener m_bgmListener;
        [SerializeField]
        SEListener m_seListener;

        [Header("Canvas")]
        [SerializeField]
        CanvasScaler m_advCanvasScaler;
        [SerializeField]
        CanvasScaler m_advFrontCanvasScaler;

        [Header("[Object]")]
        [SerializeField]
        Image m_systemBackgroundTop;
        [SerializeField]
        Image m_systemBackgroundBottom;
        [SerializeField]
        Image m_messageWindowTop;
        [SerializeField]
        Image m_messageWindowLeft;
        [SerializeField]
        Image m_messageWindowRight;
        [SerializeField]
        GameObject m_actorOrigin;
        [SerializeField]
        Transform m_actorParent;
        [SerializeField]
        Transform m_dialogParent;
        [SerializeField]
        TextMeshProUGUI m_autoText;
        [SerializeField]
        Image m_autoRed;
        [SerializeField]
        Image m_selectBG;
        [Header("[Button]")]
        [SerializeField]
        CustomButton m_logButton;
        [SerializeField]
        CustomButton m_autoButton;
        [SerializeField]
        CustomButton m_skipButton;
        [Header("[Controller]")]
        [SerializeField]
        MessageTextController m_messageTextController;
        [SerializeField]
        ScenarioLogController m_logControllrer;

        [Header("[flag]")]
        private bool m_bInitComp = false;
        private int m_InitLoading;
        private bool m_initChecked = false;
        [SerializeField]
        bool m_commandAuto;
        public bool m_isEnd;
        [ReadOnly]
        public bool m_tapEvent;
        [SerializeField]
        bool m_skip;
        [SerializeField]
        bool m_bAuto;
        [SerializeField]
        bool m_overlayMode;
        [Header("[parameter]")]
        [SerializeField]
        float m_defaultAutoInterval = 2.0f;
        [SerializeField]
        float m_autoInterval = 2.0f;
        [SerializeField]
        float m_intervalTimer;
        [SerializeField]
        string m_jumpLabel;

        private Action m_adventureEndCallback;

        public static bool isAlive
        {
            get { return m_adventureMain != null; }
        }

        // Start is called before the first frame update
        void Start()
        {
            m_adventureMain = this;
        }

        /// <summary>
        /// アドベンチャー生成
        /// </summary>
        /// <returns></returns>
        public static AdventureController CreateAdventur()
        {
            // Returns null while another adventure is live, so callers must check the result
            // before calling InitStart.
            if (m_adventureMain != null)
            {
                return null;
            }
            AdventureController adventure = Instantiate(Resources.Load<AdventureController>("Adventure/Prefab/Adventure"));
            // Starts fully transparent; checkInitComplete fades it in once everything has loaded.
            adventure.GetComponent<CanvasGroup>().alpha = 0.0f;
            adventure.startFinStarted = false;
            adventure.startFinFinished = false;
            return adventure;
        }
        bool m_isChangeText = false;
        string m_changeText;
        string m_changeParameter;
        string m_changeName;
        public int frameCount = 0;

        /// <summary>
        /// アドベンチャー実行
        /// </summary>
        public void InitStart(MasterAdvChapterInfo chapterInfo, string advDataId, Action endCacllback, bool overRayMode = true,string label = "",string para = "", string name ="")
        {
            //メッセージ変更を実施するか
            if(!string.IsNullOrEmpty(label))
            {
                m_isChangeText = true;
                m_changeText = label;
                m_changeParameter = para;
                m_changeName = name;
            }
            else
            {
                m_isChangeText = false;
            }
            InitStartBase(chapterInfo, advDataId, endCacllback, overRayMode);
        }

        bool startFinStarted = false;
        bool startFinFinished = false;

        public void InitStartBase( MasterAdvChapterInfo chapterInfo, string advDataId, Action endCacllback, bool overRayMode = true)
        {
            m_overlayMode = overRayMode;
            this.CheckCanvasScale();
            m_systemBackgroundTop.gameObject.SetActive(!m_overlayMode);
            m_systemBackgroundBottom.gameObject.SetActive(!m_overlayMode);
            m_adventureEndCallback = endCacllback;
            if (!m_overlayMode)
            {
                m_advcamera.clearFlags = CameraClearFlags.SolidColor;
                m_advcamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            }
            else
            {
                m_advcamera.clearFlags = CameraClearFlags.Depth;
            }

            // For example, category MainStory and chapter "CH_0001" give the bundle
            // "scenario/story/CH_0001"; the ".txt" suffix is then stripped from the data id to
            // form the asset name.
            string path = string.Format("scenario/{0}/{1}", advAssetDir[chapterInfo.category_no], chapterInfo.chapter_id);
            string asset = advDataId.Replace(".txt", string.Empty);

            StartCoroutine(this.initialize(path, asset));
        }

        public void CheckCanvasScale()
        {
            // The select background height is this value minus 960, so any screen height below 960
            // gives it a negative height.
            float bottomMargin =  AppManager.getInstance.screenHeightMachSize;

            AppManager.getInstance.checkCanvasScalerResolution(m_advCanvasScaler);
            AppManager.getInstance.checkCanvasScalerResolution(m_advFrontCanvasScaler);

            //選択肢ボタンの背景のサイズを調整
            Vector2 seleBGSize = m_selectBG.rectTransform.sizeDelta;
            seleBGSize.y = bottomMargin - 960;
            m_selectBG.rectTransform.sizeDelta = seleBGSize;

            //メッセージウィンドウのサイズを調整
            float width = m_messageWindowTop.rectTransform.rect.width;
            // Side pieces each take half of the width beyond 540. A width of 640 gives each piece
            // 50, and the right piece is shifted left by 50. At 540 or less nothing is resized.
            if(width > 540)
            {
                m_messageWindowLeft.rectTransform.sizeDelta = new Vector2((width - 540)/2, m_messageWindowLeft.rectTransform.sizeDelta.y);
                // The height is taken from the left piece, so both side pieces keep the same
                // height.
                m_messageWindowRight.rectTransform.sizeDelta = new Vector2((width - 540) / 2, m_messageWindowLeft.rectTransform.sizeDelta.y);
                m_messageWindowRight.rectTransform.anchoredPosition = new Vector2(-(width - 540) / 2, 0);
            }
        }

        /// <summary>
        /// Runs after parsing and before LogInit, so both the log and playback see the replaced
        /// text.
        /// </summary>
        void changeText()
        {
            if (!m_isChangeText)
                return;

            for (int i = 0; i < m_analyzer.CommandGroup.Count; i++)
            {
                if (m_analyzer.CommandGroup[i].label == m_changeText)
                {
                    for (int j = 0; j < m_analyzer.CommandGroup[i].m_groups.Count; j++)
                    {
                        if (m_analyzer.CommandGroup[i].m_groups[j].m_command == "Text")
                        {
                            m_analyzer.CommandGroup[i].m_groups[j].m_parameter = m_changeParameter;
                        }
                        if (m_analyzer.CommandGroup[i].m_groups[j].m_command == "Name")
                        {
                            m_analyzer.CommandGroup[i].m_groups[j].m_parameter = m_changeName;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// アドベンチャー初期化
        /// </summary>
        /// <returns></returns>
        IEnumerator initialize(string bundle, string asset)
        {
            // Polls the load each frame. The text asset is assumed to be present once the
            // operation is done.
            ResourceOperation op = ResourceManager.load<TextAsset>(bundle, asset);
            while (!op.isDone) yield return null;
            TextAsset ta = op.asset<TextAsset>();
            m_analyzer.LoadScenarioData(ta.text);

            changeText();
            m_logControllrer.LogInit(m_analyzer.CommandGroup);


            // Set to zero before the first group runs, because an init group's actor loads
            // increment it and Update waits until it falls back to zero.
            m_InitLoading = 0;
            this.RunNextCommandGroup();
            m_autoInterval = m_defaultAutoInterval;

            m_logButton.onClick.AddListener(() =>
            {
                m_logControllrer.ShowLog();
                AutoCancel();
            });
            m_autoButton.onClick.AddListener(() =>
            {
                m_bAuto = !m_bAuto;
                m_autoRed.gameObject.SetActive(m_bAuto);
                m_skip = false;
                m_autoInterval = m_defaultAutoInterval;
                // The interval timer is only primed while nothing is running, so turning auto on
                // while idle advances on the next frame.
                if (!IsRunningListener())
                {
                    m_intervalTimer = m_autoInterval;
                }
            });

            m_skipButton.onClick.AddListener(() =>
            {
                var dialog = UIDialog.createUIDialog(this.m_dialogParent.gameObject,false);
                dialog.setActionButton(() => {
                    // Running commands are stopped before ending so no listener is left
                    // mid-animation when the scene ends.
                    SkipRunningCommand();
                    ScenarioEnd();
                }, () => {
                    Destroy(dialog.gameObject);
                });
                dialog.setOKCancel();
                dialog.setHeadString("シナリオスキップ");
                dialog.setMainString("シナリオをスキップしますか？");
                dialog.setMainStringAlignment(TextAlignmentOptions.Center);
                dialog.setOKButtonString("スキップする");
                dialog.setCancelButtonString("キャンセル");
                dialog.fadein();
            });

            // Taps are ignored until the fade-in has finished. After that, only the first tap in a
            // two-frame window passes, so a double tap cannot skip two steps.
            this.pointerClickSubject
                .Where(u =>
                {
                    return this.startFinFinished;
                })
                .ThrottleFirstFrame(2)
                .Subscribe(this.OnPointerClickAction)
                .AddTo(this);

            m_bInitComp = true;
            yield break;
        }

        // Update is called once per frame
        public void Update()
        {
            // Nothing advances until loading and the fade-in are done.
            if (!this.checkInitComplete())
            {
                return;
            }

            if (IsRunningListener())
            {
                // During skip, running commands are cut short only once this frame counter passes
                // 1. The post-increment makes this hold on the third idle-less frame after a group
                // starts, and the counter is reset when the next group runs.
                if (m_tapEvent || (m_skip && frameCount++ > 1))
                {
                    SkipRunningCommand();
                }
                m_messageTextController.enableViewNext(false);
            }
            else
            {
                // Advances on a tap, on a script auto command, or once the auto timer reaches the
                // interval. The timer only counts up while auto is on and every listener is idle.
                if (m_tapEvent || m_commandAuto || (m_bAuto && m_intervalTimer >= m_autoInterval))
                {
                    //次のコマンド実行
                    RunNextCommandGroup();
                    frameCount = 0;

                }
                else
                {
                    if (m_bAuto)
                    {
                        m_intervalTimer += Time.deltaTime;
                    }
                }
                m_messageTextController.enableViewNext(true);
            }
            // A tap counts for one frame only; if it arrives while commands run, it is used to
            // finish them rather than to advance.
            m_tapEvent = false;
        }
        /// <summary>
        /// Once it has passed, the result is cached. Until then it waits for init, actor loads and
        /// background loads, then starts a single 0.3 second fade and waits for it to finish.
        /// </summary>
        private bool checkInitComplete()
        {
            if (m_initChecked)
            {
                return true;
            }
            if (!m_bInitComp || m_isEnd)
            {
                return false;
            }
            if (m_InitLoading > 0)
            {
                return false;
            }
            if (m_backgroundListener.LoadBackGroundWait())
            {
                return false;
            }
            if (!this.startFinStarted)
            {
                // The startFinStarted guard makes the fade start only once, even though this check
                // runs every frame.
                LeanTween.value(0.0f, 1.0f, 0.3f)
                    .setOnUpdate((float f) =>
                    {
                        this.GetComponent<CanvasGroup>().alpha = f;
                    })
                    .setOnComplete(_ =>
                    {
                        this.startFinFinished = true;
                    });
                this.startFinStarted = true;
            }
            if (!this.startFinFinished)
            {
                return false;
            }
            m_initChecked = true;
            return true;
        }

        private Subject<Unit> pointerClickSubject = new Subject<Unit>();
        public void OnPointerClick()
        {
            this.pointerClickSubject.OnNext(Unit.Default);
        }

        private void OnPointerClickAction(Unit u)
        {
            m_tapEvent = true;
            this.AutoCancel();
        }

        /// <summary>
        /// オート再生を解除
        /// </summary>
        public void AutoCancel()
        {
            m_bAuto = false;
            m_autoText.gameObject.SetActive(false);
            m_autoRed.gameObject.SetActive(false);
            m_skip = false;
            m_autoInterval = m_defaultAutoInterval;
        }
        /// <summary>
        /// アドベンチャー終了
        /// </summary>
        /// 
        public void ScenarioEnd()
        {
            // m_isEnd stops Update through checkInitComplete only before m_initChecked has been
            // set. In overlay mode the callback runs from OnDestroy; otherwise it runs here, and
            // it is cleared so OnDestroy does not run it a second time.
            m_isEnd = true;
            m_adventureMain = null;
            if (m_overlayMode)
            {
                Destroy(this.gameObject);
            }
            else
            {
                if (m_adventureEndCallback != null)
                {
                    m_adventureEndCallback();
                    m_adventureEndCallback = null;
                }
            }
        }

        public void OnDestroy()
        {
            // The static is cleared only if the live instance has already ended.
            if (m_adventureMain != null && m_adventureMain.m_isEnd)
            {
                m_adventureMain = null;
            }
            if (m_adventureEndCallback != null)
            {
                m_adventureEndCallback();
                m_adventureEndCallback = null;
            }
        }

        /// <summary>
        /// アドベンチャー動作中かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsRunningListener()
        {
            // The controller counts as busy while any listener, including any actor slot that is
            // filled, is still running a command.
            if (m_messageListener.IsRunning) return true;
            if (m_backgroundListener.IsRunning) return true;
            if (m_maskListener.IsRunning) return true;
            if (m_labelListener.IsRunning) return true;
            if (m_selectListener.IsRunning) return true;
            if (m_effectListener.IsRunning) return true;
            if (m_bgmListener.IsRunning) return true;
            if (m_seListener.IsRunning) return true;
            for (int i = 0; i < m_actorListeners.Count; i++)
            {
                if (m_actorListeners[i] == null) continue;
                if (m_actorListeners[i].IsRunning) return true;
            }
            return false;
        }

        /// <summary>
        /// 進行中のアドベンチャーをスキップ
        /// </summary>
        public void SkipRunningCommand()
        {
            // Only message, mask, effect and actor commands are cut short. Background, label,
            // select and sound commands are left to finish on their own.
            m_messageListener.ExitCommand();
            m_maskListener.ExitCommand();
            m_effectListener.ExitCommand();
            for (int i = 0; i < m_actorListeners.Count; i++)
            {
                if (m_actorListeners[i] == null) continue;
                m_actorListeners[i].ExitCommand();
            }
        }

        /// <summary>
        /// 次のコマンドグループを実行
        /// </summary>
        public void RunNextCommandGroup()
        {
            /// 任意コマンドグループをロードする
            ScenarioCommandGroup commandGroup = null;
            // A pending jump label takes priority over the next group and is used only once. If
            // the label is not found, playback falls back to the next group in order.
            if (!Util.isNullOrEmpty(m_jumpLabel))
            {
                commandGroup = m_analyzer.GetCommandGroupFromLabel(m_jumpLabel);
                m_jumpLabel = string.Empty;
            }
            /// 次のコマンドグループをロードする
            if (commandGroup == null)
            {
                commandGroup = m_analyzer.GetNextCommandGroup();
            }
            /// シナリオ終了
            if (commandGroup.IsEndCommandGroup())
            {
                ScenarioEnd();
                return;
            }
            ///コマンドグループのロードが成功したらフラグをリセット
            m_commandAuto = false;
            m_intervalTimer = 0.0f;
            ///次の文章にいくときは、会話一覧に挟む
            m_messageListener.SetAlignRun(new ScenarioCommand("Message Align Left",1));
            m_messageListener.SetNameRun(new ScenarioCommand("Message Name", 1));
            m_messageListener.SetTextRun(new ScenarioCommand("Message Text", 1));
            if (commandGroup.IsInitCommandGroup())
            {
                LoadCommandGroup(commandGroup);
            }
            else
            {
                m_logControllrer.AddShowCommandGroupIndex(commandGroup.GroupIndex);
                /// コマンド実行
                foreach (ScenarioCommand command in commandGroup.m_groups)
                {
                    switch (command.m_commandType)
                    {
                        case ScenarioCommand.COMMANDTYPE.MESSAGE:
                            m_messageListener.RunCommand(command);
                            break;
                        case ScenarioCommand.COMMANDTYPE.ACTOR:
                            // Uses the actor slot indexed by the command. A slot that was not
                            // filled by an init group's actor load is skipped.
                            if (command.index < 0 || command.index >= m_actorListeners.Count || m_actorListeners[command.index] == null)
                            {
                                break;
                            }
                            m_actorListeners[command.index].RunCommand(command);
                            break;
                        case ScenarioCommand.COMMANDTYPE.BACKGROUND:
                            m_backgroundListener.RunCommand(command);
                            break;
                        case ScenarioCommand.COMMANDTYPE.MASK:
                            m_maskListener.RunCommand(command);
                            break;
                        case ScenarioCommand.COMMANDTYPE.LABEL:
                            m_labelListener.RunCommand(command);
                            break;
                        case ScenarioCommand.COMMANDTYPE.SELECT:
                            m_selectListener.RunCommand(command);
                            break;
                        case ScenarioCommand.COMMANDTYPE.CONTROL:
                            if (command.m_command.Equals("Auto"))
                            {
                                SetCommandAuto();
                            }
                            break;
                        case ScenarioCommand.COMMANDTYPE.EFFECT:
                            m_effectListener.RunCommand(command);
                            break;
                        case ScenarioCommand.COMMANDTYPE.BGM:
                            m_bgmListener.RunCommand(command);
                            break;
                        case ScenarioCommand.COMMANDTYPE.SE:
                            m_seListener.RunCommand(command);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 初期化に必要なコマンドグループを実行
        /// </summary>
        public void LoadCommandGroup(ScenarioCommandGroup scg)
        {
            foreach (ScenarioCommand sc in scg.m_groups)
            {
                switch (sc.m_commandType)
                {
                    case ScenarioCommand.COMMANDTYPE.ACTOR:
                        // A parameter that does not parse, or a negative id, skips this actor with
                        // no load. For example, id 12 gives the path "character/000012" and the
                        // asset "adv_1".
                        long actor_Id = Util.TryParseToLong(sc.m_parameter, -1);
                        if (actor_Id < 0)
                        {
                            break;
                        }
                        /// キャラクターロード
                        m_InitLoading++;
                        string charaId = string.Format("{0:D6}", actor_Id);
                        string path = string.Format("character/{0}", charaId);
                        ResourceManager.load<GameObject>(path, "adv_1", (ro) =>
                        {
                            // A failed load still decrements the counter, so startup is not
                            // blocked; the slot for that actor stays empty.
                            if (ro == null)
                            {
                                m_InitLoading--;
                                return;
                            }
                            GameObject go = ro.asset<GameObject>();

                            GameObject act = (GameObject)Instantiate(go, m_actorParent, false);
                            ActorListener actor = act.AddComponent<ActorListener>();
                            actor.InitSetting();
                            actor.name = "Actor" + sc.index;
                            // Pads the list with nulls so an out-of-order index can be assigned
                            // directly; the null entries are skipped elsewhere.
                            while (m_actorListeners.Count < sc.index + 1)
                            {
                                m_actorListeners.Add(null);
                            }
                            m_actorListeners[sc.index] = actor;
                            actor.RunCommand(sc);
                            m_InitLoading--;
                        }, true);
                        break;
                    case ScenarioCommand.COMMANDTYPE.BACKGROUND:
                        m_backgroundListener.RunCommand(sc);
                        break;
                    case ScenarioCommand.COMMANDTYPE.MASK:
                        m_maskListener.RunCommand(sc);
                        break;
                    case ScenarioCommand.COMMANDTYPE.EFFECT:
                        m_effectListener.RunCommand(sc);
                        break;
                    case ScenarioCommand.COMMANDTYPE.BGM:
                        m_bgmListener.RunCommand(sc);
                        break;
                    case ScenarioCommand.COMMANDTYPE.SE:
                        m_seListener.RunCommand(sc);
                        break;
                }
            }
            // An init group always advances to the next group on its own, without waiting for a
            // tap.
            m_commandAuto = true;
        }

        /// <summary>
        /// ジャンプラベルをセット
        /// </summary>
        public void SetJump(string jumpLabel)
        {
            // Writes to the live instance, not necessarily this one.
            m_adventureMain.m_jumpLabel = jumpLabel;
        }

        /// <summary>
        /// 自動コマンドをセット
        /// </summary>
        public void SetCommandAuto()
        {
            m_adventureMain.m_commandAuto = true;
        }

        public static void SetJumpLabel(string jumpLabel)
        {
            if (m_adventureMain == null)
            {
                return;
            }
            m_adventureMain.SetJump(jumpLabel);
        }

        public static void SetControlAuto()
        {
            if (m_adventureMain == null)
            {
                return;
            }
            m_adventureMain.SetCommandAuto();
        }

        /// <summary>
        /// 選択肢
        /// </summary>
        /// <param name="index"></param>
        public static void SetSelectChoice(int index)
        {
            if (m_adventureMain == null)
            {
                return;
            }
            // Records the choice index in the log of the live adventure.
            m_adventureMain.m_logControllrer.AddSelectdCommandIndex(index);
        }

        public void setSkipEnable(bool _enable)
        {
            m_skipButton.gameObject.SetActive(_enable);
        }
    }
}
