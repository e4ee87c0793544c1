// Stand-in for the HideInNormalInspector editor snippet: a field attribute with no run-time effect.
using UnityEngine;

public class HideInNormalInspectorAttribute : PropertyAttribute
{
}
