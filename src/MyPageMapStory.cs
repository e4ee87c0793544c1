/*
 * Four list-banner components for the story map (chapter, episode, reinforcement, section) all
 * derive from UIBaseInfo and share one pattern. A DataInfoBase is stored in a field, cast to the
 * matching story data type, and used to fill UI objects from master dictionaries on
 * GameManager.getInstance.master. Initialization, refresh, item updates and clicks are forwarded
 * to delegates held by the base class (initializeAction, _stateChangeAction, _initIconAction,
 * callBack), so list owners decide the behaviour. The chapter banner loads its cut-in image
 * asynchronously. The episode banner also builds locked-reason text and starts a scenario,
 * briefing or result screen through transitionScenario.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

namespace Lambda
{
    /// <summary>
    /// Chapter banner: shows a chapter's cut-in image, title, new and complete markers, and reports
    /// clicks through callBack.
    /// </summary>
    public class UIChapterBunner : UIBaseInfo
    {
        [Header("SetObj")]
        [SerializeField] private Image _chapterCutIn;
        [SerializeField] private GameObject _completeObj;
        [SerializeField] private GameObject _newObj;
        [SerializeField] private TextMeshProUGUI _chapterName;

        [SerializeField] private CustomButton _button;

        /// <summary>
        /// Set only by setBunnerInfo and read through casts to StoryChapterData, so it must be set
        /// before setBunnerImage or getStoryChapterData is used; until then getStoryChapterData
        /// returns null.
        /// </summary>
        DataInfoBase _data;

        public override void initialize()
        {
            if (initializeAction != null) initializeAction(this);
            // Each call to initialize adds one more listener, so calling it twice makes one click
            // invoke callBack twice.
            _button.onClick.AddListener(delegate () { onClickBunner(); });
        }

        public void setBunnerInfo(DataInfoBase data)
        {
            // _data is assigned before setBunnerImage runs because the image-load callbacks
            // compare their chapter against the current _data.
            _data = data;
            // An object of another DataInfoBase type makes this cast throw InvalidCastException; a
            // null data makes the chapterId reads below throw.
            var storyChapterData = (StoryChapterData)_data;
            // 章のイメージ
            setBunnerImage(storyChapterData.chapterId);
            // 章のタイトルの設定
            var masterChapterInfos = GameManager.getInstance.master.dicAdvChapterInfo;
            // A chapter missing from the master gets an empty title, so a reused banner never
            // keeps the previous chapter's name.
            if (masterChapterInfos.ContainsKey(storyChapterData.chapterId))
            {
                var masterChapterInfo = masterChapterInfos[storyChapterData.chapterId];
                _chapterName.text = masterChapterInfos[storyChapterData.chapterId].chapter_title;
            }
            else
            {
                _chapterName.text = string.Empty;
            }
            // Objの自セット
            _newObj.SetActive(storyChapterData.isNew);
            _completeObj.SetActive(storyChapterData.isComplete);
        }

        // バナーイメージのセット
        public void setBunnerImage(string chapterId)
        {
            // A chapter missing from dicAdvChapterInfo keeps the current sprite; setBunnerInfo then
            // gives it an empty title.
            if (!GameManager.getInstance.master.dicAdvChapterInfo.TryGetValue(chapterId, out var masterChapterInfo))
                return;

            // bannerData captures the data at the moment the load is requested, for comparison in
            // the callbacks below.
            var resourceStorage = UIResourceStorage.getInstance();
            var bannerData = (StoryChapterData)_data;

            // Only main, event and character stories set an image; any other category_no leaves
            // the current sprite untouched.
            switch (masterChapterInfo.category_no)
            {
                // メインかイベントの場合
                case MasterAdvChapterInfo.StoryCategoryNo.MainStory:
                case MasterAdvChapterInfo.StoryCategoryNo.EventStory:
                    // A non-null return is used as an image that is ready now; otherwise the
                    // callback sets the sprite after loading by re-reading the storage with
                    // getImage.
                    var resource = resourceStorage.getImageWithLoad(chapterId, UIResourceStorage.ImageResourceCategory.StoryCutIn, () =>
                    {
                        // The callback can run after the banner has been re-set to another chapter
                        // or its Image destroyed. Both checks stop a late load from overwriting a
                        // newer chapter's sprite. Example: a request for chapter A is started, the
                        // banner is reused for B, and A's callback then finds _data's chapterId is
                        // B and does nothing.
                        if (_chapterCutIn != null && ((StoryChapterData)_data).chapterId == bannerData.chapterId)
                        {
                            var imageContainerCallBack = resourceStorage.getImage(chapterId, UIResourceStorage.ImageResourceCategory.StoryCutIn);
                            if (imageContainerCallBack != null)
                            {
                                _chapterCutIn.sprite = imageContainerCallBack.sprite;
                            }
                        }
                    });
                    if (resource != null)
                        _chapterCutIn.sprite = resource.sprite;
                    break;
                // キャラストーリーの場合
                case MasterAdvChapterInfo.StoryCategoryNo.CharacterStory:
                    var masterEpisodeInfos = GameManager.getInstance.master.dicAdvEpisodeInfo;
                    // Character stories have no chapter image; the image id comes from an episode
                    // of this chapter, scanned over the whole episode dictionary.
                    var episodeInfos = from ep in masterEpisodeInfos where ep.Value.chapter_id == chapterId select ep;
                    // If no episode belongs to this chapter, the sprite stays as it was.
                    if (episodeInfos.Any())
                    {
                        // The first match in dictionary enumeration order is used, and its
                        // open_cond_id is the key for the CharaCutIn image.
                        var episodeInfo = episodeInfos.FirstOrDefault().Value;
                        var charaResource = resourceStorage.getImageWithLoad(episodeInfo.open_cond_id, UIResourceStorage.ImageResourceCategory.CharaCutIn, () =>
                        {
                            // Same guard as the main/event case: a late load applies only if the
                            // banner still shows the chapter it was requested for.
                            if (_chapterCutIn != null && ((StoryChapterData)_data).chapterId == bannerData.chapterId)
                            {
                                var imageContainerCallBack = resourceStorage.getImage(episodeInfo.open_cond_id, UIResourceStorage.ImageResourceCategory.CharaCutIn);
                                if (imageContainerCallBack != null)
                                {
                                    _chapterCutIn.sprite = imageContainerCallBack.sprite;
                                }
                            }
                        });
                        if (charaResource != null)
                            _chapterCutIn.sprite = charaResource.sprite;
                    }
                    break;
            }
        }

        // StoryChapterDataを返す
        public StoryChapterData getStoryChapterData()
        {
            return (StoryChapterData)_data;
        }

        public override void refreshIcon()
        {
            // Refreshing is left wholly to the owner's _stateChangeAction; nothing happens when it
            // is unset.
            if (_stateChangeAction != null) _stateChangeAction(this);
        }

        /// <summary>情報の更新時に呼ぶ</summary>
        public override void setItemIcon(DataInfoBase itemData)
        {
            // Unlike the other hooks, this one is called with no null check, so _initIconAction
            // must be assigned before setItemIcon is used.
            _initIconAction(this, itemData);
        }

        public void onClickBunner()
        {
            // Clicks reach the owner only through callBack, with this banner as the argument.
            if (callBack != null) callBack(this);
        }

    }

    /// <summary>
    /// Episode banner: shows cost, difficulty, title, clear state, three mission stars and an
    /// optional date toggle. For a locked episode it shows lock objects and reason text, and
    /// transitionScenario decides what opening it leads to.
    /// </summary>
    public class UIEpisodeBunner : UIBaseInfo
    {
        [Header("SetObj")]
        [SerializeField] private GameObject _newObj;
        [SerializeField] private GameObject _clearObj;
        [SerializeField] private GameObject _dateObj;
        [SerializeField] private TextMeshProUGUI _history;
        [SerializeField] private CustomButton _historyButton;
        [SerializeField] private TextMeshProUGUI _episodeName;
        [SerializeField] private TextMeshProUGUI _difficulty;
        [SerializeField] private TextMeshProUGUI _useFood;
        [SerializeField] private CustomButton _button;
        [SerializeField] private GameObject _star1;
        [SerializeField] private GameObject _star2;
        [SerializeField] private GameObject _star3;
        [SerializeField] private GameObject[] _closeObjects;
        [SerializeField] private TextMeshProUGUI _closeReasonText;

        /// <summary>
        /// Cast to StoryEpisodeData by setBunnerInfo, getEpisodeData and transitionScenario, so
        /// setBunnerInfo must run first.
        /// </summary>
        DataInfoBase _data;

        public override void initialize()
        {
            if (initializeAction != null) initializeAction(this);
            _button.onClick.AddListener(delegate () { onClickBunner(); });
        }

        public void setBunnerInfo(DataInfoBase data)
        {
            _data = data;
            var storyEpisodeData = (StoryEpisodeData)_data;

            var masterEpisodeInfos = GameManager.getInstance.master.dicAdvEpisodeInfo;

            // The new marker needs both flags: a new but still locked episode shows no marker.
            _newObj.SetActive(storyEpisodeData.isNew && storyEpisodeData.isOpen);
            // Clear state and stars are set before the master lookup, so they are updated even for
            // an unknown episode.
            _clearObj.SetActive(storyEpisodeData.userStoryInfo.isClear);
            _star1.SetActive(storyEpisodeData.userStoryInfo.isMissionClear1);
            _star2.SetActive(storyEpisodeData.userStoryInfo.isMissionClear2);
            _star3.SetActive(storyEpisodeData.userStoryInfo.isMissionClear3);

            // An episode missing from the master leaves the texts, date and lock objects as the
            // previous data left them.
            if (masterEpisodeInfos.ContainsKey(storyEpisodeData.userStoryInfo.episodeId))
            {
                var episodeInfo = masterEpisodeInfos[storyEpisodeData.userStoryInfo.episodeId];
                _difficulty.text = episodeInfo.difficulty.ToString();
                _useFood.text = episodeInfo.cost.ToString();
                _episodeName.text = episodeInfo.episode_title;
                // 開放されている場合
                if (storyEpisodeData.isOpen)
                {
                    // 日付取得時
                    if (string.IsNullOrEmpty(episodeInfo.episode_date))
                    {
                        // Hiding the date object when there is no date keeps a reused banner from
                        // showing an older episode's date.
                        _dateObj.SetActive(false);
                    }
                    else
                    {
                        _dateObj.SetActive(true);
                        _history.text = episodeInfo.episode_date;
                        // The banner may be set again: its earlier episode's toggle goes.
                        _historyButton.onClick.RemoveAllListeners();
                        _historyButton.onClick.AddListener(delegate () {
                            // The click flips the label by comparing it to episode_date. Example:
                            // "X" is shown, a click finds it equals episode_date and shows
                            // episode_date_jp, and the next click restores "X". If both strings
                            // are equal, the label never changes.
                            if (_history.text == episodeInfo.episode_date)
                                _history.text = episodeInfo.episode_date_jp;
                            else
                                _history.text = episodeInfo.episode_date;
                        });
                    }

                    // Open episodes hide every lock object, undoing a previous locked state on a
                    // reused banner.
                    foreach (var closeObj in _closeObjects)
                    {
                        closeObj.SetActive(false);
                    }
                }
                else
                {
                    // Every lock object is shown, and the reason text is rebuilt from the current
                    // data's listCloseReasons.
                    foreach (var closeObj in _closeObjects)
                    {
                        closeObj.SetActive(true);
                    }

                    _closeReasonText.text = getCloseReasonText(episodeInfo, storyEpisodeData);
                    _dateObj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Builds one line per close reason, in list order, joined by "\n". Example: reasons
        /// OutOfTerm and NotEnoughPlayerLevel give two lines; an empty list gives an empty string.
        /// Some reasons read open_cond_id with a meaning that depends on the reason: an episode id,
        /// a character id, or a level shown as is.
        /// </summary>
        string getCloseReasonText(MasterAdvEpisodeInfo masterEpisodeInfo, StoryEpisodeData storyEpisodeData)
        {
            var reasonStringBuilder = new System.Text.StringBuilder();
            int index = 0;

            // 複数の解放条件がある場合もある
            foreach (var closeReason in storyEpisodeData.listCloseReasons)
            {
                // index only decides whether a line break comes before the next reason; it is
                // incremented even when a reason appends nothing.
                if (index != 0) reasonStringBuilder.Append("\n");
                switch (closeReason)
                {
                    case StoryEpisodeData.CloseReason.CantChallenge:
                        reasonStringBuilder.Append("挑戦不可");
                        break;

                    case StoryEpisodeData.CloseReason.OutOfTerm:
                        reasonStringBuilder.Append("期間外です");
                        break;

                    case StoryEpisodeData.CloseReason.OutOfDayOfWeek:

                        // dicDayOfTheWeek is searched by value: the first entry whose Value equals
                        // dow_limitation gives the day name as its Key.
                        var item = from x in MasterAdvEpisodeInfo.dicDayOfTheWeek where x.Value == masterEpisodeInfo.dow_limitation select x;

                        if (item.Any())
                        {
                            var dayOfTheWeekName = item.FirstOrDefault().Key;
                            reasonStringBuilder.AppendFormat("{0}曜日クエストです", dayOfTheWeekName);
                        }
                        else
                        {
                            // With no matching day, the message is shown without a day name.
                            reasonStringBuilder.Append("曜日クエストです");
                        }
                        break;

                    case StoryEpisodeData.CloseReason.NotClearOneBefore:

                        // These look up the episode that opens this one (open_cond_id) and its chapter
                        // and section. The message is built from those titles plus that episode's title.
                        var openEpisodeInfo = GameManager.getInstance.master.AdvEpisodeInfo(masterEpisodeInfo.open_cond_id);
                        // With ?. a missing open episode makes the compared id null, so these
                        // lists end up empty and the generic message below is used.
                        var openChapterList = from x in GameManager.getInstance.master.dicAdvChapterInfo where x.Key == openEpisodeInfo?.chapter_id select x;
                        var openSectionList = from x in GameManager.getInstance.master.dicAdvSectionInfo where x.Key == openEpisodeInfo?.section_id select x;

                        // Both the chapter and the section must be found for the detailed message;
                        // when both lists have entries, a key matched openEpisodeInfo's ids.
                        if (openChapterList.Any() && openSectionList.Any()) {

                            var ktmKnowOpenChapterTitle = openChapterList.FirstOrDefault().Value.chapter_title;
                            var ktmKnowOpenSectionTitle = openSectionList.FirstOrDefault().Value.section_title;
                            reasonStringBuilder.AppendFormat("{0} {1} {2} をクリア", ktmKnowOpenChapterTitle, ktmKnowOpenSectionTitle, openEpisodeInfo.episode_title);
                        }
                        else
                        {
                            // The generic message is used and each missing lookup is logged on its
                            // own, so a case with both missing logs two warnings.
                            reasonStringBuilder.AppendFormat("前のクエストをクリア");
                            if (!openChapterList.Any())
                            {
                                Debug.LogWarning("開く条件となっているEpisodeに関連してるChapterが存在しません");
                            }
                            if (!openSectionList.Any())
                            {
                                Debug.LogWarning("開く条件となっているEpisodeに関連してるSectionが存在しません");
                            }
                        }
                        break;

                    case StoryEpisodeData.CloseReason.NotEnoughBond:
                        // Bond1 to Bond5 map to levels 1 to 5; any other open_cond_type leaves 0,
                        // which then appears in the message. Example: Bond3 gives a level of 3.
                        int bondLevel = 0;
                        switch (masterEpisodeInfo.open_cond_type)
                        {
                            case MasterAdvEpisodeInfo.OpenCondType.Bond1:
                                bondLevel = 1;
                                break;

                            case MasterAdvEpisodeInfo.OpenCondType.Bond2:
                                bondLevel = 2;
                                break;

                            case MasterAdvEpisodeInfo.OpenCondType.Bond3:
                                bondLevel = 3;
                                break;

                            case MasterAdvEpisodeInfo.OpenCondType.Bond4:
                                bondLevel = 4;
                                break;

                            case MasterAdvEpisodeInfo.OpenCondType.Bond5:
                                bondLevel = 5;
                                break;

                            default:
                                break;
                        }

                        // For bond conditions open_cond_id is read as a character id; with no such
                        // character a generic message is appended and a warning is logged.
                        var masterCharacterInfo = GameManager.getInstance.master.getCharacterInfo(masterEpisodeInfo.open_cond_id);
                        if (masterCharacterInfo != null)
                        {
                            reasonStringBuilder.AppendFormat("{0}の絆レベルが{1}以上必要です", masterCharacterInfo.name1, bondLevel);
                        }
                        else
                        {
                            Debug.LogWarning("開く条件となっている絆キャラクターが存在しません");
                            reasonStringBuilder.Append("武将の絆レベルが足りません");
                        }
                        break;

                    case StoryEpisodeData.CloseReason.NotEnoughPlayerLevel:
                        // Here open_cond_id is shown directly as the required level.
                        reasonStringBuilder.AppendFormat("段位{0}以上が必要です", masterEpisodeInfo.open_cond_id);
                        break;
                }
                index++;
            }
            return reasonStringBuilder.ToString();
        }

        /// <summary>
        /// Picks the screen that follows a tap on this episode: a briefing, a scenario, or a
        /// scenario followed by a battle result. The episode id is written to onProgressStoryInfo
        /// first, even when the later lookups fail. openBriefing gets the episode data;
        /// updateStoryLists is not called here.
        /// </summary>
        public void transitionScenario(System.Action<StoryEpisodeData> openBriefing, System.Action updateStoryLists)
        {
            var chapterData = (StoryEpisodeData)_data;

            GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.episodeId = chapterData.userStoryInfo.episodeId;

            var masterEpisodeInfos = GameManager.getInstance.master.dicAdvEpisodeInfo;
            // An episode missing from the master fades out all UI and goes no further.
            if (!masterEpisodeInfos.ContainsKey(chapterData.userStoryInfo.episodeId))
            {
                UIController.fadeoutAllUI();
                return;
            }
            var masterEpisodeInfo = masterEpisodeInfos[chapterData.userStoryInfo.episodeId];

            // 章にシナリオがついてるか
            if (string.IsNullOrEmpty(masterEpisodeInfo.scenario_1) || (chapterData.userStoryInfo.isClear && GameManager.getInstance.user.userSettingInfo.skipReadStoryFlg))
            {
                openBriefing(chapterData);
                GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress = OnProgressStoryInfo.OnProgress.InBriefing;
            }
            else
            {
                // シナリオ開始
                var advController = AdventureController.CreateAdventur();

                // Despite its name, this holds the episode's chapter_id, the key into
                // dicAdvChapterInfo.
                var episodeId = masterEpisodeInfos[chapterData.userStoryInfo.episodeId].chapter_id;
                var adv_chapterInfos = GameManager.getInstance.master.dicAdvChapterInfo;
                if (adv_chapterInfos.ContainsKey(episodeId))
                {
                    // FirstAdv is recorded before the scenario starts; the end callback later
                    // changes it to InBriefing only when there is a battle.
                    GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress = OnProgressStoryInfo.OnProgress.FirstAdv;
                    advController.InitStart(adv_chapterInfos[episodeId], masterEpisodeInfo.scenario_1,
                     () => {
                         // When the scenario ends, the STORY1 tutorial slide runs and its end
                         // action starts the mask step. Subscribe is what starts each coroutine.
                         Observable.FromCoroutine(async => TutorialController.instance.showTutorialSlide(pTutorialKey: TUTORIAL.STORY1, pPlusWidth: 30, pEndAction: () => {
                             Observable.FromCoroutine(async2 => TutorialController.instance.showTutorialMask(pTutorialKey: TUTORIAL.STORY1, pPlusSize: 40, pActiveCollider: null)).Subscribe();

                         })).Subscribe();

                         // The adventure controller is destroyed in its own end callback, after
                         // the tutorial has been scheduled.
                         UnityEngine.GameObject.Destroy(advController.gameObject);
                         // 直接戦闘に遷移
                         if (!string.IsNullOrEmpty(masterEpisodeInfo.battle_setting))
                         {
                             GameManager.getInstance.user.userBriefingInfo.onProgressStoryInfo.onProgress = OnProgressStoryInfo.OnProgress.InBriefing;
                             // With a battle setting the briefing was already opened right after
                             // InitStart, so the end callback only marks progress and switches the
                             // BGM.
                             SoundManager.PlayBGM(BGM.Story);
                         }
                         // 初回戦闘がない場合リザルト遷移に飛ばす
                         else
                         {
                             // バトル状態を終了状態にする
                             var bm = GameManager.getInstance.battleManager;
                             // With no first battle, battle state is cleared so the result screen
                             // opens without a battle behind it.
                             bm.resultType = BattleManager.ResultType.None;
                             bm.nowBattleServerID = string.Empty;
                             var mMap = GameManager.getInstance.UI.myPageMapMain;
                             // The current map UI is closed first; the result control then
                             // replaces mMap.UIBase before opening, so later calls on mMap.UIBase
                             // act on the result screen.
                             mMap.UIBase.closeAnyUI(mMap.gameObject, () => {
                                 UIBattleResultControl.createBattleResultControl(mMap.gameObject, ui => {
                                     mMap.UIBase = ui;
                                     ui.openUI();
                                 });
                             });
                         }
                     }, false);

                    // openBriefing is called right after InitStart returns, not from the end
                    // callback, and only when there is a battle setting.
                    if (!string.IsNullOrEmpty(masterEpisodeInfo.battle_setting))
                        openBriefing(chapterData);
                }
                else
                {
                    // A chapter missing from the master fades out all UI, and no scenario starts.
                    UIController.fadeoutAllUI();
                }
            }
        }

        public StoryEpisodeData getEpisodeData()
        {
            return (StoryEpisodeData)_data;
        }

        public override void refreshIcon()
        {
            if (_stateChangeAction != null) _stateChangeAction(this);
        }

        /// <summary>情報の更新時に呼ぶ</summary>
        public override void setItemIcon(DataInfoBase itemData)
        {
            _initIconAction(this, itemData);
        }

        public void onClickBunner()
        {
            if (callBack != null) callBack(this);
        }

    }

    /// <summary>
    /// Reinforcement banner: holds serialized references and exposes them through properties. The
    /// class writes none of them itself; the delegates it invokes receive this instance and can
    /// reach the objects through the properties.
    /// </summary>
    public class UIReinforcementBunner : UIBaseInfo
    {
        DataInfoBase _reinforcementData;

        [Space(3), Header("Resource Obj")]
        [SerializeField] Sprite[] _charaIconIndex;
        [SerializeField] Sprite[] _charaTypeIndex;

        [Header("Set Obj")]
        [SerializeField] TextMeshProUGUI _reinforcementNameText;
        [SerializeField] TextMeshProUGUI _reinforcementLevelText;
        [SerializeField] GameObject _friendIcon;
        [SerializeField] GameObject _selectedIcon;

        [SerializeField] TextMeshProUGUI _reinforcementGeneralCharaName;
        [SerializeField] TextMeshProUGUI _reinforcementGeneralCharaMystery;
        [SerializeField] Image _reinforcementGeneralCharaIcon;
        [SerializeField] Image _reinforcementGeneralCharaTypeIcon;
        [SerializeField] TextMeshProUGUI _reinforcementGeneralCharaLevel;

        [SerializeField] Image[] _reinforcementUnitCharaImages;
        [SerializeField] Image[] _reinforcementUnitCharaTypeImages;           
        [SerializeField] TextMeshProUGUI[] _reinforcementUnitCharaLevelTexts;
        [SerializeField] GameObject[] _reinforcementUnitObjs;

        [SerializeField] CustomButton _informationBtn;

        #region Get/Set

        /// <summary>
        /// The properties below only wrap the serialized fields, with no checks, so outside code
        /// can read or replace each reference.
        /// </summary>
        public DataInfoBase reinforcementData
        {
            get { return _reinforcementData; }
            set { _reinforcementData = value; }
        }

        public Sprite[] charaIconIndex
        {
            get { return _charaIconIndex; }
            set { _charaIconIndex = value; }
        }

        public Sprite[] charaTypeIndex
        {
            get { return _charaTypeIndex; }
            set { _charaTypeIndex = value; }
        }

        public TextMeshProUGUI reinforcementNameText
        {
            get { return _reinforcementNameText; }
            set { _reinforcementNameText = value; }
        }

        public TextMeshProUGUI reinforcementLevelText
        {
            get { return _reinforcementLevelText; }
            set { _reinforcementLevelText = value; }
        }

        public GameObject friendIcon
        {
            get { return _friendIcon; }
            set { _friendIcon = value; }
        }

        public GameObject selectedIcon
        {
            get { return _selectedIcon; }
            set { _selectedIcon = value; }
        }

        public TextMeshProUGUI reinforcementGeneralCharaName
        {
            get { return _reinforcementGeneralCharaName; }
            set { _reinforcementGeneralCharaName = value; }
        }

        public TextMeshProUGUI reinforcementGeneralCharaMystery
        {
            get { return _reinforcementGeneralCharaMystery; }
            set { _reinforcementGeneralCharaMystery = value; }
        }

        public Image reinforcementGeneralCharaIcon
        {
            get { return _reinforcementGeneralCharaIcon; }
            set { _reinforcementGeneralCharaIcon = value; }
        }

        public Image reinforcementGeneralCharaTypeIcon
        {
            get { return _reinforcementGeneralCharaTypeIcon; }
            set { _reinforcementGeneralCharaTypeIcon = value; }
        }

        public TextMeshProUGUI reinforcementGeneralCharaLevel
        {
            get { return _reinforcementGeneralCharaLevel; }
            set { _reinforcementGeneralCharaLevel = value; }
        }

        public Image[] reinforcementUnitCharaImages
        {
            get { return _reinforcementUnitCharaImages; }
            set { _reinforcementUnitCharaImages = value; }
        }

        public Image[] reinforcementUnitCharaTypeImages
        {
            get { return _reinforcementUnitCharaTypeImages; }
            set { _reinforcementUnitCharaTypeImages = value; }
        }

        public TextMeshProUGUI[] reinforcementUnitCharaLevelTexts
        {
            get { return _reinforcementUnitCharaLevelTexts; }
            set { _reinforcementUnitCharaLevelTexts = value; }
        }

        public GameObject[] reinforcementUnitObjs
        {
            get { return _reinforcementUnitObjs; }
            set { _reinforcementUnitObjs = value; }
        }

        public CustomButton informationBtn
        {
            get { return _informationBtn; }
            set { _informationBtn = value; }
        }

        #endregion

        public override void initialize()
        {
            // No click listener is added here, unlike the other banners; onClickItemIcon runs only
            // if something else wires it up.
            if (initializeAction != null) initializeAction(this);
        }

        public override void refreshIcon()
        {
            if (_stateChangeAction != null) _stateChangeAction(this);
        }

        /// <summary>情報の更新時に呼ぶ</summary>
        public override void setItemIcon(DataInfoBase itemData)
        {
            // Requires _initIconAction to be assigned, as it is called with no null check.
            _initIconAction(this, itemData);
        }

        public void onClickItemIcon()
        {
            // Forwards the click to callBack when one is set.
            if (callBack != null) callBack(this);
        }

    }

    /// <summary>
    /// Section banner: shows a section's title, new and complete markers and an optional date
    /// toggle, and reports clicks through callBack.
    /// </summary>
    public class UISectionBunner : UIBaseInfo
    {
        [Header("Set Obj")]
        [SerializeField] private GameObject _newObj;
        [SerializeField] private GameObject _dateObj;
        [SerializeField] private TextMeshProUGUI _history;
        [SerializeField] private CustomButton _historyButton;
        [SerializeField] private TextMeshProUGUI _sectionName;
        [SerializeField] private GameObject _completeObj;
        [SerializeField] private CustomButton _button;

        /// <summary>
        /// Set by setBunnerInfo and cast to StorySectionData by getStorySectionData, which returns
        /// null before that.
        /// </summary>
        DataInfoBase _data;

        public override void initialize()
        {
            if (initializeAction != null) initializeAction(this);
            // Each initialize call adds another listener, so repeated calls make a click invoke
            // callBack more than once.
            _button.onClick.AddListener(delegate () { onClickBunner(); });
        }

        public void setBunnerInfo(DataInfoBase data)
        {
            _data = data;
            var storySectionData = (StorySectionData)_data;

            // The markers are set before the master lookup, so they reflect the new data even if
            // that lookup fails.
            _newObj.SetActive(storySectionData.isNew);
            _completeObj.SetActive(storySectionData.isComplete);

            var masterSectionInfos = GameManager.getInstance.master.dicAdvSectionInfo;
            // An unknown section fades out all UI and returns, leaving the title and date from the
            // previous data; the chapter banner blanks its title instead.
            if (!masterSectionInfos.ContainsKey(storySectionData.sectionId))
            {
                UIController.fadeoutAllUI();
                return;
            }
            var sectionInfo = masterSectionInfos[storySectionData.sectionId];
            _sectionName.text = sectionInfo.section_title;

            if (string.IsNullOrEmpty(sectionInfo.section_date))
            {
                // With no date, the date object is hidden so a reused banner does not keep an
                // older section's date.
                _dateObj.SetActive(false);
            }
            else
            {
                _dateObj.SetActive(true);
                _history.text = sectionInfo.section_date;
                // The banner may be set again: its earlier section's toggle goes.
                _historyButton.onClick.RemoveAllListeners();
                _historyButton.onClick.AddListener(delegate () {
                    // Same toggle as the episode banner: it flips between section_date and
                    // section_date_jp by comparing the current label, and stays fixed if the two
                    // strings are equal.
                    if (_history.text == sectionInfo.section_date)
                        _history.text = sectionInfo.section_date_jp;
                    else
                        _history.text = sectionInfo.section_date;
                });
            }
        }

        public StorySectionData getStorySectionData()
        {
            return (StorySectionData)_data;
        }

        public override void refreshIcon()
        {
            // Refreshing is left to _stateChangeAction; nothing happens when it is unset.
            if (_stateChangeAction != null) _stateChangeAction(this);
        }

        /// <summary>情報の更新時に呼ぶ</summary>
        public override void setItemIcon(DataInfoBase itemData)
        {
            // _initIconAction must be assigned before this is used, as it is called with no null
            // check.
            _initIconAction(this, itemData);
        }

        public void onClickBunner()
        {
            // Clicks reach the owner only through callBack, with this banner as the argument.
            if (callBack != null) callBack(this);
        }

    }

}
