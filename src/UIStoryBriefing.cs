/*
 * Holds the scene references for the story briefing screen: the battle and formation buttons, the
 * title plate and enemy cut-in images, the battle info texts, the achievement stars, the anchors
 * for reward icons and the party unit icons. It has no logic of its own. Each serialized private
 * field is exposed through a public property with a getter and a setter, and
 * UIStoryBriefingController reads and fills these properties. The inspector assigns the fields,
 * and the properties only forward to them, so setting a property replaces the reference the
 * inspector gave.
 */
using Lambda.Net;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Lambda
{
    public class UIStoryBriefing : MonoBehaviour
    {
        #region inspecta
        [Header("Set Obj")]
        [SerializeField]
        CustomButton _goBattleBtn;
        /// <summary>
        /// The controller turns this button off during initialize and adds the battle start handler
        /// to it; its Start coroutine turns the button back on.
        /// </summary>
        public CustomButton goBattleBtn { get { return _goBattleBtn; } set { _goBattleBtn = value; } }
        [SerializeField]
        CustomButton _transitFormationBtn;
        /// <summary>
        /// Gets a click handler only when the episode uses the player's own squad; it is hidden
        /// when the episode supplies a fixed event squad.
        /// </summary>
        public CustomButton transitFormationBtn { get { return _transitFormationBtn; } set { _transitFormationBtn = value; } }
        [Header("Story Images")]
        [SerializeField]
        Image _titlePlate;
        public Image titlePlate { get { return _titlePlate; } set { _titlePlate = value; } }
        [SerializeField]
        Image _charaCutin;
        /// <summary>
        /// Shows the cut-in of the first enemy placement whose master enemy data exists.
        /// </summary>
        public Image charaCutin { get { return _charaCutin; } set { _charaCutin = value; } }

        [Header("BattleInfo Obj")]
        [SerializeField]
        GameObject _clearMark;
        public GameObject clearMark { get { return _clearMark; } set { _clearMark = value; } }
        [SerializeField]
        TextMeshProUGUI _difficultyText;
        public TextMeshProUGUI difficultyText { get { return _difficultyText; } set { _difficultyText = value; } }
        [SerializeField]
        TextMeshProUGUI _consumeFoodText;
        public TextMeshProUGUI consumeFoodText { get { return _consumeFoodText; } set { _consumeFoodText = value; } }
        [SerializeField]
        TextMeshProUGUI _winConditionText;
        public TextMeshProUGUI winConditionText { get { return _winConditionText; } set { _winConditionText = value; } }
        [SerializeField]
        GameObject _generalMark;
        /// <summary>
        /// Mirrors the general flag of that same first enemy placement.
        /// </summary>
        public GameObject generalMark { get { return _generalMark; } set { _generalMark = value; } }

        [SerializeField]
        Image[] _enemyUnitIcons;
        /// <summary>
        /// All entries are disabled first, then one entry is enabled for each distinct enemy job
        /// type, in placement order.
        /// </summary>
        public Image[] enemyUnitIcons { get { return _enemyUnitIcons; } set { _enemyUnitIcons = value; } }
        [SerializeField]
        TextMeshProUGUI _achievementConditionText1;
        public TextMeshProUGUI achievementConditionText1 { get { return _achievementConditionText1; } set { _achievementConditionText1 = value; } }
        [SerializeField]
        TextMeshProUGUI _achievementConditionText2;
        public TextMeshProUGUI achievementConditionText2 { get { return _achievementConditionText2; } set { _achievementConditionText2 = value; } }
        [SerializeField]
        TextMeshProUGUI _achievementConditionText3;
        public TextMeshProUGUI achievementConditionText3 { get { return _achievementConditionText3; } set { _achievementConditionText3 = value; } }
        [SerializeField]
        GameObject _achievementConditionStar1;
        public GameObject achievementConditionStar1 { get { return _achievementConditionStar1; } set { _achievementConditionStar1 = value; } }
        [SerializeField]
        GameObject _achievementConditionStar2;
        public GameObject achievementConditionStar2 { get { return _achievementConditionStar2; } set { _achievementConditionStar2 = value; } }
        [SerializeField]
        GameObject _achievementConditionStar3;
        public GameObject achievementConditionStar3 { get { return _achievementConditionStar3; } set { _achievementConditionStar3 = value; } }

        [SerializeField]
        GameObject _dropItemIconsPos;
        /// <summary>
        /// Parent under which one item icon is instantiated for each drop reward.
        /// </summary>
        public GameObject dropItemIconsPos { get { return _dropItemIconsPos; } set { _dropItemIconsPos = value; } }
        [SerializeField]
        GameObject _firstRewardIconPos;
        public GameObject firstRewardIconPos { get { return _firstRewardIconPos; } set { _firstRewardIconPos = value; } }
        [SerializeField]
        GameObject _firstRewardGetStamp;
        /// <summary>
        /// Active when the episode is already cleared and a first clear reward exists.
        /// </summary>
        public GameObject firstRewardGetStamp { get { return _firstRewardGetStamp; } set { _firstRewardGetStamp = value; } }
        [SerializeField]
        GameObject _starCompleteRewardIconPos;
        public GameObject starCompleteRewardIconPos { get { return _starCompleteRewardIconPos; } set { _starCompleteRewardIconPos = value; } }
        [SerializeField]
        GameObject _starCompleteRewardGetStamp;
        /// <summary>
        /// Active only when all three mission flags of the episode are set.
        /// </summary>
        public GameObject starCompleteRewardGetStamp { get { return _starCompleteRewardGetStamp; } set { _starCompleteRewardGetStamp = value; } }
        [Space(3)]

        [Header("CharaUnit Obj")]
        [SerializeField]
        Image[] _charaUnitIcons;
        /// <summary>
        /// Indexed by party slot, so slot i of the squad fills icon i.
        /// </summary>
        public Image[] charaUnitIcons { get { return _charaUnitIcons; } set { _charaUnitIcons = value; } }
        [SerializeField]
        GameObject[] _charaUnitObj;
        /// <summary>
        /// Exposes _charaUnitObj under the name charaUnitObj1.
        /// </summary>
        public GameObject[] charaUnitObj1 { get { return _charaUnitObj; } set { _charaUnitObj = value; } }
        [SerializeField]
        GameObject[] _charaGeneralIconObj;
        /// <summary>
        /// Only the entry at the squad's general index is activated; the others are switched off.
        /// </summary>
        public GameObject[] charaGeneralIconObj { get { return _charaGeneralIconObj; } set { _charaGeneralIconObj = value; } }
        #endregion
    }
}
