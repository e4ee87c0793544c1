/*
 * Empty marker attribute derived from Unity's PropertyAttribute, for use on serialized fields.
 */
using UnityEngine;

namespace Lambda
{
    public class ReadOnlyAttribute : PropertyAttribute
    {

    }
}
