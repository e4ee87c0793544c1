/*
 * A view component that only holds inspector-assigned references to a connection ID label, a
 * password state label and copy and input buttons, and exposes each through a read-write property.
 * Callers fill the labels and attach the button listeners.
 */
using UnityEngine;
using TMPro;

namespace Lambda {
    public class UIMenuDataConnectionView : MonoBehaviour {
        [Header("Set Obj")]
        [SerializeField] private TextMeshProUGUI _dataConnectionIdText     = default;
        [SerializeField] private TextMeshProUGUI _passwordSettingStateText = default;
        [SerializeField] private CustomButton    _copyButton               = default;
        [SerializeField] private CustomButton    _inputButton              = default;

        //--Property
        public TextMeshProUGUI dataConnectionIdText {
            get => _dataConnectionIdText;
            set => _dataConnectionIdText = value;
        }

        public TextMeshProUGUI passwordSettingStateText {
            get => _passwordSettingStateText;
            set => _passwordSettingStateText = value;
        }

        public CustomButton copyButton {
            get => _copyButton;
            set => _copyButton = value;
        }

        public CustomButton inputButton {
            get => _inputButton;
            set => _inputButton = value;
        }

        /// <summary>
        /// Loads the UIMenuDataConnection prefab through LoadManager and clones it under parent
        /// with worldPositionStays false, so it takes the parent's local space. It then zeroes the
        /// clone's local position and returns its view component, which is null if the prefab has
        /// none.
        /// </summary>
        public static UIMenuDataConnectionView createInstance(GameObject parent) {

            string     path   = "Prefabs/UI/Menu/UIMenuDataConnection";
            GameObject origin = (GameObject)LoadManager.load(path);
            GameObject clone  = Instantiate(origin);
            clone.transform.SetParent(parent.transform, false);
            clone.transform.localPosition = Vector3.zero;

            return clone.GetComponent<UIMenuDataConnectionView>();
        }

        public void OnDestroy() { }
    }
}
