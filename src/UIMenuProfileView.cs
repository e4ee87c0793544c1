/*
 * Holds inspector-assigned references to the profile menu's labels, buttons and favorite card
 * image, and exposes each through a plain read-write property. UIMenuProfileController reads these
 * to fill in text, attach click listeners, toggle interactability and swap the card sprite; this
 * class runs no logic of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    /// <summary>
    /// Reached by UIMenuProfileController only through its serialized m_profileView reference;
    /// every field here must be assigned in the inspector, since the controller uses them without
    /// null checks.
    /// </summary>
    public class UIMenuProfileView : MonoBehaviour
    {
        /// <summary>
        /// Header only groups these fields in the inspector.
        /// </summary>
        [Header("SetObj")]
        [SerializeField] private TextMeshProUGUI _userNameText;
        [SerializeField] private TextMeshProUGUI _userCommentText;
        [SerializeField] private TextMeshProUGUI _userIdText;
        /// <summary>
        /// Space only adds a gap between the labels and the buttons in the inspector.
        /// </summary>
        [Space(3)]
        [SerializeField] private CustomButton _userNameEditingButton;
        [SerializeField] private CustomButton _userCommentEditingButton;
        [SerializeField] private CustomButton _evolutionButton;
        /// <summary>
        /// Label whose text the controller swaps between the two switch directions.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _evolutionBtnText;
        [SerializeField] private CustomButton _favoriteCharaChangeButton;
        [SerializeField] private CustomButton _copyButton;
        /// <summary>
        /// Receives both a sprite and a material from the image container, so the two card
        /// categories can differ in material as well as picture.
        /// </summary>
        [SerializeField] private Image _favoriteCharaImage;

        /// <summary>
        /// Each setter replaces the reference itself; the controller only uses the getters.
        /// </summary>
        public TextMeshProUGUI userNameText
        {
            get
            {
                return this._userNameText;
            }
            set
            {
                this._userNameText = value;
            }
        }

        public TextMeshProUGUI userCommentText
        {
            get
            {
                return this._userCommentText;
            }
            set
            {
                this._userCommentText = value;
            }
        }

        public TextMeshProUGUI userIdText
        {
            get
            {
                return this._userIdText;
            }
            set
            {
                this._userIdText = value;
            }
        }

        public CustomButton userNameEditingButton
        {
            get
            {
                return this._userNameEditingButton;
            }
            set
            {
                this._userNameEditingButton = value;
            }
        }

        public CustomButton userCommentEditingButton
        {
            get
            {
                return this._userCommentEditingButton;
            }
            set
            {
                this._userCommentEditingButton = value;
            }
        }

        public CustomButton evolutionButton
        {
            get
            {
                return this._evolutionButton;
            }
            set
            {
                this._evolutionButton = value;
            }
        }

        public TextMeshProUGUI evolutionBtnText
        {
            get
            {
                return this._evolutionBtnText;
            }
            set
            {
                this._evolutionBtnText = value;
            }
        }

        public CustomButton favoriteCharaChangeButton
        {
            get
            {
                return this._favoriteCharaChangeButton;
            }
            set
            {
                this._favoriteCharaChangeButton = value;
            }
        }

        public CustomButton copyButton
        {
            get
            {
                return this._copyButton;
            }
            set {
                this._copyButton = value;
            }
        }

        public Image favoriteCharaImage
        {
            get
            {
                return this._favoriteCharaImage;
            }
            set
            {
                this._favoriteCharaImage = value;
            }
        }

        /// <summary>
        /// Empty; nothing is released when the view is destroyed.
        /// </summary>
        public void OnDestroy()
        {
        }
    }
}
