/*
 * Command syncing one actor, keyed by string, to a position and rotation.
 */
using UnityEngine;
using System;

namespace Lambda
{
    [Serializable]
    public class SyncActorCommand : NetWorkCommandBase
    {
        public string syncActorKey;
        public Vector3 syncPos;
        public Quaternion syncRotate;
    }
}
