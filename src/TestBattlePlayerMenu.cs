/*
 * Two MonoBehaviour views for the menu screens, each holding serialized references to the UI
 * controls in its prefab and exposing them through read/write properties so other code can read
 * values and attach handlers. Each view is created by its static createInstance, which loads a
 * prefab by resource path, instantiates a copy under a given parent and returns the component on
 * the copy's root. The settings view also saves the current user's setting info and makes a game
 * option API call when Unity destroys it, so changes to that info have to be made before the view
 * goes away.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TMPro;

namespace Lambda
{
    /// <summary>
    /// Holds the settings screen controls. Most on/off options are two separate buttons, one per
    /// state, rather than one toggle, so both references of each pair must be assigned in the
    /// prefab and code that shows a setting has to handle both buttons.
    /// </summary>
    public class UIMenuSettingsView : MonoBehaviour
    {
        /// <summary>
        /// Header and Space only lay out the Inspector and have no runtime effect. The item pairs
        /// for stars 1 to 3 here mirror the character pairs below.
        /// </summary>
        [Header("SetObj")]
        [SerializeField] private CustomButton _autoSellItemBtnStar1_OFF;
        [SerializeField] private CustomButton _autoSellItemBtnStar1_ON;

        [SerializeField] private CustomButton _autoSellItemBtnStar2_OFF;
        [SerializeField] private CustomButton _autoSellItemBtnStar2_ON;

        [SerializeField] private CustomButton _autoSellItemBtnStar3_OFF;
        [SerializeField] private CustomButton _autoSellItemBtnStar3_ON;

        [Space(3)]
        [SerializeField] private CustomButton _autoSellCharaBtnStar1_OFF;
        [SerializeField] private CustomButton _autoSellCharaBtnStar1_ON;

        [SerializeField] private CustomButton _autoSellCharaBtnStar2_OFF;
        [SerializeField] private CustomButton _autoSellCharaBtnStar2_ON;

        [SerializeField] private CustomButton _autoSellCharaBtnStar3_OFF;
        [SerializeField] private CustomButton _autoSellCharaBtnStar3_ON;

        [Space(3)]
        [SerializeField] private CustomButton _nowPlaceUpdateBtn_OFF;
        [SerializeField] private CustomButton _nowPlaceUpdateBtn_ON;

        [Space(3)]
        [SerializeField] private Slider _bgmSlider;
        [SerializeField] private Slider _seSlider;

        [Space(3)]
        [SerializeField] private CustomButton _maxMoneyNotificationBtn_OFF;
        [SerializeField] private CustomButton _maxMoneyNotificationBtn_ON;

        [Space(3)]
        [SerializeField] private CustomButton _maxFoodNotificationBtn_OFF;
        [SerializeField] private CustomButton _maxFoodNotificationBtn_ON;

        [Space(3)]
        [SerializeField] private CustomButton _facilityCompleteNotificationBtn_OFF;
        [SerializeField] private CustomButton _facilityCompleteNotificationBtn_ON;

        [Space(3)]
        [SerializeField] private CustomButton _eventStartNotificationBtn_OFF;
        [SerializeField] private CustomButton _eventStartNotificationBtn_ON;

        [Space(3)]
        [SerializeField] private CustomButton _dailyEventNotificationBtn_OFF;
        [SerializeField] private CustomButton _dailyEventNotificationBtn_ON;

        [Space(3)]
        [SerializeField] private CustomButton _bgmPlusBtn;
        [SerializeField] private CustomButton _bgmMinusBtn;
        [SerializeField] private CustomButton _sePlusBtn;
        [SerializeField] private CustomButton _seMinusBtn;

        [Space(3)]
        [SerializeField] private UnityEngine.UI.Toggle _muteCheck;

        /// <summary>
        /// Unlike the other pairs, this one is declared ON before OFF. The order does not matter to
        /// Unity, which binds serialized fields by name.
        /// </summary>
        [SerializeField] private CustomButton _skipReadStoryBtn_ON;
        [SerializeField] private CustomButton _skipReadStoryBtn_OFF;

        /// <summary>
        /// The properties are plain pass-throughs with setters. Assigning one changes the reference
        /// that later readers get, but leaves the scene object and the prefab as they are.
        /// </summary>
        public CustomButton autoSellItemBtnStar1_OFF { get {return _autoSellItemBtnStar1_OFF;} set { _autoSellItemBtnStar1_OFF = value; } }
        public CustomButton autoSellItemBtnStar1_ON { get { return _autoSellItemBtnStar1_ON; } set { _autoSellItemBtnStar1_ON = value; } }
        public CustomButton autoSellItemBtnStar2_OFF { get {return _autoSellItemBtnStar2_OFF;} set { _autoSellItemBtnStar2_OFF = value; } }
        public CustomButton autoSellItemBtnStar2_ON { get { return _autoSellItemBtnStar2_ON; } set { _autoSellItemBtnStar2_ON = value; } }
        public CustomButton autoSellItemBtnStar3_OFF { get { return _autoSellItemBtnStar3_OFF; } set { _autoSellItemBtnStar3_OFF = value; } }
        public CustomButton autoSellItemBtnStar3_ON { get { return _autoSellItemBtnStar3_ON; } set { _autoSellItemBtnStar3_ON = value; } }
        public CustomButton autoSellCharaBtnStar1_OFF { get { return _autoSellCharaBtnStar1_OFF; } set { _autoSellCharaBtnStar1_OFF = value; } }
        public CustomButton autoSellCharaBtnStar1_ON { get { return _autoSellCharaBtnStar1_ON; } set { _autoSellCharaBtnStar1_ON = value; } }
        public CustomButton autoSellCharaBtnStar2_OFF { get { return _autoSellCharaBtnStar2_OFF; } set { _autoSellCharaBtnStar2_OFF = value; } }
        public CustomButton autoSellCharaBtnStar2_ON { get { return _autoSellCharaBtnStar2_ON; } set { _autoSellCharaBtnStar2_ON = value; } }
        public CustomButton autoSellCharaBtnStar3_OFF { get { return _autoSellCharaBtnStar3_OFF; } set { _autoSellCharaBtnStar3_OFF = value; } }
        public CustomButton autoSellCharaBtnStar3_ON { get { return _autoSellCharaBtnStar3_ON; } set { _autoSellCharaBtnStar3_ON = value; } }
        public CustomButton nowPlaceUpdateBtn_OFF { get {return _nowPlaceUpdateBtn_OFF;} set { _nowPlaceUpdateBtn_OFF = value; } }
        public CustomButton nowPlaceUpdateBtn_ON { get {return _nowPlaceUpdateBtn_ON;} set { _nowPlaceUpdateBtn_ON = value; } }
        public Slider bgmSlider { get {return _bgmSlider;} set { _bgmSlider = value; } }
        public Slider seSlider { get {return _seSlider;} set { _seSlider = value; } }
        public CustomButton maxMoneyNotificationBtn_OFF { get {return _maxMoneyNotificationBtn_OFF;} set { _maxMoneyNotificationBtn_OFF = value; } }
        public CustomButton maxMoneyNotificationBtn_ON { get {return _maxMoneyNotificationBtn_ON;} set { _maxMoneyNotificationBtn_ON = value; } }
        public CustomButton maxFoodNotificationBtn_OFF { get {return _maxFoodNotificationBtn_OFF;} set { _maxFoodNotificationBtn_OFF = value; } }
        public CustomButton maxFoodNotificationBtn_ON { get {return _maxFoodNotificationBtn_ON;} set { _maxFoodNotificationBtn_ON = value; } }
        public CustomButton facilityCompleteNotificationBtn_OFF { get {return _facilityCompleteNotificationBtn_OFF;} set { _facilityCompleteNotificationBtn_OFF = value; } }
        public CustomButton facilityCompleteNotificationBtn_ON { get {return _facilityCompleteNotificationBtn_ON;} set { _facilityCompleteNotificationBtn_ON = value; } }
        public CustomButton eventStartNotificationBtn_OFF { get { return _eventStartNotificationBtn_OFF; } set { _eventStartNotificationBtn_OFF = value; } }
        public CustomButton eventStartNotificationBtn_ON { get { return _eventStartNotificationBtn_ON; } set { _eventStartNotificationBtn_ON = value; } }
        public CustomButton dailyEventNotificationBtn_OFF { get {return _dailyEventNotificationBtn_OFF;} set { _dailyEventNotificationBtn_OFF = value; } }
        public CustomButton dailyEventNotificationBtn_ON { get {return _dailyEventNotificationBtn_ON;} set { _dailyEventNotificationBtn_ON = value; } }
        public CustomButton bgmPlusBtn { get {return _bgmPlusBtn;} set { _bgmPlusBtn = value; } }
        public CustomButton bgmMinusBtn { get {return _bgmMinusBtn;} set { _bgmMinusBtn = value; } }
        public CustomButton sePlusBtn { get {return _sePlusBtn;} set { _sePlusBtn = value; } }
        public CustomButton seMinusBtn { get {return _seMinusBtn;} set { _seMinusBtn = value; } }
        public UnityEngine.UI.Toggle muteCheck { get {return _muteCheck;} set { _muteCheck = value; } }
        public CustomButton skipReadStoryBtn_ON { get { return _skipReadStoryBtn_ON; } set { _skipReadStoryBtn_ON = value; } }
        public CustomButton skipReadStoryBtn_OFF { get { return _skipReadStoryBtn_OFF; } set { _skipReadStoryBtn_OFF = value; } }

        /// <summary>
        /// The load result is cast straight to GameObject, so the asset at this path must be a
        /// GameObject, or the cast throws InvalidCastException.
        /// </summary>
        public static UIMenuSettingsView createInstance(GameObject parent)
        {
            var path = "Prefabs/UI/Menu/UIMenuSettings";
            GameObject obj = (GameObject)LoadManager.load(path);
            GameObject result = Instantiate(obj);

            // With worldPositionStays false, the copy keeps the local transform values from the
            // prefab relative to the new parent instead of keeping its world placement.
            result.transform.SetParent(parent.transform, false);
            // Puts the copy at the parent's origin whatever position the prefab stored.
            result.transform.localPosition = Vector3.zero;

            // GetComponent checks only the root of the copy. If the prefab root lacks this
            // component, the caller gets null while the instantiated object stays in the scene.
            return result.GetComponent<UIMenuSettingsView>();
        }

        /// <summary>
        /// Unity calls this on destruction, so closing the screen is the one point where settings
        /// are saved; nothing in this class saves on each change.
        /// </summary>
        public void OnDestroy()
        {
            // The local save runs first, from the userSettingInfo object held by GameManager, so
            // settings must already be written into that object when the view is destroyed.
            GameInfoUtility.saveSettingData(GameManager.getInstance.user.userSettingInfo);
            Net.APICall.SetGameOption(null);
        }
    }

    /// <summary>
    /// Holds the main menu's entry buttons, one per destination. Apart from creation it has no
    /// behaviour; handlers are attached by other code through the properties.
    /// </summary>
    public class UIMenuView : MonoBehaviour
    {
        [SerializeField] private CustomButton _friendBunner;
        [SerializeField] private CustomButton _profileBunner;
        [SerializeField] private CustomButton _gameSettingsBunner;
        [SerializeField] private CustomButton _dataConnectionBunner;
        [SerializeField] private CustomButton _dataManagementBunner;
        [SerializeField] private CustomButton _termsOfUseBunner;
        [SerializeField] private CustomButton _privacyPolicyBunner;
        [SerializeField] private CustomButton _licenseBunner;
        /// <summary>
        /// Unity stores the prefab assignment under this exact field name, so renaming it drops the
        /// reference unless the old name is kept with FormerlySerializedAs. The public property
        /// below uses a different spelling.
        /// </summary>
        [SerializeField] private CustomButton _helPBunner;
        [SerializeField] private CustomButton _inquiryBunner;
        [SerializeField] private CustomButton _titleBunner;
        [SerializeField] private CustomButton _belongingsBunner;
        [SerializeField] private CustomButton _dictionaryBunner;

        public CustomButton friendBunner { get { return _friendBunner; } set { _friendBunner = value; } }
        public CustomButton profileBunner { get { return _profileBunner; } set { _profileBunner = value; } }
        public CustomButton gameSettingsBunner { get { return _gameSettingsBunner; } set { _gameSettingsBunner = value; } }
        public CustomButton dataConnectionBunner { get { return _dataConnectionBunner; } set { _dataConnectionBunner = value; } }
        public CustomButton dataManagementBunner { get { return _dataManagementBunner; } set { _dataManagementBunner = value; } }
        public CustomButton termsOfUseBunner { get { return _termsOfUseBunner; } set { _termsOfUseBunner = value; } }
        public CustomButton privacyPolicyBunner { get { return _privacyPolicyBunner; } set { _privacyPolicyBunner = value; } }
        public CustomButton licenseBunner { get { return _licenseBunner; } set { _licenseBunner = value; } }
        public CustomButton helpBunner { get { return _helPBunner; } set { _helPBunner = value; } }
        public CustomButton inquiryBunner { get { return _inquiryBunner; } set { _inquiryBunner = value; } }
        public CustomButton titleBunner { get { return _titleBunner; } set { _titleBunner = value; } }
        public CustomButton belongingsBunner { get { return _belongingsBunner; } set { _belongingsBunner = value; } }
        public CustomButton dictionaryBunner { get { return _dictionaryBunner; } set { _dictionaryBunner = value; } }

        /// <summary>
        /// Same load, parent and reset steps as the settings view, with its own prefab path and
        /// component type.
        /// </summary>
        public static UIMenuView createInstance(GameObject parent)
        {
            var path = "Prefabs/UI/XX";
            GameObject obj = (GameObject)LoadManager.load(path);
            GameObject result = Instantiate(obj);

            result.transform.SetParent(parent.transform, false);
            result.transform.localPosition = Vector3.zero;

            return result.GetComponent<UIMenuView>();
        }
    }
}
