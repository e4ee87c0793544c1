/*
 * Declares an ally squad view component with no behavior of its own.
 */
using UnityEngine;

namespace Lambda
{
    public class UIAllySquadView : MonoBehaviour
    {
    }
}
