/*
 * Declares a MonoBehaviour component in the Lambda namespace that defines no members.
 */
using UnityEngine;

namespace Lambda
{
    public class UIMilitaryBase : MonoBehaviour
    {
    }
}
