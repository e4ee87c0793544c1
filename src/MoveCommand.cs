/*
 * Network command describing an actor move: the moving actor's ID, a move type code, a target key
 * and a target position stored as three floats.
 */
using UnityEngine;


namespace Lambda
{
    [System.Serializable]
    public class MoveCommand : NetWorkCommandBase
    {
        public enum MoveType
        {
            POSITION,

            ACTORSELECT,

            MAX
        }

        public int moveActorID;
        public int type;

        public float x;
        public float y;
        public float z;

        public int targetKey;
        /// <summary>
        /// Copies to and from x, y and z; the getter builds a new vector on each call.
        /// </summary>
        public Vector3 targetPosition
        {
            get { return new Vector3(x, y, z); }
            set
            {
                x = value.x;
                y = value.y;
                z = value.z;
            }
        }

        public Vector3[] movePointers { get; set; }

    }
}
