/*
 * Runs the home page and the map screen of one scene, switching between them with a fade and
 * keeping a shared state machine in step. Start registers the scene's cameras and this object with
 * the game manager. startMain then waits for front-end setup, fires the user-data API calls, waits
 * for them and for the asset download, and opens the home page through changeMyPage. Both
 * changeMyPage and changeMap fade out, swap which parent object is active and fade back in, and
 * only then set the state and m_isUpdate, so Update and its tutorial checks stay idle during a
 * transition. changeUI swaps the open sub-screen and sets its title, music and a back-button
 * handler, while showFaivorHero, showMypageBGImage and showBadge redraw the home page each time it
 * is entered.
 */
using Lambda;
using Lambda.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lambda
{
    /// <summary>
    /// Scene controller wired up in the inspector; m_UIBase, the cameras, the HUD manager and the
    /// fade canvas used below are not declared in this class and come from MainBase.
    /// </summary>
    public class MyPageMapMain : MainBase
    {
        /// <summary>
        /// Transition played with flag false to fade out and with flag true to fade back in around
        /// each swap between the home page and the map.
        /// </summary>
        [Header("Object")]
        public Transition m_fadeObject = null;
        
        /// <summary>
        /// Root of the home page. runChangeMyPage activates it and deactivates m_mapParent, and
        /// runChangeMap does the reverse, so after either fade only one of the two is active.
        /// </summary>
        [Header("MyPage")]
        public GameObject m_myPageParent = null;
        /// <summary>
        /// Canvas passed to setCanvasResolution once startup loading has finished.
        /// </summary>
        [Header("ScreenSetting")]
        public Canvas m_screenSettingCanvas = null;
        [Header("Map")]
        public GameObject m_mapParent = null;

        [Header("Others")]
        public Button testCameraZoom1 = null;
        public Button testCameraZoom2 = null;
        public Button testSideButton1 = null;
        public Button testSideYesButton = null;
        public Button testSideNoButton = null;


        public GameObject m_cameraTarget = null;

        /// <summary>
        /// タイトル更新フラグ
        /// </summary>
        private bool m_isUpdate = false;
        private bool m_isFilledData = false;

        // Map UI Footer
        public GameObject m_map_footer = null;

        /// <summary>
        /// 見えてる場所
        /// </summary>
        public bool isShowMap = false;

        /// <summary>
        /// バナー
        /// </summary>
        [SerializeField]
        private UIMyPageBunner m_Banner = null;
        [SerializeField]
        public LoginBonusController m_LoginBonus = null;
        
        /// <summary>
        /// マップ情報
        /// </summary>
        [SerializeField]
        private GenerateMapInfinite m_MapData;

        /// <summary>
        /// Counts consecutive Update frames spent in MYPAGE state and drops back to 0 in any other
        /// state. The tutorial checks run only on the frame it reaches 2, so they fire once per
        /// stay on the home page, on the second frame after the state first reads MYPAGE.
        /// </summary>
        private int noUIloopCount;
        
        /// <summary>
        /// お気に入りの英雄を表示
        /// </summary>
        class faviorImageInfo
        {
            public long showing_heroid;
            public bool awaken;
            public HeroInfo heroInfo;
            public string charid;
            /// <summary>
            /// Index of the face sprite now shown. The click handler in showFaivorHero steps it
            /// from 0 to 4 and wraps it. It is reset to -1 before the first call so that the first
            /// step lands on 0.
            /// </summary>
            public int now_face;
            /// <summary>
            /// All sprites loaded from the character's _img asset; face sprites are looked up in
            /// this array by name.
            /// </summary>
            public Sprite[] m_images;
            public Image mainImage;
            /// <summary>
            /// Optional overlay taken from the prefab's face child. It is null when the prefab has
            /// no such child, which turns off face cycling.
            /// </summary>
            public Image subImage;
        }
        /// <summary>
        /// One holder reused across calls, so a newly loaded favorite overwrites the previous
        /// hero's data.
        /// </summary>
        private faviorImageInfo m_faivorImage = new faviorImageInfo();

        /// <summary>
        /// Title and subtitle per sub-screen type, used by setPageTitleMessage. Types with no entry
        /// leave the current page title as it is, and SCENARIO gets an empty subtitle.
        /// </summary>
        private Dictionary<UIControlBase.TYPE, KeyValuePair<string, string>> m_dicUITitleDesc = new Dictionary<UIControlBase.TYPE, KeyValuePair<string, string>>()
        {
            { UIControlBase.TYPE.CHARACTER, new KeyValuePair<string, string>("武将一覧", "所持している武将を確認") },
            { UIControlBase.TYPE.SCENARIO, new KeyValuePair<string, string>("物語", string.Empty) },
            { UIControlBase.TYPE.BATTLE, new KeyValuePair<string, string>("決戦", "対人戦で上の階級を目指そう") },
            { UIControlBase.TYPE.NEWS, new KeyValuePair<string, string>("お知らせ", "運営からのお知らせ") },
            { UIControlBase.TYPE.GIFT, new KeyValuePair<string, string>("贈り物", "贈り物の受取や履歴確認") },
            { UIControlBase.TYPE.SHOP, new KeyValuePair<string, string>("商店", "便利なアイテムの購入") },
            { UIControlBase.TYPE.BLACKSMITH, new KeyValuePair<string, string>("鍛冶屋", "素材を選択して装備を作製") },
            { UIControlBase.TYPE.FACILITY, new KeyValuePair<string, string>("施設", "銭や兵糧の生産施設拡張") },
            { UIControlBase.TYPE.MENU, new KeyValuePair<string, string>("機能", "持ち物の確認や設定変更など") },
            { UIControlBase.TYPE.GACHA, new KeyValuePair<string, string>("召喚", "特別な八咫烏召喚で武将獲得") }
        };
        
        /// <summary>
        /// Publishes this scene's cameras, HUD transform and this controller on the game manager
        /// before starting the load coroutine; OnDestroy clears the same four references.
        /// </summary>
        void Start()
        {
            GameManager.getInstance.UI.initScene(m_fadeSetCanvas);
            
            GameManager.getInstance.MainCamera = m_3DCamera;
            GameManager.getInstance.UICamera   = m_UICamera;
            GameManager.getInstance.HudTransform = m_HUDTransform;
            // ロードコルーチンのキック
            GameManager.getInstance.UI.myPageMapMain = this;
            StartCoroutine(startMain());
        }

        void OnDestroy()
        {
            GameManager.getInstance.MainCamera = null;
            GameManager.getInstance.UICamera = null;
            GameManager.getInstance.HudTransform = null;
            GameManager.getInstance.UI.myPageMapMain = null;
        }

        /// <summary>
        /// ロードコルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator startMain()
        {
            // Polls once per frame until the UI manager has finished its front-end setup.
            while (!GameManager.getInstance.UI.isFrontInitialize)
            {
                yield return null;
            }
            //後からダウンロードする全部
            StartCoroutine(ResourceManager.instance.WaitDownloadAllAssetBundles());


            yield return InitialAPIs.call(false);

            // _loading counts outstanding requests. Each call adds one before it starts, and its
            // callback removes one. The equipment list is awaited in line, while the hero, item,
            // soul, facility, deck and summary calls run side by side as separate coroutines. With
            // the resource first-load added there are eight increments in all, so the wait below
            // ends only after all eight callbacks have run, in whatever order they finish.
            int _loading = 0;
            _loading++;
            yield return APICall.GetUserEquipmentList(_ => _loading--);
            _loading++;
            StartCoroutine(APICall.GetUserHeroList(_ => _loading--));
            _loading++;
            StartCoroutine(APICall.GetUserItemList(_ => _loading--));
            _loading++;
            StartCoroutine(APICall.GetUserHeroSoulList(_ => _loading--));
            _loading++;
            StartCoroutine(APICall.GetFacilityData(_ => _loading--));
            _loading++;
            StartCoroutine(APICall.GetDeck(_ => _loading--));
            _loading++;
            StartCoroutine(APICall.GetHeroSummary(_ => _loading--));
            // Waits for the bulk download operation before the loading overlay is shown and the UI
            // resources are first loaded.
            while (!ResourceManager.instance.bulkOperation.isDone)
            {
                yield return null;
            }
            APIManager.instance.ShowLoading();
            _loading++;
            yield return UIResourceStorage.getInstance().firstLoad(() => _loading--);
            // Leaves the loop when the counter is back at 0, then hides the loading overlay.
            while (_loading > 0)
                yield return null;
            APIManager.instance.CloseLoading();

            // Cleared so that the wait below blocks until runChangeMyPage finishes its fade-in and
            // sets m_isUpdate back to true.
            m_isUpdate = false;
            
            StartCoroutine(initialize());

            while (!m_isUpdate) yield return null;


            {
                UserGameInfo user = GameManager.getInstance.user;
                UICommonHeader header = GameManager.getInstance.UI.uiCommonHeader;
                // The common header may not exist yet, so it is fetched again each frame until it
                // does; it is then filled with the user data and shown.
                while (header == null)
                {
                    yield return null;
                    header = GameManager.getInstance.UI.uiCommonHeader;
                }
                header.setHeaderInfo(user, true);
                header.activate();
            }
            // Canvasサイズ更新
            AppManager.getInstance.setCanvasResolution(this.m_screenSettingCanvas);

            m_hudManager.fadein();

            GameManager.getInstance.cameraController.SetScreenAspect_Perspective();
            // startScene comes last, after the header, canvas size and HUD fade-in are set up.
            // Update does nothing until the UI manager reports that the start is complete.
            GameManager.getInstance.UI.startScene("MyPageMap");
        }

        /// <summary>
        /// 初期化メソッド（コルーチン処理版）
        /// </summary>
        /// <returns></returns>
        private IEnumerator initialize()
        {
            // Forced, because at startup the state is not MAP, and an unforced call would return
            // at once.
            changeMyPage(true);
            yield return null;
        }



        /// <summary>
        /// Ends the current scene and loads the named one only inside the fade-out callback, after
        /// the screen is covered.
        /// </summary>
        private void changeScene(string sceneName)
        {
            GameManager.getInstance.UI.fade.fadeout(() =>
                {
                    GameManager.getInstance.UI.endScene(false);
                    AppManager.getInstance.changeScene(sceneName);
                });
        }

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
            // m_isUpdate is false during each home/map transition, so the state and tutorial logic
            // pause until a fade-in callback sets it again.
            if (!m_isUpdate) return;

            if (!GameManager.getInstance.UI.isStartComplete)
                return;


            StateManager state = GameManager.getInstance.state;

            // State rules are applied in order each frame. NONE becomes MYPAGE. A live adventure
            // moves MYPAGE to ADVENTURE, and its end moves ADVENTURE back. An open UI moves MYPAGE
            // to UI, and closing it moves UI back. Because the adventure rule runs first, a MYPAGE
            // frame with both an adventure and an open UI ends as ADVENTURE. MAP is changed by
            // none of these rules.
            if (state.state == StateManager.STATE.NONE)
                state.setState(StateManager.STATE.MYPAGE);
            if (AdventureController.isAlive)
            {
                // on adventure
                if (state.state == StateManager.STATE.MYPAGE)
                    state.setState(StateManager.STATE.ADVENTURE);
            }
            else
            {
                // no adventure
                if (state.state == StateManager.STATE.ADVENTURE)
                    state.setState(StateManager.STATE.MYPAGE);
            }

            if (m_UIBase == null || m_UIBase.isClose)
            {
                // no UI
                if (state.state == StateManager.STATE.UI)
                    state.setState(StateManager.STATE.MYPAGE);
            }
            else
            {
                // on UI
                if (state.state == StateManager.STATE.MYPAGE) state.setState(StateManager.STATE.UI);
            }

            if(state.state == StateManager.STATE.MYPAGE)
            {
                noUIloopCount++;
            }
            else
            {
                noUIloopCount = 0;
            }

            if(state.state == StateManager.STATE.MYPAGE)
            {
                // ガチャチュートリアル が終わっていない人
                if (noUIloopCount == 2)
                {
                    // ガチャボタン
                    StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.GACHA, 0));
                    // 1回目のガチャの説明 1攻 1守 1知 1運 と書いてるガチャボタンの花火を出現
                    int step = GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA);
                    // The gacha step is read once above. Step 40 shows an extra mask on top of the
                    // step 0 mask, and step 80 runs the slide handled below.
                    if (step == 40)
                    {
                        // 花火表示
                        StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.GACHA, 40, null));
                    }

                    // スライドしてのスキップボタン 前は右上、一旦左上に変更
                    if (step == 80)
                    {
                        // When the slide completes, the demo UI is hidden and the step 90 mask is
                        // shown; that mask's callback turns the demo UI back on.
                        StartCoroutine(TutorialController.instance.showTutorialSlide(TUTORIAL.GACHA, 80,
                        () =>
                        {
                            DemoController.changeActiveUI(false);
                            StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.GACHA, 90, _ =>
                            {
                                DemoController.changeActiveUI(true);
                            }));
                        }));
                    }

                    // メインチュートリアルが400で、即移動したい人のための対応
                    if(GameManager.getInstance.user.TutorialStatus(TUTORIAL.MAIN) == 400 &&
                        GameManager.getInstance.user.TutorialStatus(TUTORIAL.STORY1) >= 0)
                    {
                        // ガチャはスキップされる
                        GameManager.getInstance.user.setTutorialStatus(TUTORIAL.GACHA, 90);
                        // 強制的にスキップ
                        GameManager.getInstance.user.setTutorialStatus(TUTORIAL.STORY1, 0);
                        // When MAIN is 400 and STORY1 is 0 or more, the gacha tutorial is jumped
                        // to 90, STORY1 is set to 0 and the story progress is marked OutStory
                        // before the step 90 mask is shown.
                        GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress = OnProgressStoryInfo.OnProgress.OutStory;
                        StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.GACHA, 90));
                    }

                    // pvpチュートリアル が終わっていない人
                    if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.MAIN) == 500)
                    {
                        // With MAIN at 500, PVP step 50 saves PVP as -1 and MAIN as 600. Any other
                        // PVP step of 0 or more restarts the PVP tutorial at 0 and shows its first
                        // mask, and a negative step does nothing.
                        int stepPvpTutorial = GameManager.getInstance.user.TutorialStatus(TUTORIAL.PVP);
                        if (stepPvpTutorial == 50)
                        {
                            // フリッキング防止
                            TutorialController.instance.saveTutorialStep(TUTORIAL.PVP, -1);
                            TutorialController.instance.saveTutorialStep(TUTORIAL.MAIN, 600);
                        }else if(stepPvpTutorial >= 0)
                        {   // 神イベントからの帰還者の場合ここですよ
                            GameManager.getInstance.user.setTutorialStatus(TUTORIAL.PVP, 0);
                            StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.PVP, 0));
                        }
                    }

                    // MyPageヒーローチュートリアルが終わっていない人
                    if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.MAIN) == 600 &&
                        GameManager.getInstance.user.TutorialStatus(TUTORIAL.MYPAGE_HERO) >= 0)
                    {
                        // With MAIN at 600 and the home-hero tutorial not negative, its status is
                        // set to 0 and the slide is shown, followed by the step 10 mask in the
                        // slide's callback.
                        GameManager.getInstance.user.setTutorialStatus(TUTORIAL.MYPAGE_HERO, 0);
                        StartCoroutine(TutorialController.instance.showTutorialSlide(TUTORIAL.MYPAGE_HERO, 0,
                       () =>
                       {
                           StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.MYPAGE_HERO, 10));
                       }));                                      
                    }
                }
            }
        }

        /// <summary>
        /// マイページ変更処理
        /// </summary>
        public void changeMyPage(bool force = false, UnityAction endAction = null)
        {
            // Starts the coroutine and returns at once. endAction runs only if the change goes
            // ahead, after the fade-in and any login bonus check.
            StartCoroutine(runChangeMyPage(force, endAction));
        }

        /// <summary>
        /// An unforced call in any state other than MAP is ignored, and endAction is then never
        /// called. Otherwise the badge, favorite hero and background refreshes are started while
        /// the map is still on screen, before the fade begins.
        /// </summary>
        private IEnumerator runChangeMyPage(bool force, UnityAction endAction= null)
        {
            // フォース扱いしない場合は、マップ画面にいる場合のみ
            if (force == false && GameManager.getInstance.state.state != StateManager.STATE.MAP)
                yield break;

            //たまっているリクエストをいったん飛ばす
            if (GameController.getInstance)
                GameController.getInstance.requestUnload();

            //バッジを表示する
            this.showBadge();

            //お気に入りを表示する
            this.showFaivorHero();

            //背景
            this.showMypageBGImage();

            // Pauses Update until the fade-in callback below sets it true again.
            m_isUpdate = false;

            // isEnd turns the callback-based fade-out into a flag that the coroutine polls each
            // frame.
            bool isEnd = false;

            // FooterHUDを先にフェードアウト
            GameManager.getInstance.UI.HUD.fadeout("MapFooter");

            // フェード
            m_fadeObject.PlayTransition(flag:false, finishCallBack:()=>
            {
                isEnd = true;
            });
            while (!isEnd) yield return null;

            UIPageTitleUtility.setPage("拠点");

            // Hides the map info panel on the footer before the map parent is deactivated.
            var effect = m_map_footer.GetComponent<UIMapEffect>();
            effect.InfoActive(false);

            m_myPageParent.SetActive(true);
            m_mapParent.SetActive(false);

            // FooterHUDを先にフェードin
            GameManager.getInstance.UI.HUD.fadein("MyPageFooter");

            // The fade-in is not awaited. The banner load and scenario check below run at once,
            // while the state change, m_isUpdate and the login bonus wait for the fade-in to
            // finish.
            m_fadeObject.PlayTransition(flag:true, finishCallBack: () =>
            {
                if (m_MapData != null)
                {
                    // Map panels are removed only after the home page has fully faded in.
                    m_MapData.DeleteMapPanel();
                }

                GameManager.getInstance.state.setState(StateManager.STATE.MYPAGE);
                m_isUpdate = true;
                isShowMap = false;

                // When there is a login bonus controller, the gacha result check and then
                // endAction run after the bonus check completes; when there is none, endAction
                // runs directly.
                if (m_LoginBonus != null)
                {
                    m_LoginBonus.CheckGetBonus(()=>
                    {
                        var footer = GameManager.getInstance.UI.uiMapFooter.GetComponent<GachaDataSetting>();
                        footer.ChechGachaResult(null);
                        
                        if (endAction != null)
                            endAction();
                    });
                }
                else if (endAction != null)
                {
                    endAction();
                }
            });

            //バナー
            m_Banner.LoadBanner();

            // Called on every entry to the home page; it does nothing unless the story progress is
            // FirstBackMypage.
            sequenceControlFromScenario();
        }



        /// <summary>
        /// シナリオ進行を制御
        /// </summary>
        void sequenceControlFromScenario()
        {   // シナリオ進行デハ
            // Handles only the first return to the home page after a story battle; any other
            // progress value leaves the page as it is.
            if(GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress == OnProgressStoryInfo.OnProgress.FirstBackMypage)
            {
                // A win shows the battle result, possibly after the episode's follow-up scenario.
                // Any other result takes the else branch.
                if(GameManager.getInstance.battleManager.resultType == BattleManager.ResultType.Win)
                {   // 戦闘結果ハ勝利じゃデハ
                    // 基点になるエピソードを取得する
                    MasterAdvEpisodeInfo episodeInfo = GameManager.getInstance.master.AdvEpisodeInfo(GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.episodeId);
                    
                    // クリアしているかどうか
                    UserStoryInfo userStoryInfo = GameManager.getInstance.user.userStoryList.Where( x => x.episodeId == episodeInfo.episode_id ).FirstOrDefault();
                    // クリアしておらんきデータを作成
                    if (userStoryInfo == null)
                    {
                        // There is no stored record for the episode, so one is built from the
                        // in-progress mission flags. Each flag is read only if the list is long
                        // enough; with two entries, for example, missions 1 and 2 copy the list
                        // and mission 3 counts as not cleared.
                        userStoryInfo = new UserStoryInfo();
                        userStoryInfo.episodeId = GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.episodeId;

                        userStoryInfo.isMissionClear1 = (GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.listMissionClear.Count > 0)? GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.listMissionClear[0]: false;
                        userStoryInfo.isMissionClear2 = (GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.listMissionClear.Count > 1)? GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.listMissionClear[1]: false;
                        userStoryInfo.isMissionClear3 = (GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.listMissionClear.Count > 2)? GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.listMissionClear[2]: false;
                    }

                    // 後日シナリオがないか、シナリオをすでに見ていて、かつスキップオプションが適応されているデハ
                    if (string.IsNullOrEmpty(episodeInfo.scenario_2) ||
                        (userStoryInfo != null && userStoryInfo.isClear && GameManager.getInstance.user.userSettingInfo.skipReadStoryFlg))
                    {
                        // Reached when the episode has no scenario_2, or when it is already
                        // cleared and the skip-read setting is on. The result screen then opens
                        // through the registered controller and becomes its current UI.
                        MyPageMapMain mmm = GameManager.getInstance.UI.myPageMapMain;
                        // 結果を表示
                        UIBattleResultControl.createBattleResultControl(mmm.gameObject, (UIControlBase b) =>
                        {
                            mmm.UIBase = b;
                            b.openUI();
                        }
                        );
                    }
                    else
                    {
                        // 結果を表示して、進行度を進めるためのエンディングADV
                        AdventureController advController = AdventureController.CreateAdventur();
                        // The chapter is found through the episode id of userStoryInfo. With no
                        // matching chapter the adventure is not started, and all UI is faded out
                        // instead.
                        Dictionary<string, MasterAdvEpisodeInfo> dicEpisodeInfo = GameManager.getInstance.master.dicAdvEpisodeInfo;
                        string chapterId = dicEpisodeInfo[userStoryInfo.episodeId].chapter_id;
                        Dictionary<string, MasterAdvChapterInfo> dicChapterInfo = GameManager.getInstance.master.dicAdvChapterInfo;
                        if( dicChapterInfo.ContainsKey(chapterId) )
                        {
                            // Progress stays LaterAdv while scenario_2 plays. When it ends, the
                            // adventure object is destroyed, progress becomes InResult, and the
                            // result screen opens as the current UI.
                            GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress = OnProgressStoryInfo.OnProgress.LaterAdv;
                            // ADVに入ったらシナリオも更新（Serverにはまだ更新しない）
                            advController.InitStart(dicChapterInfo[chapterId], episodeInfo.scenario_2, () =>
                            {
                                Destroy(advController.gameObject);
                                GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress = OnProgressStoryInfo.OnProgress.InResult;
                                UIBattleResultControl.createBattleResultControl(this.gameObject, (UIControlBase b) =>
                                {
                                    this.UIBase = b;
                                    b.openUI();
                                });
                            });
                        }
                        else
                        {
                            // これは変だからフェードさせとく
                            UIController.fadeoutAllUI();
                        }
                    }
                }
                else
                {
                    // もう一度シナリオ読むためにrevert
                    GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.updateUserStoryProgress(false);
                    // 強制" も" あり もう一度シナリオを見てもらう
                    UIScenarioControl.createScenarioControl(gameObject, (UIControlBase b) =>
                    {
                        // After a loss the story progress is reverted, and the scenario screen
                        // opens again as the current UI.
                        b.openUI();
                        this.UIBase = b;
                    });
                }
            }
        }

        /// <summary>
        /// Sets the title pair for the type if one is listed; unlisted types leave the title
        /// unchanged.
        /// </summary>
        private void setPageTitleMessage(UIControlBase.TYPE type)
        {
            if(m_dicUITitleDesc.ContainsKey(type))
            {
                KeyValuePair<string, string> titleInfo = m_dicUITitleDesc[type];
                UIPageTitleUtility.setPage(titleInfo.Key, titleInfo.Value);
            }
        }

        // UI切り替え
        public void changeUI(UIControlBase.TYPE type, System.Action<UIControlBase> onChangeUICallback = null, System.Action onCantChangeUICallback = null, bool isBackButtonCall = false, System.Action<UIControlBase> onTransionFadeInCompleteCallback = null)
        {
            // When a sub-screen is already open and busy (inAction), the change is refused: only
            // onCantChangeUICallback runs.
            if (m_UIBase != null)
            {
                if(m_UIBase.inAction == true)
                {
                    if(onCantChangeUICallback != null)
                    {
                        // ここに来るやつはUI操作を変更できない用
                        onCantChangeUICallback();
                    }
                    return;// ここで処理を切る
                }
                else
                {
                    // 戻るボタンからコールしてないときはCommonHeaderの戻るボタン処理がくるだろ処理
                    if(isBackButtonCall == false)
                    {
                        // 戻るボタン機能の追加 自分自信が呼び戻す処理
                        UIControlBase.TYPE cacheType = m_UIBase.type;
                        // BACKボタン機能の設定
                        GameManager.getInstance.UI.uiBackButton.setBackButtonFunction(() =>
                        {
                            // The registered handler reports Recall while the current UI is busy
                            // and Success otherwise. In both cases it calls changeUI for the
                            // cached type with isBackButtonCall true, so no second handler is
                            // registered.
                            UIBackButton.FunctionState result = UIBackButton.FunctionState.Recall;
                            if (m_UIBase.inAction == false)
                            {
                                // そうでなかったら成功
                                result = UIBackButton.FunctionState.Success;
                            }
                            // 再呼び出し
                            GameManager.getInstance.UI.myPageMapMain.changeUI(cacheType, null, null, true);
                            return result;
                        });
                    }

                    // まずいま開いているUIを閉じる
                    m_UIBase.closeAnyUI(gameObject, () =>
                    {
                    // 閉じたことを確認したら元UIは破壊して以下同様
                    UIControlBase.createControl(type, gameObject, (UIControlBase b) =>
                        {
                            // ページタイトル
                            setPageTitleMessage(type);
                            //ここでBGM 変更
                            ChangeBGM(type);
                            
                            // The new screen gets its title and music before it opens.
                            // onTransionFadeInCompleteCallback waits for the open transition,
                            // while onChangeUICallback runs as soon as openUI has been called.
                            b.openUI(() =>
                            {
                                if (onTransionFadeInCompleteCallback != null)
                                    onTransionFadeInCompleteCallback(b);
                            });
                            
                            // 何か追加の変更が必要ならそれを。
                            if (onChangeUICallback != null)
                                onChangeUICallback(b);
                        }, this);
                    });
                }
            }
            else
            {
                // With no sub-screen open there is nothing to close, so the new one is created
                // directly and no back handler is registered.
                UIControlBase.createControl(type, gameObject, (UIControlBase b) =>
                {
                    // ページタイトル
                    setPageTitleMessage(type);
                    //ここでBGM 変更
                    ChangeBGM(type);
                    b.openUI(() =>
                    {
                        if (onTransionFadeInCompleteCallback != null)
                            onTransionFadeInCompleteCallback(b);
                    });
                    
                    // 何か追加の変更が必要ならそれを。
                    if (onChangeUICallback != null)
                        onChangeUICallback(b);
                }, this);
            }
        }
        /// <summary>
        /// UI切り替え
        /// </summary>
        public void ChangeBGM(UIControlBase.TYPE type)
        {
            // Any type not listed, such as CHARACTER or SHOP, plays the home page track; SCENARIO
            // and BRIEFING share the story track.
            string bgmName = BGM.MyPage;
            switch (type)
            {
                case UIControlBase.TYPE.SCENARIO:
                case UIControlBase.TYPE.BRIEFING:
                    bgmName = BGM.Story;
                    break;
                case UIControlBase.TYPE.BATTLE:
                    bgmName = BGM.Kessen;
                    break;
                case UIControlBase.TYPE.GACHA:
                    bgmName = BGM.Gacha;
                    break;
                default:
                    break;
            }
            SoundManager.PlayBGM(bgmName);
        }

        /// <summary>
        /// お気に入りのヒーローを表示する
        /// </summary>
        public void showFaivorHero()
        {
            UserHeroInfo userHeroInfo = GameManager.getInstance.user.userHeroInfo;

            // アサインされてるよ
            long favoriteCharaId = userHeroInfo.favoriteCharaId;

            // アサインされてるのは覚醒形態だよ
            bool favoriteHeroIsAwaken = userHeroInfo.favoriteHeroIsAwaken;

            // Leaves the current picture in place when the favorite id equals the id recorded as
            // showing.
            if (m_faivorImage.showing_heroid == favoriteCharaId)
            {
                return;
            }

            HeroInfo faviorHero = userHeroInfo.getHero(favoriteCharaId);

            // Nothing changes when the favorite id has no matching hero or when the scene has no
            // object tagged MyPageHero.
            if (faviorHero == null) return;

            // おいでませ 入れ物
            GameObject heroObject = GameObject.FindWithTag("MyPageHero");

            if (heroObject == null) return;

            m_faivorImage.heroInfo = faviorHero;

            // キャラクター番号
            m_faivorImage.charid = faviorHero.characterID;

            // 覚醒
            m_faivorImage.awaken = favoriteHeroIsAwaken;

            // 前のやつを削除
            foreach (Transform obj in heroObject.transform)
                Destroy(obj.gameObject);

            // 強制的に立ち絵を取る 顔が付いたデータにする
            // ２　３　４（予約）　は覚醒したやつ
            string asset_type;
            // Awakened favorites load the adv_2 assets and all others adv_1. The sprites come from
            // the same path, with _img appended to the asset name.
            if (m_faivorImage.awaken == true)
            {
                asset_type = "adv_2";
            }
            else
            {
                asset_type = "adv_1";
            }
            string path = string.Format("character/{0}", m_faivorImage.charid);

            // The prefab is loaded first and its sprites second; it is instantiated under the hero
            // object only when both loads return a result.
            ResourceManager.load<GameObject>(path, asset_type, r =>
            {
                if (r == null) return;
                ResourceManager.loadAll<Sprite>(path, asset_type + "_img", ro =>
                {
                    if (ro == null) return;

                    var assetI = r.asset<GameObject>();

                    // これが一番目のInstantiate
                    GameObject rhs = GameObject.Instantiate(assetI, heroObject.transform, false);

                    m_faivorImage.m_images = ro.allasset<Sprite>();

                    // 口パク表情がないキャラの初期化
                    Sprite spriteImage = Array.Find<Sprite>(m_faivorImage.m_images
                    , sr =>
                    {
                        // The base picture is the sprite named 0, with adv_2_img as the fallback
                        // when no such sprite exists.
                        return sr.name.Equals("0");
                    });

                    // Imageが見つからない場合は
                    if (spriteImage == null)
                    {
                        spriteImage = Array.Find<Sprite>(m_faivorImage.m_images
                        , sr =>
                        {
                            return sr.name.Equals("adv_2_img");
                        });
                    }


                    // メインイメージ
                    m_faivorImage.mainImage = rhs.GetComponent<Image>();
                    m_faivorImage.mainImage.sprite = spriteImage;
                    // A full white tint and native size, so the sprite shows in its own colors at
                    // its own pixel size.
                    m_faivorImage.mainImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    m_faivorImage.mainImage.SetNativeSize();
                    m_faivorImage.mainImage.gameObject.SetActive(true);

                    // 機能させる
                    // おタグをつけてクリックにより Sprite を変えます
                    Image emotionImage = rhs.transform.Find("face")?.GetComponent<Image>();
                    // 口パクなキャラでなければ
                    if (emotionImage == null)
                    {
                        m_faivorImage.subImage = null;
                    }
                    else
                    {
                        m_faivorImage.subImage = emotionImage;
                        m_faivorImage.subImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    }

                    UnityAction<BaseEventData> eventCharImage = _ =>
                    {
                        // Each call moves now_face on by one and wraps it past 4 back to 0, so
                        // clicks cycle 1, 2, 3, 4, 0. Face 0 hides the overlay, except for one
                        // character id that shows face 5 instead. Any other face shows the sprite
                        // named after that number.
                        if (m_faivorImage.subImage != null)
                        {
                            m_faivorImage.now_face++;
                            if (m_faivorImage.now_face > 4)
                            {
                                m_faivorImage.now_face = 0;
                            }
                            int face = m_faivorImage.now_face;
                            if (face == 0 && m_faivorImage.charid == "90000004")
                                face = 5;

                            // 通常
                            if (face == 0)
                            {
                                m_faivorImage.subImage.gameObject.SetActive(false);
                            }
                            else
                            {
                                m_faivorImage.subImage.sprite = Array.Find<Sprite>(m_faivorImage.m_images
                                , sr =>
                                {
                                    return sr.name.Equals(face.ToString());
                                });
                                m_faivorImage.subImage.SetNativeSize();
                                m_faivorImage.subImage.gameObject.SetActive(true);
                            }
                        }
                    };


                    // Starting from -1, this first call steps now_face to 0, so the overlay starts
                    // hidden, or shows sprite 5 for that character id.
                    m_faivorImage.now_face = -1;
                    eventCharImage(null);


                    // 機能させる
                    // おタグをつけてクリックにより Sprite を変えます
                    if (m_faivorImage.subImage == null)
                    {
                        // Characters without a face overlay get no click handler.
                        return;
                    }

                    // The click entry goes on an EventTrigger added to the main image, so tapping
                    // the standing picture cycles the faces.
                    EventTrigger.Entry eventEntry = new EventTrigger.Entry();
                    eventEntry.eventID = EventTriggerType.PointerClick;
                    eventEntry.callback.AddListener(eventCharImage);


                    m_faivorImage.mainImage.gameObject.AddComponent<EventTrigger>();
                    EventTrigger eventTrigger = m_faivorImage.mainImage.gameObject.GetComponent<EventTrigger>();

                    eventTrigger.triggers.Add(eventEntry);


                }, true);
            }, true);

        }


        
        public void showBadge()
        {
            // Refreshes the three home-page badges held by the banner component.
            m_Banner.showCompleteResearchBadge();
            m_Banner.showUnreadNewsCountBadge();
            m_Banner.showUnopenGiftCountBadge();
        }

        public void showMypageBGImage()
        {
            // 背景好き
            GameObject bgObject = GameObject.FindWithTag("MyPageBG");
            // Without a MyPageBG object no background is loaded.
            if (bgObject == null)
            {
                return;
            }
            //初回読みこみ
            Image backgroundImage = bgObject.GetComponent<Image>();
            // The image stays hidden until the new sprite arrives.
            backgroundImage.enabled = false;

            System.Action<ResourceOperation> load = _ro =>
            {
                // The tag is searched again inside the callback because the background object may
                // be gone by the time loading ends. A null sprite leaves the image disabled.
                var searchObject = GameObject.FindWithTag("MyPageBG");
                if (searchObject)
                {
                    Sprite sprite = _ro.asset<Sprite>();
                    if (sprite != null)
                    {
                        Image image = searchObject.GetComponent<Image>();
                        image.sprite = sprite;
                        image.SetNativeSize();
                        image.enabled = true;
                    }
                }
            };

            // 時間より背景を決定
            int hour = Util.Now.Hour;
            // Hours 0–5 and 19–23 share one key, 6–16 use a second and 17–18 a third. At 18:30,
            // for example, the hour is 18, which fails hour < 17 but passes hour < 19 and picks
            // 10020_02.
            string key =    hour < 6 ? "10020_03" :
                            hour < 17 ? "10020_01" :
                            hour < 19 ? "10020_02" :
                            "10020_03";

            ResourceManager.load<Sprite>("bg", key, load);
        }

        public void changeMap(UnityAction endAction = null)
        {
            //最初の戦闘のとき
            if(GameManager.getInstance.user.TutorialStatus(TUTORIAL.GACHA) >= 0)
            {
                // A gacha tutorial status of 0 or more skips the location check and opens the map
                // directly.
                StartCoroutine(runChangeMap(endAction));
            }else
            {
                // Otherwise the current location is fetched first. On failure a GPS error dialog
                // is shown and the map is not opened, so endAction never runs.
                LocationManager.getInstance.CurrentLocationUpdate(( bool ret, MapUtility.LatLon location, LocationServiceStatus status ) =>
                {
                    if (!ret)
                    {
                        this.m_map_footer.GetComponent<UIMapEffect>().GPSErrorDialog(null);
                    }
                    else
                    {
                    StartCoroutine(runChangeMap(endAction));
                    }
                });
            }
        }

        private IEnumerator runChangeMap(UnityAction endAction = null)
        {
            // チュートリアルの表示物を隠す
            TutorialController.instance.hideTutorialMask();

            // The home music stops at once; the map track starts only after the open sub-screen
            // has closed.
            SoundManager.getInstance.stopBGM(true);


            if (GameController.getInstance)
                GameController.getInstance.requestUnload();


            // BACK時の挙動リセット
            UIManager ui = GameManager.getInstance.UI;
            // Clears the back-button handlers registered by changeUI; this is skipped when the UI
            // manager or its back button is null.
            if (ui != null)
            {
                if (ui.uiBackButton != null)
                {
                    //戻る状態リセット
                    ui.uiBackButton.clearBackButtonFunctions();
                }
            }

            //UIのバナーテキストの設定
            this.m_map_footer.GetComponent<UIMapFooter>().SetMapButton();
            

            // UI消去
            bool isUICloseEnd = false;
            // Waits for the open sub-screen to close before fading; with none open, the wait ends
            // at once.
            if (m_UIBase != null)
            {
                m_UIBase.closeAnyUI(this.gameObject, () =>
                {
                    isUICloseEnd = true;
                });
            }
            else
            {
                isUICloseEnd = true;
            }
            while (!isUICloseEnd)
                yield return null;

            // バナーをロード
            m_Banner.LoadBanner();

            SoundManager.PlayBGM("BGM_Map");

            // Update pauses through the fade, as in runChangeMyPage, until the fade-in callback
            // sets m_isUpdate again.
            m_isUpdate = false;
            bool isEnd = false;

            // FooterHUDを先にフェードアウト
            GameManager.getInstance.UI.HUD.fadeout("MyPageFooter");

            // フェード
            m_fadeObject.PlayTransition(flag:false, finishCallBack:()=>
            {
                isEnd = true;
            });
            while (!isEnd) yield return null;

            UIPageTitleUtility.setPage("探索");

            // Swapped while the screen is covered, so the switch between the home page and the map
            // is not seen.
            m_myPageParent.SetActive(false);
            m_mapParent.SetActive(true);

            // FooterHUDを先にフェードin
            GameManager.getInstance.UI.HUD.fadein("MapFooter");

            // The fade-in is not awaited here either. State MAP, m_isUpdate, isShowMap and the
            // footer's map, cost and tutorial calls all wait for it to finish, with endAction
            // last.
            m_fadeObject.PlayTransition(flag:true, finishCallBack: () =>
            {
                GameManager.getInstance.state.setState(StateManager.STATE.MAP);
                m_isUpdate = true;

                // 見えてるフラグ
                isShowMap = true;

                var effect = m_map_footer.GetComponent<UIMapEffect>();
                effect.MoveLastDrawMap();
                
                (this.m_map_footer.GetComponent<UIMapFooter>()).DrawGachaCost();

                (this.m_map_footer.GetComponent<UIMapFooter>()).TutorialSequence(TUTORIAL_GACHA_STEP.show_explanation_image_1);
                (this.m_map_footer.GetComponent<UIMapFooter>()).TutorialSequence(TUTORIAL_GACHA_STEP.tap_search);

                if (endAction != null)
                    endAction();
            });
        }
    }
}
