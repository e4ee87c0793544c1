/*
 * Drives one single-column infinite scroll through three levels of story lists: chapters, the
 * sections of one chapter, and the episodes of one section. initialize stores the full lists and
 * callbacks, then shows the chapters. Clicking a chapter filters sections by chapter_id in the
 * master section dictionary, and clicking a section filters episodes by section_id in the master
 * episode dictionary. Each level refills the shared _storyBaseList, loads its prefab as the item
 * template, and passes a per-item setup method that wires click and fill handlers. Each step
 * registers a back-button function that returns one level up, and transitionTarget jumps straight
 * to a section or episode list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Lambda
{
    public class UIStoryController : MonoBehaviour
    {
        [Header("Scroll Obj")] [SerializeField]
        private InfiniteScroll _infiniteScroll;

        [SerializeField] private ItemControllerLimited _itemControllerLimited;
        /// <summary>
        /// It is passed as the row count to every scroll initialize, so all three levels show one
        /// item per row.
        /// </summary>
        private const int ROWCOUNT = 1;

        private List<StoryChapterData> _chapterList;
        private List<StorySectionData> _sectionList;
        private List<StoryEpisodeData> _episodeList;
        private StoryEpisodeData _selectedEpisodeData;
        /// <summary>
        /// This buffer is shared by all three levels and is cleared before each refill, so the
        /// scroll never mixes chapters, sections and episodes.
        /// </summary>
        private List<DataInfoBase> _storyBaseList = new List<DataInfoBase>();

        /// <summary>
        /// openBriefing is handed to the episode banner's transitionScenario. _updateStoryData runs
        /// in that call's completion callback, before the episode list is rebuilt.
        /// </summary>
        private Action<StoryEpisodeData> openBriefing;
        private Action _updateStoryData;
        /// <summary>
        /// Set when a chapter is clicked and reused by setSection to restore the header text.
        /// _storyCategoryName is only assigned.
        /// </summary>
        private string _pageName;
        private string _storyCategoryName;

        /// <summary>
        /// Must run before any other public method, because the list fields stay null until it
        /// does. It ends by showing the chapter list.
        /// </summary>
        public void initialize(List<StoryChapterData> chapterList, List<StorySectionData> sectionList,
            List<StoryEpisodeData> episodeList,
            Action<StoryEpisodeData> openBriefing, Action updateStoryData)
        {
            _chapterList = chapterList;
            _sectionList = sectionList;
            _episodeList = episodeList;
            this.openBriefing = openBriefing;
            this._updateStoryData = updateStoryData;
            initializeChapter();
        }

        ////////////////////////////////////
        //// ストーリーページスクロール初期化追加
        ////////////////////////////////////
        public void initializeChapter()
        {
            // This method does not destroy existing columns itself; setChapter calls
            // OnDestroyColumn before calling here.
            _storyBaseList.Clear();
            for (int i = 0; i < _chapterList.Count; i++)
            {
                _storyBaseList.Add(_chapterList[i] as DataInfoBase);
            }

            var path = "Prefabs/UI/Story/UIChapterBunner";
            // The loaded prefab is cast to GameObject, and its UIBaseInfo component serves as the
            // template for every scroll item.
            var script = (GameObject)LoadManager.load(path);

            // Caps the item controller at the number of entries being shown, which here is the
            // chapter count.
            _itemControllerLimited.setMax(_chapterList.Count);
            _infiniteScroll.initialize(script.GetComponent<UIBaseInfo>(), _storyBaseList, ROWCOUNT,
                setChapterBunnerInit);
        }

        public void initializeSection(List<StorySectionData> sectionList)
        {
            // Tears down the current columns before the shared buffer is refilled for the new
            // level.
            _infiniteScroll.OnDestroyColumn();
            _storyBaseList.Clear();
            for (int i = 0; i < sectionList.Count; i++)
            {
                _storyBaseList.Add(sectionList[i] as DataInfoBase);
            }

            var path = "Prefabs/UI/Story/UISectionBunner";
            var script = (GameObject)LoadManager.load(path);

            _itemControllerLimited.setMax(sectionList.Count);
            _infiniteScroll.initialize(script.GetComponent<UIBaseInfo>(), _storyBaseList, ROWCOUNT,
                setSectionBunnerInit);
        }

        public void initializeEpisode(List<StoryEpisodeData> episodeList)
        {
            _infiniteScroll.OnDestroyColumn();
            _storyBaseList.Clear();
            for (int i = 0; i < episodeList.Count; i++)
            {
                _storyBaseList.Add(episodeList[i] as DataInfoBase);
            }

            var path = "Prefabs/UI/Story/UIEpisodeBunner";
            var script = (GameObject)LoadManager.load(path);

            _itemControllerLimited.setMax(episodeList.Count);
            _infiniteScroll.initialize(script.GetComponent<UIBaseInfo>(), _storyBaseList, ROWCOUNT,
                setEpisodeBunnerInit);
        }

        public void setChapterBunnerInit(UIBaseInfo icon)
        {
            // Each chapter item gets the click handler and the fill action that sets its banner
            // from data.
            icon.setOnClick(setOnClickChapterBunner);
            icon.setInitIconAction(setChapterBunnerInfo);
        }

        void setOnClickChapterBunner(UIBaseInfo icon)
        {
            TutorialController.instance.hideTutorialMask();
            // Hides any current tutorial mask, then starts a coroutine showing the STORY1 mask
            // with argument 10; the section click uses 20.
            base.StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.STORY1,10,null));
            var uiBackButton = GameManager.getInstance.UI.uiBackButton;
            // Back from the section list returns to the chapter list. The this == null test uses
            // Unity's destroyed-object comparison and answers NextCall instead of touching a
            // destroyed controller.
            uiBackButton.setBackButtonFunction((UIBackButton.backButtonFunction) (() =>
            {
                if (this == null) return UIBackButton.FunctionState.NextCall;

                setChapter();
                return UIBackButton.FunctionState.Success;
            }));

            var sectionMaster = GameManager.getInstance.master.dicAdvSectionInfo;
            StoryChapterData chapterData = ((UIChapterBunner) icon).getStoryChapterData();
            // Keeps the sections whose master entry has the clicked chapter's id and drops
            // sections missing from the master. For example, with chapter c1 and sections s1 (c1),
            // s2 (c2) and s3 (absent), only s1 is kept.
            var sectionList = _sectionList.Where(x =>
            {
                if (sectionMaster.ContainsKey(x.sectionId))
                {
                    return sectionMaster[x.sectionId].chapter_id == chapterData.chapterId;
                }

                return false;
            }).ToList();

            initializeSection(sectionList);

            var chapterMaster = GameManager.getInstance.master.dicAdvChapterInfo;
            // When the chapter is missing from the master, the header is cleared, but
            // _storyCategoryName keeps its previous value.
            if (chapterMaster.ContainsKey(chapterData.chapterId))
            {
                var chapterInfo = chapterMaster[chapterData.chapterId];
                _pageName = chapterInfo.chapter_title;
                _storyCategoryName = chapterInfo.category_title;
            }
            else
            {
                _pageName = String.Empty;
            }
            
            GameManager.getInstance.UI.uiCommonHeader.setNaviMessage(_pageName);
        }

        void setChapterBunnerInfo(UIBaseInfo icon, DataInfoBase data)
        {
            UIChapterBunner bunner = icon as UIChapterBunner;
            bunner.setBunnerInfo(data);
        }

        ////////////////////////////////////
        //// ストーリーページスクロール初期化追加
        ////////////////////////////////////
        public void setSectionBunnerInit(UIBaseInfo icon)
        {
            // Each section item gets the section click handler and the section fill action.
            icon.setOnClick(setOnClickSectionBunner);
            icon.setInitIconAction(setSectionBunnerInfo);
        }

        public void setEpisodeBunnerInit(UIBaseInfo icon)
        {
            icon.setOnClick(setOnClickEpisodeBunner);
            icon.setInitIconAction(setEpisodeBunnerInfo);
        }

        // エピソード一覧バナー押下対応
        void setOnClickEpisodeBunner(UIBaseInfo icon)
        {
            TutorialController.instance.hideTutorialMask();

            UIEpisodeBunner bunner = icon as UIEpisodeBunner;
            // transitionScenario receives the briefing callback and a completion callback, and
            // that completion callback refreshes story data and then rebuilds the list.
            bunner.transitionScenario(openBriefing, () =>
            {
                if (_updateStoryData != null)
                {
                    _updateStoryData();
                }

                var episodeMaster = GameManager.getInstance.master.dicAdvEpisodeInfo;
                StoryEpisodeData episodeData = ((UIEpisodeBunner) icon).getEpisodeData();
                var episodeList = _episodeList.Where(x =>
                {
                    // An episode is kept only when both it and the clicked episode exist in the
                    // master and share a section_id. If the clicked episode is missing from the
                    // master, the rebuilt list is empty.
                    if (episodeMaster.ContainsKey(x.userStoryInfo.episodeId) && episodeMaster.ContainsKey(episodeData.userStoryInfo.episodeId))
                    {
                        return episodeMaster[x.userStoryInfo.episodeId].section_id == episodeMaster[episodeData.userStoryInfo.episodeId].section_id;
                    }

                    return false;
                }).ToList();

                initializeEpisode(episodeList);
            });
        }

        void setEpisodeBunnerInfo(UIBaseInfo icon, DataInfoBase data)
        {
            UIEpisodeBunner bunner = icon as UIEpisodeBunner;
            bunner.setBunnerInfo(data);
        }

        // セクション一覧バナー押下対応
        void setOnClickSectionBunner(UIBaseInfo icon)
        {
            TutorialController.instance.hideTutorialMask();
            // Shows the STORY1 tutorial mask with argument 20, the step after the chapter click.
            base.StartCoroutine(TutorialController.instance.showTutorialMask(TUTORIAL.STORY1,20, null));

            var uiBackButton = GameManager.getInstance.UI.uiBackButton;
            // Back from the episode list rebuilds the section list of the clicked section's
            // chapter through setSection.
            uiBackButton.setBackButtonFunction((UIBackButton.backButtonFunction) (() =>
            {
                if (this == null) return UIBackButton.FunctionState.NextCall;

                StorySectionData sectionData = ((UISectionBunner) icon).getStorySectionData();
                setSection(sectionData);
                return UIBackButton.FunctionState.Success;
            }));

            var episodeMaster = GameManager.getInstance.master.dicAdvEpisodeInfo;
            StorySectionData SectionData = ((UISectionBunner) icon).getStorySectionData();
            // Keeps the episodes whose master section_id equals the clicked section's id; episodes
            // missing from the master are dropped.
            var episodeList = _episodeList.Where(x =>
            {
                if (episodeMaster.ContainsKey(x.userStoryInfo.episodeId))
                {
                    return episodeMaster[x.userStoryInfo.episodeId].section_id == SectionData.sectionId;
                }

                return false;
            }).ToList();

            initializeEpisode(episodeList);
        }

        void setSectionBunnerInfo(UIBaseInfo icon, DataInfoBase data)
        {
            UISectionBunner bunner = icon as UISectionBunner;
            bunner.setBunnerInfo(data);
        }

        public void setChapter()
        {
            // Clears the current columns, then shows the full chapter list again.
            _infiniteScroll.OnDestroyColumn();
            initializeChapter();
        }

        public void transitionTarget(string section_id, string episode_id)
        {

            var sectionMaster = GameManager.getInstance.master.dicAdvSectionInfo;
            var episodeMaster = GameManager.getInstance.master.dicAdvEpisodeInfo;

            // Returns with nothing changed when there is no section id or either master dictionary
            // is null.
            if (section_id == null || sectionMaster == null || episodeMaster == null)
            {
                return;
            }

            // The target section must be in this controller's _sectionList and also in the section
            // master; otherwise the method returns without changing the view.
            var sectionData = _sectionList.Where(x => x.sectionId == section_id).FirstOrDefault();
            if (sectionData == null)
            {
                return;
            }

            if (!sectionMaster.Any((x) => x.Value.section_id == section_id))
            {
                return;
            }

            // 戻るボタンを _sectionList 表示に
            var uiBackButton = GameManager.getInstance.UI.uiBackButton;
            // The default back action returns to the chapter list; in the episode case it is
            // replaced below by one that returns to the section list.
            uiBackButton.setBackButtonFunction((UIBackButton.backButtonFunction) (() =>
            {
                if (this == null) return UIBackButton.FunctionState.NextCall;
                setChapter();
                return UIBackButton.FunctionState.Success;
            }));

            // The value of episode_id is never read, only whether it is null: null shows sections,
            // and anything else shows the whole target section's episodes.
            if (episode_id == null)
            {
                // サブストーリー受け取ったセクション以外表示しないように
                var targetSectionInfo = sectionMaster.Where(x => x.Value.section_id == section_id).FirstOrDefault();
                var showSectionInfo = sectionMaster.Where(x => x.Value.chapter_id == targetSectionInfo.Value.chapter_id);
                // Shows only the sections of the target's chapter that are also present in
                // _sectionList.
                var sectionList = _sectionList.Where(x => showSectionInfo.Any(y => y.Value.section_id == x.sectionId))
                    .ToList();
                initializeSection(sectionList);
            }
            else
            {
                // 戻るボタンを _episodeList 表示に
                uiBackButton.setBackButtonFunction((UIBackButton.backButtonFunction) (() =>
                {
                    if (this == null) return UIBackButton.FunctionState.NextCall;
                    setSection(sectionData);
                    return UIBackButton.FunctionState.Success;
                }));

                // サブストーリー受け取ったセクション以外表示しないように
                var episodeList = _episodeList.Where(x =>
                {
                    if (episodeMaster.ContainsKey(x.userStoryInfo.episodeId))
                    {
                        return episodeMaster[x.userStoryInfo.episodeId].section_id == sectionData.sectionId;
                    }

                    return false;
                }).ToList();

                initializeEpisode(episodeList);
            }
        }
        
        

        /// <summary>
        /// Rebuilds the section list for sectionData's chapter and keeps only sections present in
        /// the master; if sectionData itself is missing from the master, the list is empty. The
        /// header is set from _pageName as stored by the last chapter click, because
        /// transitionTarget does not update _pageName.
        /// </summary>
        public void setSection(StorySectionData sectionData)
        {
            var sectionMaster = GameManager.getInstance.master.dicAdvSectionInfo;
            var sectionList = _sectionList.Where(x =>
            {
                if (sectionMaster.ContainsKey(x.sectionId) && sectionMaster.ContainsKey(sectionData.sectionId))
                {
                    return sectionMaster[x.sectionId].chapter_id == sectionMaster[sectionData.sectionId].chapter_id;
                }

                return false;
            }).ToList();
            initializeSection(sectionList);
            
            GameManager.getInstance.UI.uiCommonHeader.setNaviMessage(_pageName);
        }
    }
}
