/*
 * A popup component that exposes its title, limit and input texts, decide button, tap field and
 * input field to callers and recolours the decide button label. createInstance is a coroutine: it
 * loads the popup prefab from an asset bundle through ResourceManager, waits for the operation,
 * instantiates it, sets its transform and hands the component to the callback, or hands null when
 * loading or instantiation fails. The enabled and disabled colours are set in the Inspector and
 * picked by changeDecideButtonTextColor.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
    public class UINameEntryPopup : BGManagedPopup
    {
        [Header("SetObj")]
        [SerializeField]
        private TextMeshProUGUI _title;
        public TextMeshProUGUI title
        {
            get { return _title; }
            set { _title = value; }
        }
        [SerializeField]
        private TextMeshProUGUI _limitText;
        public TextMeshProUGUI limitText
        {
            get { return _limitText; }
            set { _limitText = value; }
        }
        [SerializeField]
        private TextMeshProUGUI _inputText;
        public TextMeshProUGUI inputText
        {
            get { return _inputText; }
            set { _inputText = value; }
        }
        [SerializeField]
        private CustomButton _decideButton;
        public CustomButton decideButton
        {
            get { return _decideButton; }
            set { _decideButton = value; }
        }
        [SerializeField]
        private TextMeshProUGUI _decideButtonText;
        [SerializeField]
        private CustomButton _tapField;
        public CustomButton tapField
        {
            get { return _tapField; }
            set { _tapField = value; }
        }
        [SerializeField]
        private InputField _inputField;
        public InputField inputField
        {
            get { return _inputField; }
            set { _inputField = value; }
        }
        [Header("Color Set")]
        [SerializeField]
        private Color _enabledColor;
        [SerializeField]
        private Color _disabledColor;
        /// <summary>
        /// When a callback is given, it is called exactly once, with the instance or with null; a
        /// null callback is allowed.
        /// </summary>
        public static IEnumerator createInstance(Transform parent, Action<UINameEntryPopup> _callback)
        {
            string bundlename = "menu/nameinput";
            string resource = "UINameEntryPopUp";
            ResourceOperation op = ResourceManager.load<GameObject>(bundlename, resource, null, true);

            // Polls the load operation once per frame until it reports done.
            while (!op.isDone)
            {
                yield return null;
            }
            // A failed load and a loaded asset that is not a GameObject both end with a null
            // result.
            if (op.isError || op.asset<GameObject>() == null)
            {
                Debug.Log("obj is null.");
                if (_callback != null)
                {
                    _callback(null);
                }
                yield break;
            }
            GameObject obj = Instantiate(op.asset<GameObject>());
            if (obj == null)
            {
                Debug.Log("obj is null.");
                if (_callback != null)
                {
                    _callback(null);
                }
                yield break;
            }
            // These local values are set before parenting; SetParent with false keeps local
            // values, so a scale of 0.01, zero position and zero rotation end up relative to the
            // parent.
            obj.transform.localScale = Vector3.one * 0.01f;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            obj.transform.SetSiblingIndex(0);
            // With a null parent the object stays at the scene root.
            if (parent != null)
            {
                obj.transform.SetParent(parent, false);
            }
            UINameEntryPopup instance = obj.GetComponent<UINameEntryPopup>();
            if (_callback != null)
            {
                _callback(instance);
            }
            yield break;
        }


        /// <summary>
        /// Only the label colour changes; the button's own state is not touched.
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

        /// <summary>
        /// Completes after one frame without doing any setup.
        /// </summary>
        public override IEnumerator OnStartReadyCR()
        {
            yield return null;
            yield break;
        }

        public void OnDestroy()
        {
        }
    }
}
