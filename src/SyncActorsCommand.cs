/*
 * Command holding an array of actor IDs and an array of positions.
 */
using UnityEngine;
using System;

namespace Lambda
{
    [Serializable]
    public class SyncActorsCommand : NetWorkCommandBase
    {
        public string[] actorIds;
        public Vector3[] actorPosArr;
    }
}
