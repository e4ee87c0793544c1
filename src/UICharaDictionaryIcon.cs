/*
 * Holds the Inspector references for one character icon and hands all of its behaviour to
 * delegates kept in UIBaseInfo. initialize, refreshIcon, setItemIcon and onClickItemIcon each pass
 * this icon to a different delegate. Whoever sets those delegates therefore decides how the icon
 * is filled, refreshed and answered on click. The class keeps no state of its own beyond the
 * references and the character data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda 
{
    public class UICharaDictionaryIcon : UIBaseInfo
    {
        /// <summary>
        /// Not marked SerializeField, so Unity does not save it with the prefab; it is filled only
        /// through the charaData property.
        /// </summary>
        [Header("[Set Obj]")]
        private DataInfoBase _charaData;

        [SerializeField]
        private Image _charaIcon;

        [SerializeField]
        private GameObject _selectObj;

        [SerializeField]
        private GameObject _selectFrameObj;

        [SerializeField]
        private GameObject _selectSoulFrameObj;

        [SerializeField]
        private GameObject _costObj;

        [SerializeField]
        private TextMeshProUGUI _costText;

        [Header("<CharaType>")]
        [SerializeField]
        private GameObject _charaTypeObj;

        [SerializeField]
        private Image _charaTypeIcon;

        [SerializeField]
        private CustomButton _button;
        
        [Header("<Paramemter>")]
        [SerializeField]
        private GameObject _paramObj;

        [SerializeField]
        private Image _paramIcon;

        [SerializeField]
        private TextMeshProUGUI _paramText;

        [Header("<Level>")]
        [SerializeField]
        private GameObject _levelObj;

        [SerializeField]
        private TextMeshProUGUI _levelText;

        /// <summary>
        /// Nothing in this class reads or writes the data apart from this property.
        /// </summary>
        public DataInfoBase charaData
        {
            get { return this._charaData; }
            set { this._charaData = value; }
        }

        public Image charaIcon
        {
            get { return this._charaIcon; }
            set { this._charaIcon = value; }
        }

        public GameObject selectObj
        {
            get { return this._selectObj; }
            set { this._selectObj = value; }
        }

        public GameObject selectFrameObj
        {
            get { return this._selectFrameObj; }
            set { this._selectFrameObj = value; }
        }

        public GameObject selectSoulFrameObj
        {
            get { return this._selectSoulFrameObj; }
            set { this._selectSoulFrameObj = value; }
        }

        public GameObject costObj
        {
            get { return this._costObj; }
            set { this._costObj = value; }
        }

        public TextMeshProUGUI costText
        {
            get { return this._costText; }
            set { this._costText = value; }
        }

        public GameObject charaTypeObj
        {
            get { return this._charaTypeObj; }
            set { this._charaTypeObj = value; }
        }

        public Image charaTypeIcon
        {
            get { return this._charaTypeIcon; }
            set { this._charaTypeIcon = value; }
        }

        public CustomButton button
        {
            get { return this._button; }
            set { this._button = value; }
        }

        public GameObject paramObj
        {
            get { return this._paramObj; }
            set { this._paramObj = value; }
        }

        public Image paramIcon
        {
            get { return this._paramIcon; }
            set { this._paramIcon = value; }
        }

        public TextMeshProUGUI paramText
        {
            get { return this._paramText; }
            set { this._paramText = value; }
        }

        public GameObject levelObj
        {
            get { return this._levelObj; }
            set { this._levelObj = value; }
        }

        public TextMeshProUGUI levelText
        {
            get { return this._levelText; }
            set { this._levelText = value; }
        }

        /// <summary>
        /// Does nothing when initializeAction is unset.
        /// </summary>
        public override void initialize()
        {
            if (initializeAction != null) initializeAction.Invoke(this);
        }

        public override void refreshIcon()
        {
            // Passes the icon to _stateChangeAction if one is set; otherwise nothing happens.
            if(_stateChangeAction != null) _stateChangeAction.Invoke(this);
        }

        /// <summary>
        /// This forwarder has no null check, unlike the other three. _initIconAction must be set
        /// before it is called, or a NullReferenceException follows. The data is passed along, not
        /// stored in charaData.
        /// </summary>
        public override void setItemIcon(DataInfoBase itemData)
        {
            _initIconAction(this, itemData);
        }

        /// <summary>
        /// This class adds no listener, so it runs only when something else calls it or binds it to
        /// a button. Nothing happens when callBack is unset.
        /// </summary>
        public void onClickItemIcon()
        {
            if(callBack != null) callBack.Invoke(this);
        }
    }
}
