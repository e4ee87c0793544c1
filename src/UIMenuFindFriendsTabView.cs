/*
 * Holds the inspector-wired widgets of the friend search tab: the own user ID label with its copy
 * button, a tap area and an input field whose text is mirrored into a label, the search button
 * with its label, and four tab buttons. UIMenuFriendsController reads these through the properties
 * and attaches every listener. The only logic here recolors the search button label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda {
    public class UIMenuFindFriendsTabView : MonoBehaviour {
        [Header("SetO bj")]
        [SerializeField] private TextMeshProUGUI _userIdText            = default;
        [SerializeField] private TextMeshProUGUI _inputText             = default;
        [SerializeField] private InputField      _inputField            = default;
        [SerializeField] private CustomButton    _copyButton            = default;
        [SerializeField] private CustomButton    _tapField              = default;
        [SerializeField] private CustomButton    _findButton            = default;
        [SerializeField] private CustomButton    _myFriendsListTabBtn   = default;
        /// <summary>
        /// The controller wires each of these tab buttons to the same tab switch as the matching
        /// buttons on the three list tab views.
        /// </summary>
        [SerializeField] private CustomButton    _applyingFriendsListTabBtn = default;
        [SerializeField] private CustomButton    _approvalFriendsListTabBtn = default;
        [SerializeField] private CustomButton    _findFriendsTabBtn   = default;
        [SerializeField] private TextMeshProUGUI _findButtonText        = default;
        /// <summary>
        /// Label colors picked by changeDecideButtonTextColor; they are assigned in the inspector.
        /// </summary>
        [SerializeField] private Color           _enabledColor          = default;
        [SerializeField] private Color           _disabledColor         = default;

        public TextMeshProUGUI userIdText {
            get => _userIdText;
            set => _userIdText = value;
        }
        
        public TextMeshProUGUI inputText {
            get => _inputText;
            set => _inputText = value;
        }

        public InputField inputField {
            get => _inputField;
            set => _inputField = value;
        }

        public CustomButton copyButton {
            get => _copyButton;
            set => _copyButton = value;
        }

        public CustomButton tapField {
            get => _tapField;
            set => _tapField = value;
        }

        public CustomButton findButton {
            get => _findButton;
            set => _findButton = value;
        }

        public CustomButton myFriendsListTabBtn {
            get => _myFriendsListTabBtn;
            set => _myFriendsListTabBtn = value;
        }

        public CustomButton applyingFriendsListTabBtn {
            get => _applyingFriendsListTabBtn;
            set => _applyingFriendsListTabBtn = value;
        }

        public CustomButton approvalFriendsListTabBtn {
            get => _approvalFriendsListTabBtn;
            set => _approvalFriendsListTabBtn = value;
        }

        public CustomButton findFriendsTabBtn {
            get => _findFriendsTabBtn;
            set => _findFriendsTabBtn = value;
        }

        /// <summary>
        /// The controller passes findButton.interactable here, so the label color follows whether a
        /// search can start. For example, an empty entry disables the button and gives
        /// _disabledColor.
        /// </summary>
        public void changeDecideButtonTextColor(bool isEnabled) {
            if (isEnabled) {
                _findButtonText.color = _enabledColor;
            } else {
                _findButtonText.color = _disabledColor;
            }
        }
    }
}
