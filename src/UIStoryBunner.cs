/*
 * A story list item that shows either a chapter layout or an episode layout, depending on setObj.
 * It fills its text, icons and sprites from serialized fields and sprite arrays that are indexed
 * directly. The owner drives it through the inherited delegates: initialize runs initializeAction,
 * setItemIcon runs _initIconAction with the item's data, and onClickBunner runs callBack. In this
 * way a scroll controller wires up, fills and reacts to each item.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda
{
    public class UIStoryBunner : UIBaseInfo
    {
        /// <summary>
        /// _chapterObj and _episodeObj are the two layout roots, and setObj keeps exactly one of
        /// them active.
        /// </summary>
        [Header("Set Obj")] [SerializeField] private GameObject _chapterObj;

        [SerializeField] private GameObject _episodeObj;

        [Space(3), Header("Chapter Obj")] [SerializeField]
        private TextMeshProUGUI _chapterTitleText;

        [SerializeField] private TextMeshProUGUI _kizunaLevelText;
        [SerializeField] private Image _charaImage;
        [SerializeField] private GameObject _chapterNewIcon;
        [SerializeField] private GameObject _chapterCompleteIcon;
        [SerializeField] private Image _imageCard;
        /// <summary>
        /// Both sprite arrays are read by raw index in setChapterBunnerCard and setCharaImage, so
        /// an index past the array length throws IndexOutOfRangeException.
        /// </summary>
        [SerializeField] private Sprite[] _bunnerCardIndex;
        [SerializeField] private Sprite[] _charaImageIndex;

        [Space(3), Header("Episode Obj")] [SerializeField]
        private GameObject _episodeNewIcon;

        [SerializeField] private TextMeshProUGUI _difficultyText;
        [SerializeField] private TextMeshProUGUI _episodeNumber;
        [SerializeField] private TextMeshProUGUI _episodeTitle;
        [SerializeField] private TextMeshProUGUI _consumeFoodText;
        [SerializeField] private GameObject _achievementMissionStar1;
        [SerializeField] private GameObject _achievementMissionStar2;
        [SerializeField] private GameObject _achievementMissionStar3;
        /// <summary>
        /// It is only stored and exposed through bunnerData; nothing in this class reads it.
        /// </summary>
        private DataInfoBase _bunnerData;

        public TextMeshProUGUI chapterTitleText
        {
            get { return _chapterTitleText; }
            set { _chapterTitleText = value; }
        }

        public TextMeshProUGUI kizunaLevelText
        {
            get { return _kizunaLevelText; }
            set { _kizunaLevelText = value; }
        }

        public GameObject chapterNewIcon
        {
            get { return _chapterNewIcon; }
            set { _chapterNewIcon = value; }
        }

        public GameObject chapterCompleteIcon
        {
            get { return _chapterCompleteIcon; }
            set { _chapterCompleteIcon = value; }
        }

        public GameObject episodeNewIcon
        {
            get { return _episodeNewIcon; }
            set { _episodeNewIcon = value; }
        }

        public TextMeshProUGUI difficultyText
        {
            get { return _difficultyText; }
            set { _difficultyText = value; }
        }

        public TextMeshProUGUI episodeNumber
        {
            get { return _episodeNumber; }
            set { _episodeNumber = value; }
        }

        public TextMeshProUGUI episodeTitle
        {
            get { return _episodeTitle; }
            set { _episodeTitle = value; }
        }

        public TextMeshProUGUI consumeFoodText
        {
            get { return _consumeFoodText; }
            set { _consumeFoodText = value; }
        }

        public GameObject achievementMissionStar1
        {
            get { return _achievementMissionStar1; }
            set { _achievementMissionStar1 = value; }
        }

        public GameObject achievementMissionStar2
        {
            get { return _achievementMissionStar2; }
            set { _achievementMissionStar2 = value; }
        }

        public GameObject achievementMissionStar3
        {
            get { return _achievementMissionStar3; }
            set { _achievementMissionStar3 = value; }
        }

        public DataInfoBase bunnerData
        {
            get { return _bunnerData; }
            set { _bunnerData = value; }
        }

        public void setChapterBunnerCard(int index)
        {
            // The index selects an entry of _bunnerCardIndex; for example, index 2 shows
            // _bunnerCardIndex[2] on the card image.
            _imageCard.sprite = _bunnerCardIndex[index];
        }

        public void setObj(bool isChapter)
        {
            // true shows the chapter layout and hides the episode one; false does the reverse.
            _chapterObj.SetActive(isChapter);
            _episodeObj.SetActive(!isChapter);
        }

        public void setCharaImage(bool subStoryFlg, int charaImageId = 0)
        {
            // The image is hidden unless subStoryFlg is true. An id of 0 leaves the current sprite
            // in place, so setCharaImage(true) shows whatever sprite was last assigned, while
            // setCharaImage(true, 3) switches to _charaImageIndex[3].
            _charaImage.enabled = subStoryFlg;
            if (subStoryFlg && charaImageId != 0)
            {
                _charaImage.sprite = _charaImageIndex[charaImageId];
            }
        }

        public override void initialize()
        {
            // When no initializeAction has been assigned, initialize does nothing.
            if (initializeAction != null)
            {
                initializeAction(this);
            }
        }

        public override void setItemIcon(DataInfoBase itemData)
        {
            // It hands this item and the given data to _initIconAction, which fills the item's
            // fields; this call is made without a null check.
            _initIconAction(this, itemData);
        }

        public void onClickBunner()
        {
            // A click forwards this item to callBack when one is set and is otherwise ignored.
            if (callBack != null)
            {
                callBack(this);
            }
        }

        /// <summary>
        /// This override does nothing, so a refresh leaves the item's display as it is.
        /// </summary>
        public override void refreshIcon()
        {
        }
    }
}
