/*
 * Holds serialized references to a name label and a value label, with no behaviour of its own.
 */
using UnityEngine;
using TMPro;

namespace Lambda
{
    public class UIHeroStatusBox : MonoBehaviour
    {
        [Header("Set Obj")]
        [SerializeField] private TextMeshProUGUI _name = null;
        [SerializeField] private TextMeshProUGUI _value = null;
    }
}
