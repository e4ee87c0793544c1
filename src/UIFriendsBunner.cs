/*
 * Friend banner that holds references to a character icon, type icon, level and name texts,
 * comment, last-login text and two buttons. Every behaviour is left to delegates kept in
 * UIBaseInfo. initialize, refreshIcon and setItemIcon pass this banner to their delegates, and
 * onClickButton passes it to callBack. The code that sets those delegates therefore decides what
 * is shown and what a press does.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Lambda {
    public class UIFriendsBunner : UIBaseInfo
    {
        /// <summary>
        /// Each Inspector field starts as null, so a slot left unassigned in the prefab stays null
        /// and its property returns it as is.
        /// </summary>
        [Header("Set Obj")]
        [SerializeField]
        private Image _charaIcon = null;
        
        [SerializeField]
        private Image _charaTypeIcon = null;

        [SerializeField]
        private TextMeshProUGUI _charaLevelText = null;

        [SerializeField]
        private TextMeshProUGUI _buttonText = null;

        [SerializeField]
        private TextMeshProUGUI _charaNameText = null;

        [SerializeField]
        private TextMeshProUGUI _friendNameText = null;

        [SerializeField]
        private TextMeshProUGUI _friendLevelText = null;

        [SerializeField]   
        private TextMeshProUGUI _userCommentText = null;

        [SerializeField]
        private TextMeshProUGUI _lastLoginTimeText = null;

        /// <summary>
        /// This class attaches no listener to either button; onClickButton runs only when something
        /// else binds or calls it.
        /// </summary>
        [SerializeField]
        private CustomButton _informationButton = null;

        [SerializeField]
        private CustomButton _button = null;

        /// <summary>
        /// Two sprite arrays set in the Inspector and exposed through properties; nothing in this
        /// class indexes into them.
        /// </summary>
        [Space(3.0f)]
        [Header("武将のアイコンのデータ(仮)")]
        [SerializeField]
        private Sprite[] _charaIconDataIndex = null;

        [Header("武将のタイプのアイコンのデータ(仮)")]
        [SerializeField]
        private Sprite[] _charaTypeIconDataIndex = null;

        /// <summary>
        /// Not serialized, so it holds only what is set through friendsData at run time.
        /// </summary>
        private DataInfoBase _friendsData = null;

        public Image charaIcon
        {
            get { return this._charaIcon; }
            set { this._charaIcon = value; }
        }

        public Image charaTypeIcon
        {
            get { return this._charaTypeIcon; }
            set { this._charaTypeIcon = value; }
        }

        public TextMeshProUGUI charaLevelText
        {
            get { return this._charaLevelText; }
            set { this._charaLevelText = value; }
        }

        public TextMeshProUGUI buttonText
        {
            get { return this._buttonText; }
            set { this._buttonText = value; }
        }

        public TextMeshProUGUI charaNameText
        {
            get { return this._charaNameText; }
            set { this._charaNameText = value; }
        }

        public TextMeshProUGUI friendNameText
        {
            get { return this._friendNameText; }
            set { this._friendNameText = value; }
        }

        public TextMeshProUGUI friendLevelText
        {
            get { return this._friendLevelText; }
            set { this._friendLevelText = value; }
        }

        public TextMeshProUGUI userCommentText
        {
            get { return this._userCommentText; }
            set { this._userCommentText = value; }
        }

        public TextMeshProUGUI lastLoginTimeText
        {
            get { return this._lastLoginTimeText; }
            set { this._lastLoginTimeText = value; }
        }

        public CustomButton informationButton
        {
            get { return this._informationButton; }
            set { this._informationButton = value; }
        }

        public CustomButton button
        {
            get { return this._button; }
            set { this._button = value; }
        }

        public Sprite[] charaIconDataIndex
        {
            get { return this._charaIconDataIndex; }
            set { this._charaIconDataIndex = value; }
        }

        public Sprite[] charaTypeIconDataIndex
        {
            get { return this._charaTypeIconDataIndex; }
            set { this._charaTypeIconDataIndex = value; }
        }

        public DataInfoBase friendsData
        {
            get { return this._friendsData; }
            set { this._friendsData = value; }
        }

        public override void initialize()
        {
            if (initializeAction != null)
            {
                initializeAction(this);
            }
        }

        public override void refreshIcon()
        {
            if (_stateChangeAction != null) _stateChangeAction.Invoke(this);
        }

        /// <summary>
        /// Has no null check, so calling it before _initIconAction is set throws
        /// NullReferenceException. The data goes straight to the delegate and is not stored in
        /// friendsData here.
        /// </summary>
        public override void setItemIcon(DataInfoBase itemData)
        {
            _initIconAction(this, itemData);
        }

        /// <summary>
        /// Also unchecked: callBack must be set before this runs. The onClickItemIcon methods of
        /// the two icon classes skip a null callBack instead.
        /// </summary>
        public void onClickButton()
        {
            this.callBack(this);
        }
    }
}
