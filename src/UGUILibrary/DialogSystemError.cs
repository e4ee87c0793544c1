/*
 * A DialogCommon whose only change is reporting the static_systemError layer.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Lambda.UGUILibrary
{
    public class DialogSystemError : DialogCommon
    {
        public override DialogLayerType layerType
        {
            get
            {
                return DialogLayerType.static_systemError;
            }
        }
    }
}
