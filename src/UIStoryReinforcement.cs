/*
 * Holds the inspector-assigned references for the reinforcement confirmation screen and exposes
 * each one through a read/write property; it has no logic of its own.
 * UIStoryReinforcementController reads these properties to fill the screen. For each of three unit
 * sets there are parallel arrays of icon images, type images, level texts and slot containers,
 * plus three total texts and a tab object. The rest are the selected helper's leader icon, type,
 * level and friend marker, the scrolling helper list, and the back, edit and battle buttons. The
 * two sprite arrays serve as lookup tables indexed by character id and by character type.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;


namespace Lambda
{
    /// <summary>
    /// 加勢確認画面のUIを格納
    /// </summary>
    public class UIStoryReinforcement : MonoBehaviour
    {
        /// <summary>
        /// 無限スクロールのビュー
        /// </summary>
        [Header("Scroll View Obj")]
        [SerializeField]
        private InfiniteScroll _infiniteScroll;
        /// <summary>
        /// The controller builds this scroll from the user's helper list with the banner prefab,
        /// calls UpdateColumn after a banner is picked and OnDestroyColumn when going back.
        /// </summary>
        public InfiniteScroll infiniteScroll { get { return _infiniteScroll; } set { _infiniteScroll = value; } }

        /// <summary>
        /// 制限付きアイテムコントローラー
        /// </summary>
        [SerializeField]
        private ItemControllerLimited _itemControllerLimited;
        /// <summary>
        /// Its maximum is set to the number of entries in the user's helper list each time the
        /// scroll is rebuilt.
        /// </summary>
        public ItemControllerLimited itemControllerLimited { get { return _itemControllerLimited; } set { _itemControllerLimited = value; } }

        /// <summary>
        /// キャラのIcon 番号
        /// </summary>
        [Space(3), Header("ResourceIndex(仮)")]
        [SerializeField]
        private Sprite[] _charaIconIndex;
        /// <summary>
        /// Looked up by the integer parsed from a character's characterId, with 0 passed as the
        /// parse fallback, so element order must follow the ids. An id of 5 reads element 5, and
        /// the array needs more elements than the largest id in use.
        /// </summary>
        public Sprite[] charaIconIndex { get { return _charaIconIndex; } set { _charaIconIndex = value; } }

        /// <summary>
        /// キャラの属性 番号
        /// </summary>
        [SerializeField]
        private Sprite[] _charaTypeIconIndex;
        /// <summary>
        /// Looked up directly by characterType, e.g. type 2 reads element 2, so every type in use
        /// must be a valid index here.
        /// </summary>
        public Sprite[] charaTypeIconIndex { get { return _charaTypeIconIndex; } set { _charaTypeIconIndex = value; } }

        /// <summary>
        /// 戻るボタンオブジェクト
        /// </summary>
        [Space(3), Header("Button Obj")]
        [SerializeField]
        private CustomButton _backBtn;
        /// <summary>
        /// The controller adds its listener once. A press hides this view, tears down the scroll
        /// columns and, if a helper was selected, hands it to the callback given through setAction.
        /// </summary>
        public CustomButton backBtn { get { return _backBtn; } set { _backBtn = value; } }

        /// <summary>
        /// キャラユニット変更ボタン(包みたかった。戻るボタンのインタラクション変えたくない)
        /// </summary>
        [SerializeField]
        private CustomButton _unitEditBtn;
        /// <summary>
        /// Its listener is added together with the battle button's, once, on an initialize call
        /// made while no helper is selected.
        /// </summary>
        public CustomButton unitEditBtn { get { return _unitEditBtn; } set { _unitEditBtn = value; } }

        /// <summary>
        /// 戦闘に行くボタン
        /// </summary>
        [SerializeField]
        private CustomButton _goBattleBtn;
        /// <summary>
        /// Made non-interactable while no helper is selected and interactable when a banner is
        /// clicked; a press switches the my-page main UI to the battle screen.
        /// </summary>
        public CustomButton goBattleBtn { get { return _goBattleBtn; } set { _goBattleBtn = value; } }

        /// <summary>
        /// セットした１組目のキャラ
        /// </summary>
        [Header("CharaUnit Obj")]
        [SerializeField]
        private GameObject _charaUnitTab1;
        /// <summary>
        /// Tab objects for the three sets: changeCharaUnit leaves exactly one of them active, and
        /// initialize starts on the first.
        /// </summary>
        public GameObject charaUnitTab1 { get { return _charaUnitTab1; } set { _charaUnitTab1 = value; } }
        /// <summary>
        /// セットした2組目のキャラ
        /// </summary>
        [SerializeField]
        private GameObject _charaUnitTab2;
        public GameObject charaUnitTab2 { get { return _charaUnitTab2; } set { _charaUnitTab2 = value; } }
        /// <summary>
        /// セットした3組目のキャラ
        /// </summary>
        [SerializeField]
        private GameObject _charaUnitTab3;
        public GameObject charaUnitTab3 { get { return _charaUnitTab3; } set { _charaUnitTab3 = value; } }



        /// <summary>
        /// 1組目のキャラユニットIcon
        /// </summary>
        [SerializeField]
        private Image[] _charaUnit1Images;
        /// <summary>
        /// The image, type and level arrays of a set are parallel and indexed by a character's
        /// position in that set, so each needs at least as many elements as the set has characters.
        /// </summary>
        public Image[] charaUnit1Images { get { return _charaUnit1Images; } set { _charaUnit1Images = value; } }

        /// <summary>
        /// 1組目のキャラユニットの属性
        /// </summary>
        [SerializeField]
        private Image[] _charaUnit1Types;
        /// <summary>
        /// Receives the sprite from charaTypeIconIndex for the character at the same position.
        /// </summary>
        public Image[] charaUnit1Types { get { return _charaUnit1Types; } set { _charaUnit1Types = value; } }

        /// <summary>
        /// 1組目のキャラユニットのレベルText
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI[] _charaUnit1LevelTexts;
        /// <summary>
        /// Shows "LV" followed by the level, e.g. "LV12".
        /// </summary>
        public TextMeshProUGUI[] charaUnit1LevelTexts { get { return _charaUnit1LevelTexts; } set { _charaUnit1LevelTexts = value; } }

        /// <summary>
        /// 2組目のキャラユニットIcon
        /// </summary>
        [SerializeField]
        private Image[] _charaUnit2Images;
        public Image[] charaUnit2Images { get { return _charaUnit2Images; } set { _charaUnit2Images = value; } }

        /// <summary>
        /// 2組目のキャラユニットの属性
        /// </summary>
        [SerializeField]
        private Image[] _charaUnit2Types;
        public Image[] charaUnit2Types { get { return _charaUnit2Types; } set { _charaUnit2Types = value; } }

        /// <summary>
        /// 2組目のキャラユニットのレベルText
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI[] _charaUnit2LevelTexts;
        public TextMeshProUGUI[] charaUnit2LevelTexts { get { return _charaUnit2LevelTexts; } set { _charaUnit2LevelTexts = value; } }

        /// <summary>
        /// 3組目のキャラユニットIcon
        /// </summary>
        [SerializeField]
        private Image[] _charaUnit3Images;
        public Image[] charaUnit3Images { get { return _charaUnit3Images; } set { _charaUnit3Images = value; } }

        /// <summary>
        /// 3組目のキャラユニットの属性
        /// </summary>
        [SerializeField]
        private Image[] _charaUnit3Types;
        public Image[] charaUnit3Types { get { return _charaUnit3Types; } set { _charaUnit3Types = value; } }

        /// <summary>
        /// 3組目のキャラユニットのレベルText
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI[] _charaUnit3LevelTexts;
        public TextMeshProUGUI[] charaUnit3LevelTexts { get { return _charaUnit3LevelTexts; } set { _charaUnit3LevelTexts = value; } }


        /// <summary>
        /// 1組の攻撃力合計
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _totalCharaAttackText1;
        /// <summary>
        /// Each total text shows the plain integer sum over its set, e.g. attacks of 100, 150 and
        /// 200 show "450"; an empty set shows "0".
        /// </summary>
        public TextMeshProUGUI totalCharaAttackText1 { get { return _totalCharaAttackText1; } set { _totalCharaAttackText1 = value; } }
        /// <summary>
        /// 1組の防御力合計
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _totalCharaDefenceText1;
        public TextMeshProUGUI totalCharaDefenceText1 { get { return _totalCharaDefenceText1; } set { _totalCharaDefenceText1 = value; } }

        /// <summary>
        /// 1組のHP合計
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _totalCharaHpText1;
        public TextMeshProUGUI totalCharaHpText1 { get { return _totalCharaHpText1; } set { _totalCharaHpText1 = value; } }

        /// <summary>
        /// 2組の攻撃力合計
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _totalCharaAttackText2;
        public TextMeshProUGUI totalCharaAttackText2 { get { return _totalCharaAttackText2; } set { _totalCharaAttackText2 = value; } }
        /// <summary>
        /// 2組の防御力合計
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _totalCharaDefenceText2;
        public TextMeshProUGUI totalCharaDefenceText2 { get { return _totalCharaDefenceText2; } set { _totalCharaDefenceText2 = value; } }

        /// <summary>
        /// 2組のHP合計
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _totalCharaHpText2;
        public TextMeshProUGUI totalCharaHpText2 { get { return _totalCharaHpText2; } set { _totalCharaHpText2 = value; } }

        /// <summary>
        /// 3組の攻撃力合計
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _totalCharaAttackText3;
        public TextMeshProUGUI totalCharaAttackText3 { get { return _totalCharaAttackText3; } set { _totalCharaAttackText3 = value; } }
        /// <summary>
        /// 3組の防御力合計
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _totalCharaDefenceText3;
        public TextMeshProUGUI totalCharaDefenceText3 { get { return _totalCharaDefenceText3; } set { _totalCharaDefenceText3 = value; } } 

        /// <summary>
        /// 3組のHP合計
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _totalCharaHpText3;
        public TextMeshProUGUI totalCharaHpText3 { get { return _totalCharaHpText3; } set { _totalCharaHpText3 = value; } }

        /// <summary>
        /// Slot containers of set 1: the element at position j is active only when j is below the
        /// number of characters in the set, so with 2 characters and 3 slots the third is hidden.
        /// </summary>
        [SerializeField]
        private GameObject[] _charaUnitObj1;
        public GameObject[] charaUnitObj1 { get { return _charaUnitObj1; } set { _charaUnitObj1 = value; } }

        /// <summary>
        /// Same rule as the set 1 containers, applied to set 2.
        /// </summary>
        [SerializeField]
        private GameObject[] _charaUnitObj2;
        public GameObject[] charaUnitObj2 { get { return _charaUnitObj2; } set { _charaUnitObj2 = value; } }

        /// <summary>
        /// Same rule, applied to set 3.
        /// </summary>
        [SerializeField]
        private GameObject[] _charaUnitObj3;
        public GameObject[] charaUnitObj3 { get { return _charaUnitObj3; } set { _charaUnitObj3 = value; } }

        /// <summary>
        /// 選択したボンバーのキャラのIcon
        /// </summary>
        [SerializeField]
        private Image _reinforcementCharaIcon;
        /// <summary>
        /// Disabled while nothing is selected; after a selection it shows the icon of the first
        /// character in the helper's list.
        /// </summary>
        public Image reinforcementCharaIcon { get { return _reinforcementCharaIcon; } set { _reinforcementCharaIcon = value; } }

        /// <summary>
        /// 選択したボンバーのキャラの属性
        /// </summary>
        [SerializeField]
        private Image _reinforcementCharaTypeIcon;
        /// <summary>
        /// Disabled while nothing is selected; after a selection it shows the first character's
        /// type sprite.
        /// </summary>
        public Image reinforcementCharaTypeIcon { get { return _reinforcementCharaTypeIcon; } set { _reinforcementCharaTypeIcon = value; } }

        /// <summary>
        /// 選択したボンバーのキャラのLv
        /// </summary>

        [SerializeField]
        private TextMeshProUGUI _reinforcementCharaLevelText;
        /// <summary>
        /// Emptied while nothing is selected; otherwise it reads "LV" plus the first character's
        /// level.
        /// </summary>
        public TextMeshProUGUI reinforcementCharaLevelText { get { return _reinforcementCharaLevelText; } set { _reinforcementCharaLevelText = value; } }

        // フレンドのアイコンを表示、非表示にするオブジェクト
        [SerializeField] private GameObject _friendIcon;
        /// <summary>
        /// Follows the selected helper's friendFlg and is hidden while none is selected.
        /// </summary>
        public GameObject friendIcon { get { return _friendIcon; } set { _friendIcon = value; } }

        /// <summary>
        /// Sets nothing; all fields get their values from the inspector or the property setters.
        /// </summary>
        public UIStoryReinforcement() { }
    }
}
