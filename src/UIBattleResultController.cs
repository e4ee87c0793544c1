/*
 * Runs the post-battle result screen. Start locks the my-page back button, header and footer,
 * shows the win or lose state with matching BGM, records the user's level and experience before
 * the result, and for offline battles checks the episode's missions. startMain reports the episode
 * clear to the server, collects the returned rewards into _rewards by reward type, and sends
 * tracking events. SetInit then prepares the story and unit views and starts the chained story
 * animation. ChangeNextView is a state machine advanced by the next button and by animation
 * completion. It walks through story view, slide to unit view, unit experience, and finally
 * EndResult, which records progress, leaves the screen and unlocks the my-page UI.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;//ToList<T>を使うのに必要
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Lambda.Net;
using TMPro;
using Lambda.UGUILibrary;

namespace Lambda
{
    public class UIBattleResultController : MonoBehaviour
    {
        /// <summary>
        /// Values are cast directly from the server's integer RewardType in startMain, so the order
        /// fixes the mapping: 1 is Epsode, 2 is FirstClear, 3 is Drop and 4 is Mission.
        /// </summary>
        public enum ResultRewardType
        {
            None = 0,
            Epsode,         //エピソードクリア時
            FirstClear,     //初回クリア時
            Drop,           //ランダムドロップのあるこま
            Mission,        //ミッション全クリア
            Max,
        }
        /// <summary>
        /// ConvertRewardData sets this kind according to which list of a reward message an entry
        /// came from.
        /// </summary>
        public enum ResultRewardKind
        {
            None = 0,
            Hero,           //Heroが獲得できた
            Item,           //アイテムが獲得できた
            Equip,          //装備が獲得できた
            Soul,           //こころが獲得できた
            Max,
        }
        /// <summary>
        /// ChangeNextView moves through these in order: None, Story, StoryToUnit, Unit, End.
        /// UnitAnim only leads to Unit, and nothing in this class assigns it.
        /// </summary>
        public enum ResultViewState
        {
            None = 0,
            Story,          //ストーリーの戦利品表示
            StoryToUnit,    //ストーリー⇒ユニット
            UnitAnim,
            Unit,           //ユニットの結果
            End,            //リザルト終了
            Max,
        }


        public struct UnitDatas
        {
            public int beforeExp;
            public int beforeLevel;
            public int afterExp;
            public int afterLevel;
        }

        /// <summary>
        /// get is set true only on the single placeholder entries made for FirstClear and Mission.
        /// num is forced to 1 for heroes and equipment.
        /// </summary>
        public struct RewardDatas
        {
            public ResultRewardKind type;
            public bool get;
            public string masterID;
            public ITEMCATEGORY itemCategory;
            public int num;
        }

        [Header("Datas")]
        [SerializeField]
        private int _beforUserExp;
        [SerializeField]
        private int _afterUserExp;
        [SerializeField]
        private int _beforUserLevel;
        [SerializeField]
        private int _afterUserLevel;
        [SerializeField]
        private int _addUserExp;
        [SerializeField]
        private int _tempUserExp;
        [SerializeField]
        private UnitDatas[] _unitDatas = new UnitDatas[8];
        [SerializeField]
        private ResultViewState _nowState;
        /// <summary>
        /// This holds one flag per mission, in mission order. It is assigned by CheckMission only
        /// for OFFLINE battles, or by DEBUG_StoryAnim.
        /// </summary>
        private bool[] clears;
        /// <summary>
        /// This holds the story-to-unit slide tween so CancelNowTween can jump it to its end.
        /// </summary>
        private LTDescr nowTween;
        [SerializeField]
        private string _nowEpsodeID;
        [SerializeField]
        private Dictionary<ResultRewardType, List<RewardDatas>> _rewards = new Dictionary<ResultRewardType, List<RewardDatas>>();
        /// <summary>
        /// This is true while the story animation chain runs. While it is set, ChangeNextView in
        /// the None state requests cancellation instead of advancing.
        /// </summary>
        [SerializeField]
        private bool _playStoryAnim;

        [Header("Views")]
        [SerializeField]
        private UIBattleResultView _battleResultView;
        [SerializeField]
        private UIStoryBattleResultView _storyBattleResultView;
        [SerializeField]
        private UIStoryBattleResultUnitView _storyResultUnitView;
        [SerializeField]
        private CanvasGroup _storyCanvasGroup;
        [SerializeField]
        private CanvasGroup _unitCanvasGroup;

        /// <summary>
        /// An optional action run at the very end of EndResult, after the UI has been unlocked.
        /// </summary>
        private System.Action resultFinishCallback;

        void Start()
        {

            // Navigation is locked for the whole result screen. It is unlocked in EndResult, or by
            // the "いいえ" choice of the communication error dialog.
            setMypageInteractable(false);

            _nowEpsodeID = GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.episodeId;
            _battleResultView.SetInit(_nowEpsodeID, GameManager.getInstance.battleManager.resultType);

            // Only Win picks the win BGM. Lose and Draw both play the lose BGM.
            string bgmName = GameManager.getInstance.battleManager.resultType == BattleManager.ResultType.Win ? BGM.BATTLE_WIN : BGM.BATTLE_LOSE;
            SoundManager.PlayBGM(bgmName, true, true);

            // These values are captured before the server call and serve as the starting point of
            // the experience animation.
            _beforUserLevel = GameManager.getInstance.user.level;
            _beforUserExp = GameManager.getInstance.user.exp;
            if (GameManager.getInstance.battleManager.battleType == BATTLETYPE.OFFLINE)
            {
                clears = CheckMission();
            }

            StartCoroutine(startMain());
        }


        /// <summary>
        /// Looks up the episode of the current battle and returns the mission system's per-mission
        /// cleared flags for that episode's mission IDs.
        /// </summary>
        bool[] CheckMission()
        {
            BattleManager bm = GameManager.getInstance.battleManager;
            string epsode = bm.nowBattleEpisodeID;
            // With no battle's episode (the prologue's result resumed after a restart), the three
            // mission IDs stay 0 and every mission reads false.
            return bm.missionSystem.CheckMissions(GameManager.getInstance.master.AdvEpisodeInfo(epsode)?.GetMissionIds() ?? new int[3]);
        }

        IEnumerator startMain()
        {
            int win = 0;
            switch (GameManager.getInstance.battleManager.resultType)
            {
                case BattleManager.ResultType.Win:
                    win = 1;
                    break;
                case BattleManager.ResultType.Lose:
                    win = -1;
                    break;
                case BattleManager.ResultType.Draw:
                    win = 0;
                    break;
            }


            // osp is read once here. Its episode ID, the battle's server ID and the mission flags
            // are all sent with the clear request.
            OnProgressStoryInfo osp = GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo;
            yield return APICall.EpisodeClear((APIResult result) =>
            {
                if (result.isError)
                {
                    // "はい" restarts the whole startMain coroutine, which sends the clear request
                    // again. "いいえ" fades out all UI and unlocks navigation without showing any
                    // result.
                    DialogUtility.ShowCommonDialog("通信エラー",
                                                    "通信に失敗しました。\nリトライしますか？\n（通信状況の良い環境で行ってください）",
                                                    "はい", (GameObject _) => { StartCoroutine(startMain()); },
                                                    "いいえ", (GameObject _) => { UIController.fadeoutAllUI(); setMypageInteractable(true); });
                }
                else
                {
                    // Moves the first story tutorial from its battle step to the back-to-my-page
                    // step only when it is at exactly that step.
                    if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.STORY1) == (int)TUTORIAL_STORY1_STEP.in_battle)
                    {
                        GameManager.getInstance.user.setTutorialStatus(TUTORIAL.STORY1, (int)TUTORIAL_STORY1_STEP.to_mypage);
                    }

                    EpisodeClearRcvMessage recv = (EpisodeClearRcvMessage)result.ResultMessage;

                    List<EpisodeClearRcvMessage.RewardInfoSubMessage> rw = recv.RewardInfo;

                    // FirstClear and Mission each get one placeholder entry with get set to true,
                    // added once even if the server repeats them. Epsode and Drop get the full
                    // converted item list. Any other type is ignored.
                    for (int i = 0; i < rw.Count; i++)
                    {
                        switch ((ResultRewardType)rw[i].RewardType)
                        {
                            case ResultRewardType.FirstClear:
                                if (!_rewards.ContainsKey(ResultRewardType.FirstClear))
                                {
                                    _rewards.Add(ResultRewardType.FirstClear, new List<RewardDatas>() { new RewardDatas() { get = true } });
                                }
                                break;
                            case ResultRewardType.Mission:
                                if (!_rewards.ContainsKey(ResultRewardType.Mission))
                                {
                                    _rewards.Add(ResultRewardType.Mission, new List<RewardDatas>() { new RewardDatas() { get = true } });
                                }
                                break;
                            case ResultRewardType.Epsode:
                                // ConvertRewardData flattens every item, hero, equipment and soul
                                // in the reward into one list.
                                _rewards.Add(ResultRewardType.Epsode, new List<RewardDatas>());
                                _rewards[ResultRewardType.Epsode] = ConvertRewardData(rw[i].Reward);
                                break;

                            case ResultRewardType.Drop:
                                _rewards.Add(ResultRewardType.Drop, new List<RewardDatas>());
                                _rewards[ResultRewardType.Drop] = ConvertRewardData(rw[i].Reward);
                                break;
                        }
                    }

                    TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Story_Clear, osp.episodeId);
                    // A chapter-clear event fires when the cleared episode is the opening
                    // condition (open_cond_id) of the first episode of the next chapter. For
                    // example, clearing the episode that unlocks EP_01020101 reports
                    // Story_Chapter_1_Clear. A missing master entry skips that check.
                    MasterAdvEpisodeInfo firstEpi = GameManager.getInstance.master.AdvEpisodeInfo("EP_01020101");
                    if (firstEpi != null && osp.episodeId.Equals(firstEpi.open_cond_id))
                    {
                        TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Story_Chapter_1_Clear, null);
                    }
                    MasterAdvEpisodeInfo secondEpi = GameManager.getInstance.master.AdvEpisodeInfo("EP_01030101");
                    if (secondEpi != null && osp.episodeId.Equals(secondEpi.open_cond_id))
                    {
                        TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Story_Chapter_2_Clear, null);
                    }
                    MasterAdvEpisodeInfo thirdEpi = GameManager.getInstance.master.AdvEpisodeInfo("EP_01040101");
                    if (thirdEpi != null && osp.episodeId.Equals(thirdEpi.open_cond_id))
                    {
                        TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Story_Chapter_3_Clear, null);
                    }
                    MasterAdvEpisodeInfo fourthEpi = GameManager.getInstance.master.AdvEpisodeInfo("EP_01050101");
                    if (fourthEpi != null && osp.episodeId.Equals(fourthEpi.open_cond_id))
                    {
                        TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Story_Chapter_4_Clear, null);
                    }
                    MasterAdvEpisodeInfo fifthEpi = GameManager.getInstance.master.AdvEpisodeInfo("EP_01060101");
                    if (fifthEpi != null && osp.episodeId.Equals(fifthEpi.open_cond_id))
                    {
                        TrackingSDKManager.setTrackPoint(TrackingSDKManager.TRACKTAG.Story_Chapter_5_Clear, null);
                    }

                    // SetInit also starts the story animation, and the drop icons are built right
                    // after from the rewards gathered above.
                    SetInit();
                    _storyBattleResultView.CreateDropItemIcon(_rewards);

                    //ユーザ進行データの更新
                    GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.listMissionClear = clears.ToList();
                    GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.updateUserStoryProgress(true);
                }
            }, osp.episodeId, GameManager.getInstance.battleManager.nowBattleServerID, clears.ToList());
        }


        /// <summary>
        /// 表示に使用するデータの材成
        /// </summary>
        void SetInit()
        {
            // Both views are built before the next button is wired up, so a tap always acts on
            // initialized views.
            _storyBattleResultView.SetInit(_nowEpsodeID, _beforUserLevel, _beforUserExp);
            _storyResultUnitView.SetInit(_nowEpsodeID);

            _battleResultView.SetNextButtonCallBack(() => ChangeNextView());

            PlayStoryAnim();

        }

        /// <summary>
        /// 結果を1つ進める
        /// </summary>
        public void ChangeNextView()
        {

            // Trace: when the story animation ends it calls ChangeNextView, moving None to Story.
            // A tap moves Story to StoryToUnit and starts the slide. A further tap finishes the
            // slide at once, moves to Unit and starts the unit animation. When that animation
            // ends, or on another tap, Unit moves to End and EndResult runs. Any later call lands
            // in End and does nothing.
            switch (_nowState)
            {
                case ResultViewState.None:

                    // The state stays None in this branch. Cancelling only sets the view's flag.
                    // The state moves on only when the chain's final callback clears
                    // _playStoryAnim and calls ChangeNextView again.
                    if (_playStoryAnim)
                    {
                        CancelStoryViewAnimation();
                        return;
                    }

                    // The next button is made interactable once the story animation has finished.
                    _battleResultView.nextButton.interactable = true;
                    _nowState = ResultViewState.Story;
                    break;
                case ResultViewState.Story:

                    PlayStoryToUnit();

                    _nowState = ResultViewState.StoryToUnit;

                    break;

                case ResultViewState.StoryToUnit:
                    // Without this cancel, the slide's onComplete could run after the unit
                    // animation has already begun.
                    CancelNowTween();
                    _nowState = ResultViewState.Unit;
                    PlayUnitAnim();

                    break;
                case ResultViewState.UnitAnim:
                    _nowState = ResultViewState.Unit;
                    break;

                case ResultViewState.Unit:
                    _nowState = ResultViewState.End;
                    EndResult();//終了処理
                    break;

                case ResultViewState.End:
                    break;

                default:
                    break;
            }

        }


        /// <summary>
        /// 実行中の演出があれば、キャンセルして最終表示にする
        /// </summary>
        public void CancelNowTween()
        {
            if (nowTween != null)
            {
                // Passing true runs the tween's onComplete, so the views snap to their final
                // positions and alpha values.
                LeanTween.cancel(nowTween.uniqueId, true);
            }
            nowTween = null;
        }

        /// <summary>
        /// ストーリー結果の演出
        /// </summary>
        public void PlayStoryAnim()
        {
            // This queues the indices of cleared missions. For example, clears {false, true, true}
            // queues 1 and then 2.
            Queue<int> animMissions = new Queue<int>();
            for (int i = 0; i < clears.Length; i++)
            {
                var number = i;
                if (clears[i])
                {
                    animMissions.Enqueue(number);
                }
            }

            //初回クリアの種類があるか
            bool userFirstClear = _rewards.ContainsKey(ResultRewardType.FirstClear);

            //ミッション報酬があるか調べる
            bool userAllMissionClear = _rewards.ContainsKey(ResultRewardType.Mission);

            //付与経験値を取ってくる
            MasterAdvEpisodeInfo nowEpsode = GameManager.getInstance.master.AdvEpisodeInfo(_nowEpsodeID);
            // A missing master entry makes the added experience 0, so the experience animation
            // shows no gain.
            if (nowEpsode == null)
            {
                _addUserExp = 0;
            }
            else
            {
                _addUserExp = nowEpsode.user_exp;
            }


            _playStoryAnim = true;


            // The steps run strictly in sequence, each started from the previous step's completion
            // callback: first-clear icon, all-mission condition, mission icons, then user
            // experience.
            _storyBattleResultView.PlayAnim_FirstIconClear(userFirstClear, () =>
            {
                _storyBattleResultView.PlayAnim_ConditionClear(userAllMissionClear, () =>
                {
                    _storyBattleResultView.PlayAnim_MissionIcons(animMissions, () =>
                    {
                        // The callback reports how many levels were gained and the final
                        // experience. For example, starting at level 5 with levelUpCount 2 shows
                        // the rank-up demo for 5 to 7, then the final view at level 7.
                        _storyBattleResultView.PlayAnim_UserExp(_beforUserLevel, _beforUserExp, _addUserExp, (int levelUpCount, int after) =>
                        {
                            //ここで最終データに書き換え
                            _afterUserExp = after;
                            if (levelUpCount > 0)
                            {
                                RankUpDemo.create(_beforUserLevel, _beforUserLevel + levelUpCount, () =>
                                {

                                    //リザルトアニメの最終表示のための呼び出し
                                    _storyBattleResultView.SetAnimEndView(userFirstClear, userAllMissionClear, clears, _beforUserLevel + levelUpCount, _afterUserExp, _addUserExp);
                                    // The flag must be cleared before ChangeNextView, or the None
                                    // case would request a cancel again instead of advancing to
                                    // Story.
                                    _playStoryAnim = false;
                                    ChangeNextView();
                                });
                            }
                            else
                            {
                                //リザルトアニメの最終表示のための呼び出し
                                _storyBattleResultView.SetAnimEndView(userFirstClear, userAllMissionClear, clears, _beforUserLevel + levelUpCount, _afterUserExp, _addUserExp);
                                _playStoryAnim = false;
                                ChangeNextView();
                            }
                        });
                    });
                });
            });

        }

        public void CancelStoryViewAnimation()
        {
            _storyBattleResultView.animCancelFlag = true;
        }

        [ContextMenu("Debug_StoryAnim")]
        public void DEBUG_StoryAnim()
        {
            clears = new bool[] { false, true, true };
            _addUserExp = 100;

            PlayStoryAnim();
        }

        public void DEBUG_NextView()
        {
            ChangeNextView();
        }

        public void DEBUG_UserLevelUpView()
        {
            // This plays the unit experience animation with fixed values of 50 and 30 and an empty
            // completion action.
            _storyResultUnitView.PlayAnim_UnitExp(50, 30, () => { });
        }


        /// <summary>
        /// Both views slide left by the x distance between them over 0.3 seconds while the story
        /// view fades out and the unit view fades in. For example, with story at x 0 and unit at x
        /// 800, diff is 800. At value 0.5 the story is at -400 and the unit at 400. onComplete
        /// places the story at -800 and the unit at 0.
        /// </summary>
        public void PlayStoryToUnit()
        {
            Vector3 StartStory = _storyBattleResultView.gameObject.transform.localPosition;
            Vector3 StartUnit = _storyResultUnitView.gameObject.transform.localPosition;

            float diff = StartUnit.x - StartStory.x;

            nowTween = LeanTween.value(gameObject, 0, 1, 0.3f).setOnUpdate((float value) =>
            {
                _storyCanvasGroup.alpha = 1 - value;
                _unitCanvasGroup.alpha = value;
                _storyBattleResultView.gameObject.transform.localPosition = new Vector3(StartStory.x - (diff * value), StartStory.y, StartStory.z);
                _storyResultUnitView.gameObject.transform.localPosition = new Vector3(StartUnit.x - (diff * value), StartUnit.y, StartUnit.z);
            }).setOnComplete(() =>
            {
                _storyBattleResultView.gameObject.transform.localPosition = new Vector3(-StartUnit.x, StartStory.y, StartStory.z);
                _storyResultUnitView.gameObject.transform.localPosition = new Vector3(StartStory.x, StartUnit.y, StartUnit.z);
                _storyCanvasGroup.alpha = 0;
                _unitCanvasGroup.alpha = 1;
            });

        }


        /// <summary>
        /// ユニット結果の演出
        /// </summary>
        public void PlayUnitAnim()
        {

            MasterAdvEpisodeInfo advEpisodeInfo = GameManager.getInstance.master.AdvEpisodeInfo(_nowEpsodeID);
            if (advEpisodeInfo == null)
            {
                // With no master entry, ChangeNextView is not called here, so the state stays Unit
                // until the next tap.
                return;
            }

            // When the hero and kizuna experience animation completes, it advances the state from
            // Unit to End.
            _storyResultUnitView.PlayAnim_UnitExp(advEpisodeInfo.hero_exp, advEpisodeInfo.kizuna_exp, () => { ChangeNextView(); });

        }


        public void setResultFinishCallback(System.Action callback)
        {
            resultFinishCallback = callback;
        }

        /// <summary>
        /// リザルト終了時の実際の処理
        /// </summary>
        public void EndResult()
        {
            // Progress is marked AfterResult before leaving the screen.
            GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress = OnProgressStoryInfo.OnProgress.AfterResult;

            //戦略画面に遷移させる
            MyPageMapMain map = GameManager.getInstance.UI.myPageMapMain;
            // Without a my-page map, all UI is faded out instead of switching the map to the
            // scenario UI.
            if (map != null)
            {
                map.changeUI(UIControlBase.TYPE.SCENARIO);
            }
            else
            {
                UIController.fadeoutAllUI();
            }

            setMypageInteractable(true);
            if (resultFinishCallback != null)
            {
                resultFinishCallback();
            }


        }

        #region Debug

        [ContextMenu("SetButtonClick")]
        public void SetBu()
        {
            _battleResultView.SetNextButtonCallBack(() => ChangeNextView());
        }

        [ContextMenu("ButtonClick")]
        public void Debug()
        {
            ChangeNextView();
        }

        #endregion


        /// <summary>
        /// The rewards are flattened in this order per reward message: items, then heroes, then
        /// equipment, then souls. Hero IDs are converted to strings, and each hero or equipment
        /// entry counts as 1. An empty input gives an empty list.
        /// </summary>
        public static List<RewardDatas> ConvertRewardData(List<RewardSubMessage> rewardInfos)
        {

            List<RewardDatas> list = new List<RewardDatas>();

            foreach (RewardSubMessage info in rewardInfos)
            {
                for (int i = 0; i < info.UserItem.Count; i++)
                {
                    RewardDatas rewardDatas = new RewardDatas();
                    rewardDatas.type = ResultRewardKind.Item;
                    rewardDatas.masterID = info.UserItem[i].ItemID;
                    rewardDatas.itemCategory = (ITEMCATEGORY)info.UserItem[i].ItemCategory;
                    rewardDatas.num = info.UserItem[i].Num;

                    list.Add(rewardDatas);

                }
                for (int i = 0; i < info.UserHero.Count; i++)
                {
                    RewardDatas rewardDatas = new RewardDatas();
                    rewardDatas.type = ResultRewardKind.Hero;
                    rewardDatas.masterID = info.UserHero[i].HeroID.ToString();
                    rewardDatas.num = 1;
                    list.Add(rewardDatas);

                }
                for (int i = 0; i < info.UserEquipment.Count; i++)
                {
                    RewardDatas rewardDatas = new RewardDatas();
                    rewardDatas.type = ResultRewardKind.Equip;
                    rewardDatas.masterID = info.UserEquipment[i].EquipmentID;
                    rewardDatas.num = 1;
                    list.Add(rewardDatas);

                }
                for (int i = 0; i < info.UserSoul.Count; i++)
                {
                    RewardDatas rewardDatas = new RewardDatas();
                    rewardDatas.type = ResultRewardKind.Soul;
                    rewardDatas.masterID = info.UserSoul[i].HeroID;
                    rewardDatas.num = info.UserSoul[i].Num;
                    list.Add(rewardDatas);
                }

            }

            return list;
        }

        private void setMypageInteractable(bool isActive)
        {
            // If there is no UIManager, the lock or unlock is skipped without error.
            UIManager uiManager = GameManager.getInstance.UI;
            if (uiManager != null)
            {
                uiManager.setInteractableBackButton(isActive);
                uiManager.setInteractableCommonHeader(isActive);
                uiManager.setInteractiveMypageFooter(isActive);
            }
        }
    }

}
