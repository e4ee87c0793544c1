/*
 * Builds and drives a story screen with three tabs (main, character and event stories), each
 * backed by its own UIStoryController. Start allocates one episode, section and chapter list per
 * story category and wires the tab buttons. It preloads chapter cut-in images, then builds the
 * lists either at once, when user story progress is already held, or after fetching progress from
 * the server. The lists are built bottom-up: master episodes are filtered by time, weekday and
 * unlock condition, then rolled up into sections and chapters. The controllers get these lists
 * plus callbacks to open the briefing and to rebuild the lists. A tab is then chosen, possibly
 * jumping to a section or episode taken from setTransitionTarget or from the post-battle progress
 * state.
 */
using Lambda.Net;
using Lambda.UGUILibrary;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace Lambda
{
    /// <summary>
    /// ストーリー画面を管理するクラス
    /// </summary>
    public class UIStoryManager : MonoBehaviour
    {
        /// <summary>
        /// メインストーリー画面
        /// </summary>
        [Header("Set Obj")]
        [SerializeField]
        UIStoryController _mainStoryController;
        /// <summary>
        /// サブストーリー画面
        /// </summary>
        [SerializeField]
        UIStoryController _subStoryController;
        /// <summary>
        /// イベントストーリー画面
        /// </summary>
        [SerializeField]
        UIStoryController _eventStoryController;

        /// <summary>
        /// メインストーリータブのボタン
        /// </summary>
        [Space(3)]
        [Header("SetBtn")]
        [SerializeField]
        CustomButton _storyTabBtn;
        /// <summary>
        /// サブストーリータブのボタン
        /// </summary>
        [SerializeField]
        CustomButton _episodeTabBtn;
        /// <summary>
        /// イベントストーリータブのボタン
        /// </summary>
        [SerializeField]
        CustomButton _eventTabBtn;

        /// <summary>
        /// メインストーリータブのテキスト
        /// </summary>
        [SerializeField]
        TextMeshProUGUI _storyTabText;
        /// <summary>
        /// サブストーリータブのテキスト
        /// </summary>
        [SerializeField]
        TextMeshProUGUI _episodeTabText;
        /// <summary>
        /// イベントストーリータブのテキスト
        /// </summary>
        [SerializeField]
        TextMeshProUGUI _eventTabText;

        /// <summary>
        /// ボタンカラー変更に使用するアクティブな画像
        /// </summary>
        [SerializeField]
        Sprite _activeImage;
        /// <summary>
        /// ボタンカラー変更に使用する非アクティブな画像
        /// </summary>
        [SerializeField]
        Sprite _inActiveImage;

        /// <summary>
        /// Assigned only at the end of Start and used by openBriefing, so the briefing cannot be
        /// opened before Start has finished.
        /// </summary>
        MyPageMapMain _main;

        // ユーザーストーリーデータは各種ストーリーカテゴリ単位で保有する
        /// <summary>
        /// 各カテゴリで保持するエピソードデータ
        /// </summary>
        Dictionary<MasterAdvChapterInfo.StoryCategoryNo, List<StoryEpisodeData>> _dicStoryEpisodeData;
        /// <summary>
        /// 各カテゴリで保持するセクションデータ
        /// </summary>
        Dictionary<MasterAdvChapterInfo.StoryCategoryNo, List<StorySectionData>> _dicStorySectionData;
        /// <summary>
        /// 各カテゴリで保持するチャプターデータ
        /// </summary>
        Dictionary<MasterAdvChapterInfo.StoryCategoryNo, List<StoryChapterData>> _dicStoryChapterData;

        /// <summary>
        /// 戦闘後などの演出遷移やカテゴリ丸ごとの遷移に使用する物語カテゴリNo
        /// </summary>
        MasterAdvChapterInfo.StoryCategoryNo _targetStoryCategoryNo;
        /// <summary>
        /// 戦闘後などの演出遷移に使用するセクションID
        /// </summary>
        string _targetSectionId;
        /// <summary>
        /// 戦闘後などの演出遷移に使用するエピソードID
        /// </summary>
        string _targetEpisodeId;

        /// <summary>
        /// 引き継ぎした遷移先のカテゴリを指定する
        /// </summary>
        /// <param name="storyCategoryNo">物語カテゴリ番号</param>
        public void setTransitionTarget(MasterAdvChapterInfo.StoryCategoryNo storyCategoryNo)
        {
            _targetStoryCategoryNo = storyCategoryNo;
        }

        /// <summary>
        /// 引き継ぎしたセクションID、エピソードIDの遷移を指定する
        /// </summary>
        /// <param name="targetSectionId">引き継ぎしたセクションID</param>
        /// <param name="targetEpisodeId">引き継ぎしたエピソードID</param>
        public void setTransitionTarget(string targetSectionId, string targetEpisodeId)
        {
            // The section is honoured only if it and its chapter both exist in the master data.
            // The episode id may be null, which makes the controller jump to the section alone.
            _targetSectionId = targetSectionId;
            _targetEpisodeId = targetEpisodeId;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
        {
            // Must run first: every createUserStory* method indexes the dictionaries by category
            // and would throw KeyNotFoundException on a missing key.
            dictionaryInit();

            // タブ切り替え
            _storyTabBtn.onClick.AddListener(() => changeTab(MasterAdvChapterInfo.StoryCategoryNo.MainStory));
            // Each tab button maps to one category, and changeTab handles the activation and
            // styling.
            _episodeTabBtn.onClick.AddListener(() => changeTab(MasterAdvChapterInfo.StoryCategoryNo.CharacterStory));
            _eventTabBtn.onClick.AddListener(() => changeTab(MasterAdvChapterInfo.StoryCategoryNo.EventStory));

            // Image loading is started before the story data is built, on both the cached path and
            // the fetch path.
            loadChapterImages();

            // A non-empty user story list is taken as progress already loaded. A user with no
            // story records at all therefore triggers a server fetch every time the screen opens.
            if (GameManager.getInstance.user.userStoryList.Any())
            {
                // 表示データを作成して表示する
                initializeStoryBunners();
            }
            else
            {
                // 物語の進行情報読み込み
                StartCoroutine(startMain());
            }

            // Runs after the synchronous initializeStoryBunners call, so on the cached path
            // initialization happens before _main is set.
            _main = GameManager.getInstance.UI.uiMyPageFooter.main;
        }

        /// <summary>
        /// Fetches story progress from the server and then builds the screen, blocking navigation
        /// while the request is pending.
        /// </summary>
        IEnumerator startMain()
        {
            UIManager ui = GameManager.getInstance.UI;
            if (ui != null)
            {
                // Back button, header and footer are disabled so the user cannot leave
                // mid-request; the callback re-enables them whether the request fails or succeeds.
                ui.setInteractableBackButton(false);
                ui.setInteractableCommonHeader(false);
                ui.setInteractiveMypageFooter(false);
            }

            UnityAction<APIResult> _finishCallback = _result =>
            {
                // On failure no lists are built and the controllers are never initialized; the
                // dialog's close action fades out all UI.
                if (_result.isError)
                {
                    TutorialController.instance.hideTutorialMask();
                    DialogUtility.ShowCommonDialog("物語", "物語の進行状況を読み込めませんでした", "閉じる", () => { UIController.fadeoutAllUI(); }, Lambda.UGUILibrary.DialogCommon.Style.Mini);
                }
                else
                {
                    // On success the freshly loaded progress is turned into lists and the initial
                    // tab is shown.
                    initializeStoryBunners();
                }

                if (ui != null)
                {
                    ui.setInteractableBackButton(true);
                    ui.setInteractableCommonHeader(true);
                    ui.setInteractiveMypageFooter(true);
                }
            };
            // The coroutine waits on the API call; all follow-up work happens inside
            // _finishCallback.
            yield return APICall.GetStoryProgress(_finishCallback);
        }

        /// <summary>
        /// 全チャプター画像をロードする
        /// </summary>
        void loadChapterImages()
        {
            // Takes the key (chapter id) of every master chapter except those in the
            // CharacterStory category, so character-story chapters get no cut-in image preloaded.
            List<string> chapters = GameManager.getInstance.master.dicAdvChapterInfo
                .Where(info => info.Value.category_no != MasterAdvChapterInfo.StoryCategoryNo.CharacterStory)
                .Select(info => info.Key)
                .ToList();
            chapters.ForEach(chapterId =>
            {
                // Each chapter id is used as the image key within the StoryCutIn resource
                // category.
                UIResourceStorage.getInstance().loadImage(chapterId, UIResourceStorage.ImageResourceCategory.StoryCutIn);
            });
        }

        /// <summary>
        /// ユーザーの進行状況に合わせて物語操作画面を初期表示する
        /// </summary>
        void initializeStoryBunners()
        {
            // The STORY1 tutorial mask is hidden and then shown at step 0. If the STORY1 status is
            // exactly 50, it is rewritten to 20 and step 20 is shown as well. Step 60 is requested
            // last in every case.
            TutorialController.instance.hideTutorialMask();
            StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.STORY1, 0));
            if (GameManager.getInstance.user.TutorialStatus(TUTORIAL.STORY1) == 50)
            {
                GameManager.getInstance.user.setTutorialStatus(TUTORIAL.STORY1, 20);
                StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.STORY1, 20));
            }
            StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.STORY1, 60));
            // Must precede the controller initialize calls, which receive the per-category lists
            // filled here.
            createUserStoryData();
            // Each controller receives its own category's chapter, section and episode lists.
            // updateUserStoryData is passed in so a controller can ask for every category to be
            // rebuilt.
            _mainStoryController.initialize(_dicStoryChapterData[MasterAdvChapterInfo.StoryCategoryNo.MainStory], _dicStorySectionData[MasterAdvChapterInfo.StoryCategoryNo.MainStory], _dicStoryEpisodeData[MasterAdvChapterInfo.StoryCategoryNo.MainStory], openBriefing, updateUserStoryData);
            _subStoryController.initialize(_dicStoryChapterData[MasterAdvChapterInfo.StoryCategoryNo.CharacterStory], _dicStorySectionData[MasterAdvChapterInfo.StoryCategoryNo.CharacterStory], _dicStoryEpisodeData[MasterAdvChapterInfo.StoryCategoryNo.CharacterStory], openBriefing, updateUserStoryData);
            _eventStoryController.initialize(_dicStoryChapterData[MasterAdvChapterInfo.StoryCategoryNo.EventStory], _dicStorySectionData[MasterAdvChapterInfo.StoryCategoryNo.EventStory], _dicStoryEpisodeData[MasterAdvChapterInfo.StoryCategoryNo.EventStory], openBriefing, updateUserStoryData);
            // MainStory is shown first by default; the branches below may switch to another tab.
            changeTab(MasterAdvChapterInfo.StoryCategoryNo.MainStory);
            // 表示遷移処理
            OnProgressStoryInfo.OnProgress onProgress = GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress;
            var episodeMaster = GameManager.getInstance.master.dicAdvEpisodeInfo;
            var sectionMaster = GameManager.getInstance.master.dicAdvSectionInfo;
            var chapterMaster = GameManager.getInstance.master.dicAdvChapterInfo;
            // The category is not taken from the caller; it comes from the section's chapter in
            // the master data.
            if (_targetSectionId != null && sectionMaster.ContainsKey(_targetSectionId) && chapterMaster.ContainsKey(sectionMaster[_targetSectionId].chapter_id))
            {
                // タブ先指定あり
                MasterAdvChapterInfo chapter = chapterMaster[sectionMaster[_targetSectionId].chapter_id];
                changeTabAndTransitionTarget(chapter.category_no, _targetSectionId, _targetEpisodeId);
            }
            else if (_targetStoryCategoryNo != default(MasterAdvChapterInfo.StoryCategoryNo))
            {
                changeTab(_targetStoryCategoryNo);
            }
            else if (onProgress == OnProgressStoryInfo.OnProgress.FirstBackMypage || onProgress == OnProgressStoryInfo.OnProgress.AfterResult)
            {
                // MyPageからの初回遷移、バトル後は戻り
                GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress = OnProgressStoryInfo.OnProgress.OutStory;
                OnProgressStoryInfo onProgressStoryInfo = GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo;
                if (episodeMaster != null && chapterMaster != null && onProgressStoryInfo != null && episodeMaster.ContainsKey(onProgressStoryInfo.episodeId) && chapterMaster.ContainsKey(episodeMaster[onProgressStoryInfo.episodeId].chapter_id))
                {
                    MasterAdvEpisodeInfo episode = episodeMaster[onProgressStoryInfo.episodeId];
                    MasterAdvChapterInfo chapter = chapterMaster[episode.chapter_id];
                    // A win opens the section only, because the episode is null. A loss reopens
                    // the same episode. Any other result type leaves the MainStory tab as it is.
                    if (GameManager.getInstance.battleManager.resultType == BattleManager.ResultType.Win)
                    {
                        changeTabAndTransitionTarget(chapter.category_no, episode.section_id, null);
                    }
                    else if (GameManager.getInstance.battleManager.resultType == BattleManager.ResultType.Lose)
                    {
                        changeTabAndTransitionTarget(chapter.category_no, episode.section_id, episode.episode_id);
                    }
                }
                else
                {
                    // Reached when the progress episode or its chapter is missing from the master
                    // data.
                    DialogUtility.ShowCommonDialog("物語", "物語の進行状況を読み込めませんでした", "閉じる", () => { UIController.fadeoutAllUI(); }, Lambda.UGUILibrary.DialogCommon.Style.Default);
                }
            }
        }

        /// <summary>
        /// Switches tab first, so the target controller has run setChapter and is active before
        /// transitionTarget is called on it. A category outside the three cases changes nothing
        /// apart from clearing the back button callbacks.
        /// </summary>
        void changeTabAndTransitionTarget(MasterAdvChapterInfo.StoryCategoryNo category_no, string section_id, string episode_id)
        {
            changeTab (category_no);
            switch (category_no)
            {
            case MasterAdvChapterInfo.StoryCategoryNo.MainStory:
                _mainStoryController.transitionTarget (section_id, episode_id);
                break;
            case MasterAdvChapterInfo.StoryCategoryNo.CharacterStory:
                _subStoryController.transitionTarget (section_id, episode_id);
                break;
            case MasterAdvChapterInfo.StoryCategoryNo.EventStory:
                _eventStoryController.transitionTarget (section_id, episode_id);
                break;
            }
        }

        /// <summary>
        /// ユーザーのデータを作成
        /// </summary>
        void createUserStoryData()
        {
            // Builds every category in the order episodes, then sections, then chapters. Sections
            // are derived from the episode list and chapters from the section list, so the order
            // matters.
            MasterAdvChapterInfo.StoryCategoryNo[] storyCategory = (MasterAdvChapterInfo.StoryCategoryNo[])Enum.GetValues(typeof(MasterAdvChapterInfo.StoryCategoryNo));
            foreach (MasterAdvChapterInfo.StoryCategoryNo storyCategoryNo in storyCategory)
            {
                createUserStoryEpisodeData(storyCategoryNo);
                createUserStorySectionData(storyCategoryNo);
                createUserStoryChapterData(storyCategoryNo);
            }
        }

        /// <summary>
        /// ユーザーのデータを更新
        /// </summary>
        void updateUserStoryData()
        {
            // Passed to the controllers as a rebuild callback. Without the Clear calls, the Add
            // calls in the create methods would append duplicate entries.
            MasterAdvChapterInfo.StoryCategoryNo[] storyCategory = (MasterAdvChapterInfo.StoryCategoryNo[])Enum.GetValues(typeof(MasterAdvChapterInfo.StoryCategoryNo));

            foreach (MasterAdvChapterInfo.StoryCategoryNo storyCategoryNo in storyCategory)
            {
                _dicStoryEpisodeData[storyCategoryNo].Clear();
                _dicStorySectionData[storyCategoryNo].Clear();
                _dicStoryChapterData[storyCategoryNo].Clear();

                createUserStoryEpisodeData(storyCategoryNo);
                createUserStorySectionData(storyCategoryNo);
                createUserStoryChapterData(storyCategoryNo);
            }
        }

        /// <summary>
        /// ユーザーの進行度に応じてデータを作成する
        /// </summary>
        void createUserStoryEpisodeData(MasterAdvChapterInfo.StoryCategoryNo storyCategoryNo)
        {
            // Appends one StoryEpisodeData per qualifying master episode to the category's list.
            // An episode whose chapter_id is missing from the chapter master is skipped entirely.
            Dictionary<string, MasterAdvEpisodeInfo> episodesMaster = GameManager.getInstance.master.dicAdvEpisodeInfo;
            Dictionary<string, MasterAdvChapterInfo> chapterMaster = GameManager.getInstance.master.dicAdvChapterInfo;
            DateTime now = Util.Now;
            IEnumerable<KeyValuePair<string, MasterAdvEpisodeInfo>> activeEpisodes = episodesMaster.Where(x =>
            {
                if (!chapterMaster.ContainsKey(x.Value.chapter_id))
                    return false;
                // The open window is half-open, [open_time, close_time). An episode outside it is
                // never listed, even when appear_with_closed is set.
                return chapterMaster[x.Value.chapter_id].category_no == storyCategoryNo && x.Value.open_time <= now && now < x.Value.close_time;
            });
            // dicDayOfTheWeek is keyed by Japanese abbreviated weekday names, so "ddd" must be
            // formatted in ja-JP whatever the device culture.
            var ci = System.Globalization.CultureInfo.GetCultureInfo("ja-JP");
            int dayOfTheDateNum = MasterAdvEpisodeInfo.dicDayOfTheWeek[now.ToString("ddd", ci)];
            // A return inside this lambda only skips the current episode, not the rest of the
            // loop.
            activeEpisodes.ToList().ForEach(episodePair =>
            {
                MasterAdvEpisodeInfo masterEpisode = episodePair.Value;

                StoryEpisodeData userStoryEpisode = new StoryEpisodeData();
                userStoryEpisode.isOpen = true;
                UserStoryInfo userStoryInfo = GameManager.getInstance.user.getUserStory(masterEpisode.episode_id);
                // Without a user record, a blank UserStoryInfo carrying just the episode id is
                // used, and isNew keeps StoryEpisodeData's default value.
                if (userStoryInfo == null)
                {
                    // 未読の場合は新規データを作成
                    userStoryInfo = new UserStoryInfo();
                    userStoryInfo.episodeId = masterEpisode.episode_id;
                }
                else
                {
                    // 更新を行っていればNEWは表示しない
                    userStoryEpisode.isNew = false;
                }
                userStoryEpisode.userStoryInfo = userStoryInfo;

                #region 利用不可時の振る舞いについて
                // 利用不可の初期値は全て描画する
                if (now < masterEpisode.start_time || masterEpisode.end_time <= now)
                {
                    if (!masterEpisode.appear_with_closed)
                        return;
                    userStoryEpisode.setCloseReason(StoryEpisodeData.CloseReason.OutOfTerm);
                }

                // The episode passes when its dow_limitation equals today's number or equals the
                // "無制限" entry. Otherwise the same drop-or-mark rule applies. One episode can
                // receive more than one setCloseReason call, for example both OutOfTerm and
                // OutOfDayOfWeek.
                if (masterEpisode.dow_limitation != dayOfTheDateNum && masterEpisode.dow_limitation != MasterAdvEpisodeInfo.dicDayOfTheWeek["無制限"])
                {
                    if (!masterEpisode.appear_with_closed)
                        return;
                    userStoryEpisode.setCloseReason(StoryEpisodeData.CloseReason.OutOfDayOfWeek);
                }
                #endregion
                // Every case follows one pattern: a met condition breaks and the episode is added;
                // an unmet condition drops it, or adds it with a close reason when
                // appear_with_closed is true. CANT_CHALENGE is always treated as unmet.
                switch (masterEpisode.open_cond_type)
                {
                case MasterAdvEpisodeInfo.OpenCondType.None:
                    // 無条件でNW追加
                    break;
                case MasterAdvEpisodeInfo.OpenCondType.CANT_CHALENGE:
                    if (!masterEpisode.appear_with_closed)
                        return;
                    userStoryEpisode.setCloseReason(StoryEpisodeData.CloseReason.CantChallenge);
                    break;
                case MasterAdvEpisodeInfo.OpenCondType.Episode:
                    // エピソード条件の場合は一括クリアされているのが前提条件
                    UserStoryInfo oneBeforeuserStoryInfo = GameManager.getInstance.user.getUserStory(masterEpisode.open_cond_id);
                    if (oneBeforeuserStoryInfo != null && oneBeforeuserStoryInfo.isClear)
                        break;
                    if (!masterEpisode.appear_with_closed)
                        return;
                    userStoryEpisode.setCloseReason(StoryEpisodeData.CloseReason.NotClearOneBefore);
                    break;
                case MasterAdvEpisodeInfo.OpenCondType.PlayerLevel:
                    // open_cond_id is parsed as the required level, falling back to 0. An
                    // unparsable id therefore lets any player whose level is 0 or above through.
                    int requirePlayerLevel = Util.TryParseToInt(masterEpisode.open_cond_id, 0);
                    if (GameManager.getInstance.user.userBaseInfo.level >= requirePlayerLevel)
                        break;
                    if (!masterEpisode.appear_with_closed)
                        return;
                    userStoryEpisode.setCloseReason(StoryEpisodeData.CloseReason.NotEnoughPlayerLevel);
                    break;
                // キズナレベル
                case MasterAdvEpisodeInfo.OpenCondType.Bond1:
                    // Bond1 to Bond5 pass the required kizuna level 1 to 5. For example, a Bond3
                    // episode with the hero at kizuna level 2 gives 2 >= 3, which is false, so it
                    // is dropped or marked NotEnoughBond.
                    if (isOpenEpisodeByBond(1, masterEpisode))
                        break;
                    if (!masterEpisode.appear_with_closed)
                        return;
                    userStoryEpisode.setCloseReason(StoryEpisodeData.CloseReason.NotEnoughBond);
                    break;
                case MasterAdvEpisodeInfo.OpenCondType.Bond2:
                    if (isOpenEpisodeByBond(2, masterEpisode))
                        break;
                    if (!masterEpisode.appear_with_closed)
                        return;
                    userStoryEpisode.setCloseReason(StoryEpisodeData.CloseReason.NotEnoughBond);
                    break;
                case MasterAdvEpisodeInfo.OpenCondType.Bond3:
                    if (isOpenEpisodeByBond(3, masterEpisode))
                        break;
                    if (!masterEpisode.appear_with_closed)
                        return;
                    userStoryEpisode.setCloseReason(StoryEpisodeData.CloseReason.NotEnoughBond);
                    break;
                case MasterAdvEpisodeInfo.OpenCondType.Bond4:
                    if (isOpenEpisodeByBond(4, masterEpisode))
                        break;
                    if (!masterEpisode.appear_with_closed)
                        return;
                    userStoryEpisode.setCloseReason(StoryEpisodeData.CloseReason.NotEnoughBond);
                    break;
                case MasterAdvEpisodeInfo.OpenCondType.Bond5:
                    if (isOpenEpisodeByBond(5, masterEpisode))
                        break;
                    if (!masterEpisode.appear_with_closed)
                        return;
                    userStoryEpisode.setCloseReason(StoryEpisodeData.CloseReason.NotEnoughBond);
                    break;
                // Open condition types not handled above are never added, even with
                // appear_with_closed set.
                default:
                    // 謎条件は足さない
                    return;
                }
                _dicStoryEpisodeData[storyCategoryNo].Add(userStoryEpisode);
            });
        }

        /// <summary>
        /// キズナランクに応じて解禁判定を行う
        /// </summary>
        /// <returns><c>true</c> if this instance is open episode by bond the specified bondLevel episodeInfo; otherwise, <c>false</c>.</returns>
        /// <param name="bondLevel">Bond level.</param>
        /// <param name="episodeInfo">Episode info.</param>
        bool isOpenEpisodeByBond(int bondLevel, MasterAdvEpisodeInfo episodeInfo)
        {
            // For bond conditions, open_cond_id holds the hero identifier whose kizuna level is
            // compared.
            string condText = episodeInfo.open_cond_id;
            return GameManager.getInstance.user.GetUserHeroKizunaLevel(condText) >= bondLevel;
        }

        /// <summary>
        /// ユーザーの進行度に応じてデータを作成する
        /// </summary>
        void createUserStorySectionData(MasterAdvChapterInfo.StoryCategoryNo storyCategoryNo)
        {
            // Emits a StorySectionData for each master section that has at least one listed
            // episode of this category, so the episode list must already be built.
            Dictionary<string, MasterAdvEpisodeInfo> episodeMaster = GameManager.getInstance.master.dicAdvEpisodeInfo;
            Dictionary<string, MasterAdvSectionInfo> sectionMaster = GameManager.getInstance.master.dicAdvSectionInfo;
            foreach (MasterAdvSectionInfo sectionInfo in sectionMaster.Values)
            {
                // Lazy query: it is evaluated again by each Any, Where and FirstOrDefault below.
                IEnumerable<StoryEpisodeData> episodes = _dicStoryEpisodeData[storyCategoryNo]
                    .Where(x => episodeMaster[x.userStoryInfo.episodeId].section_id == sectionInfo.section_id);
                // 有効なエピソードが存在する場合のみ、Sectionの存在を追加する
                if (episodes.Any())
                {
                    StorySectionData userStorySection = new StorySectionData();
                    userStorySection.sectionId = sectionInfo.section_id;

                    // Complete only when every episode in the section has all three mission clear
                    // flags set; a single missing flag makes it false.
                    userStorySection.isComplete = !episodes.Where(x => !x.userStoryInfo.isMissionClear1 || !x.userStoryInfo.isMissionClear2 || !x.userStoryInfo.isMissionClear3).Any();
                    // The section is marked new if any of its episodes is new.
                    userStorySection.isNew = episodes.Where(x => x.isNew).Any();

                    // サブストーリーはキャラ所持状況によって変える
                    if (storyCategoryNo == MasterAdvChapterInfo.StoryCategoryNo.CharacterStory)
                    {
                        // Only the first listed episode is checked: the section is open when the
                        // user owns a hero whose characterID equals that episode's open_cond_id.
                        userStorySection.isOpen = GameManager.getInstance.user.userHeroInfo.heros.Any(x => x.characterID == episodeMaster[episodes.FirstOrDefault().userStoryInfo.episodeId].open_cond_id);
                    }
                    else
                    {
                        userStorySection.isOpen = true;
                    }

                    _dicStorySectionData[storyCategoryNo].Add(userStorySection);
                }
            }
        }

        /// <summary>
        /// ユーザーの進行度に応じてデータを作成する
        /// </summary>
        void createUserStoryChapterData(MasterAdvChapterInfo.StoryCategoryNo storyCategoryNo)
        {
            // Rolls sections up into chapters the same way sections are rolled up from episodes,
            // so it must run after createUserStorySectionData.
            Dictionary<string, MasterAdvSectionInfo> sectionMaster = GameManager.getInstance.master.dicAdvSectionInfo;
            Dictionary<string, MasterAdvChapterInfo> chapterMaster = GameManager.getInstance.master.dicAdvChapterInfo;
            foreach (MasterAdvChapterInfo chapterInfo in chapterMaster.Values)
            {
                IEnumerable<StorySectionData> sections = _dicStorySectionData[storyCategoryNo]
                    .Where(x => sectionMaster[x.sectionId].chapter_id == chapterInfo.chapter_id);

                // 有効なセクションが存在する場合のみ、Chapterの存在を追加する
                if (sections.Any())
                {
                    StoryChapterData userStoryChapter = new StoryChapterData();
                    userStoryChapter.chapterId = chapterInfo.chapter_id;

                    // A chapter is complete only when all of its listed sections are complete, and
                    // new if any of them is new.
                    userStoryChapter.isComplete = !sections.Where(x => !x.isComplete).Any();
                    userStoryChapter.isNew = sections.Where(x => x.isNew).Any();

                    _dicStoryChapterData[storyCategoryNo].Add(userStoryChapter);
                }
            }
        }

        /// <summary>
        /// Creates an empty list for every enum value, including any category that has no tab, so
        /// later indexing by category cannot miss a key.
        /// </summary>
        void dictionaryInit()
        {
            _dicStoryChapterData = new Dictionary<MasterAdvChapterInfo.StoryCategoryNo, List<StoryChapterData>>();
            _dicStorySectionData = new Dictionary<MasterAdvChapterInfo.StoryCategoryNo, List<StorySectionData>>();
            _dicStoryEpisodeData = new Dictionary<MasterAdvChapterInfo.StoryCategoryNo, List<StoryEpisodeData>>();

            MasterAdvChapterInfo.StoryCategoryNo[] storyCategory = (MasterAdvChapterInfo.StoryCategoryNo[])Enum.GetValues(typeof(MasterAdvChapterInfo.StoryCategoryNo));
            foreach (MasterAdvChapterInfo.StoryCategoryNo storyCategoryNo in storyCategory)
            {
                _dicStoryChapterData.Add(key: storyCategoryNo, value: new List<StoryChapterData>());
                _dicStorySectionData.Add(key: storyCategoryNo, value: new List<StorySectionData>());
                _dicStoryEpisodeData.Add(key: storyCategoryNo, value: new List<StoryEpisodeData>());
            }
        }

        /// <summary>
        /// Switches the page to the briefing UI through _main, which is set at the end of Start.
        /// </summary>
        void openBriefing(StoryEpisodeData episodeData)
        {
            _main.changeUI(UIControlBase.TYPE.BRIEFING, null, null, false, null);
        }

        /// <summary>
        /// 指定したタブの画面に切り替える
        /// </summary>
        void changeTab(MasterAdvChapterInfo.StoryCategoryNo state, bool isBackButton = false)
        {
            // 全てのタブ切り替えで戻るボタンのコールバックをクリアする
            UIBackButton backButton = GameManager.getInstance.UI.uiBackButton;
            // Clearing on every tab switch means no back-button callback registered for the
            // previous tab survives.
            if (backButton != null)
            {
                backButton.clearBackButtonFunctions();
            }

			switch (state)
			{
			// Each case calls setChapter on the chosen controller before activating it, then
			// deactivates the other two. The active tab gets _activeImage and text color (255,
			// 247, 205, 255); inactive tabs get _inActiveImage and the half-transparent grey (200,
			// 200, 200, 128).
			case MasterAdvChapterInfo.StoryCategoryNo.MainStory:
                // 表示文言変更
                UIPageTitleUtility.setPage("物語", "物語を進めて報酬獲得");
                // 表示切替
				_mainStoryController.setChapter();
				_mainStoryController.gameObject.SetActive(true);
				_storyTabBtn.image.sprite = _activeImage;
				_storyTabText.color = new Color32(255, 247, 205, 255);
				_subStoryController.gameObject.SetActive(false);
				_episodeTabText.color = new Color32(200, 200, 200, 128);
				_episodeTabBtn.image.sprite = _inActiveImage;
				_eventStoryController.gameObject.SetActive(false);
				_eventTabBtn.image.sprite = _inActiveImage;
				_eventTabText.color = new Color32(200, 200, 200, 128);
				break;
			case MasterAdvChapterInfo.StoryCategoryNo.CharacterStory:
                // 表示文言変更
                UIPageTitleUtility.setPage("挿話", "挿話を進めて報酬獲得");
                // 表示切替
				_mainStoryController.gameObject.SetActive(false);
				_storyTabBtn.image.sprite = _inActiveImage;
				_storyTabText.color = new Color32(200, 200, 200, 128);
				_subStoryController.setChapter();
				_subStoryController.gameObject.SetActive(true);
				_episodeTabBtn.image.sprite = _activeImage;
				_episodeTabText.color = new Color32(255, 247, 205, 255);
				_eventStoryController.gameObject.SetActive(false);
				_eventTabBtn.image.sprite = _inActiveImage;
				_eventTabText.color = new Color32(200, 200, 200, 128);
				break;
			// Any state outside these three cases leaves every controller and tab exactly as it
			// was.
			case MasterAdvChapterInfo.StoryCategoryNo.EventStory:
                // 表示文言変更
                UIPageTitleUtility.setPage("イベント", "イベントを進めて報酬獲得");
                // 表示切替
				_mainStoryController.gameObject.SetActive(false);
				_storyTabBtn.image.sprite = _inActiveImage;
				_storyTabText.color = new Color32(200, 200, 200, 128);
				_subStoryController.gameObject.SetActive(false);
				_episodeTabBtn.image.sprite = _inActiveImage;
				_episodeTabText.color = new Color32(200, 200, 200, 128);
				_eventStoryController.setChapter();
				_eventStoryController.gameObject.SetActive(true);
				_eventTabBtn.image.sprite = _activeImage;
				_eventTabText.color = new Color32(255, 247, 205, 255);
				break;
			}
		}
	}
}
