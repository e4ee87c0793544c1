/*
 * Network command carrying a battle play speed, 1 by default.
 */
using UnityEngine;


namespace Lambda
{
    [System.Serializable]
    public class ChangePlaySpeedCommand : NetWorkCommandBase
    {
        public float playSpeed = 1f;
    }
}
