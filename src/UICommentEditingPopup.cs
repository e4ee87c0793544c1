/*
 * Comment-editing popup that exposes its title, limit and input texts, buttons and input field to
 * other code, and recolours the decide button's label. It is created in one of two ways.
 * createInstance builds it at once from a fixed prefab path. loadAndCreatePopup runs as a
 * coroutine and hands the finished popup to a callback. The popup wires no listeners itself.
 */
using System.Collections;
using Lambda.UGUILibrary;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lambda
{
    public class UICommentEditingPopup : BGManagedPopup
    {
        [Header("SetObj")]
        [SerializeField]
        private TextMeshProUGUI _title;

        [SerializeField]
        private TextMeshProUGUI _limitText;

        [SerializeField]
        private TextMeshProUGUI _inputText;

        [SerializeField]
        private CustomButton _cancelButton;

        [SerializeField]
        private CustomButton _decideButton;

        [SerializeField]
        private TextMeshProUGUI _decideButtonText;

        [SerializeField]
        private CustomButton _closeButton;

        [SerializeField]
        private CustomButton _tapField;

        /// <summary>
        /// A UnityEngine.UI InputField rather than a TextMeshPro input, while the displayed texts
        /// are TextMeshPro.
        /// </summary>
        [SerializeField]
        private InputField _inputField;

        /// <summary>
        /// Both colours are set in the Inspector and used only by changeDecideButtonTextColor.
        /// </summary>
        [Header("Color Set")]
        [SerializeField]
        private Color _enabledColor;

        [SerializeField]
        private Color _disabledColor;

        public TextMeshProUGUI title
        {
            get { return this._title; }
            set { this._title = value; }
        }

        public TextMeshProUGUI limitText
        {
            get { return this._limitText; }
            set { this._limitText = value; }
        }

        public TextMeshProUGUI inputText
        {
            get { return this._inputText; }
            set { this._inputText = value; }
        }

        public CustomButton cancelButton
        {
            get { return this._cancelButton; }
            set { this._cancelButton = value; }
        }

        public CustomButton decideButton
        {
            get { return this._decideButton; }
            set { this._decideButton = value; }
        }

        public CustomButton closeButton
        {
            get { return this._closeButton; }
            set { this._closeButton = value; }
        }

        public CustomButton tapField
        {
            get { return this._tapField; }
            set { this._tapField = value; }
        }

        public InputField inputField
        {
            get { return this._inputField; }
            set { this._inputField = value; }
        }

        /// <summary>
        /// コールバックなしクラス
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static UICommentEditingPopup createInstance(GameObject parent)
        {
            string path = "Prefabs/UI/Menu/UICommentEditingPopUp";

            // A null parent throws NullReferenceException at parent.transform before any prefab
            // load starts.
            var instance = UGUILibrary.UIPopupBase.CreatePopup<UICommentEditingPopup>(path, parent.transform);
            return instance;
        }
        /// <summary>
        /// コールバックを用いるクラス
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="createCallback"></param>
        /// <returns></returns>
        public static IEnumerator loadAndCreatePopup(GameObject parent, System.Action<UICommentEditingPopup> createCallback)
        {

            // Unity runs a yielded inner enumerator to completion before this coroutine continues.
            // The caller must therefore start this with StartCoroutine or yield it from another
            // coroutine. The popup reaches the caller only through createCallback.
            yield return BGManagedPopup.loadAndCreatePopup<UICommentEditingPopup>(BGManagedPopup.PopupType.CommentEditing, parent.transform, 0, Vector3.zero, createCallback);
        }


        /// <summary>
        /// Changes only the label colour, not whether the decide button is interactable.
        /// </summary>
        public void changeDecideButtonTextColor(bool isEnabled)
        {
            if (isEnabled)
            {
                _decideButtonText.color = _enabledColor;
            }
            else
            {
                _decideButtonText.color = _disabledColor;
            }
        }

        public void OnDestroy()
        {
           
        }
    }
}
