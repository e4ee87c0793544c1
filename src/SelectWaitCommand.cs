/*
 * Network command carrying a target actor ID plus a position and a rotation. These are stored as
 * seven float fields, so BinaryFormatter serializes plain numbers.
 */
using UnityEngine;
using System;

namespace Lambda
{
    [Serializable]
    public class SelectWaitCommand : NetWorkCommandBase
    {
        public int targetActorID;

        public float posX;
        public float posY;
        public float posZ;

        public float rotateX;
        public float rotateY;
        public float rotateZ;
        public float rotateW;

        /// <summary>
        /// The getter builds a new object on every call, so changing x on the result does not write
        /// back. Assign a whole value instead.
        /// </summary>
        public NetWorkCommandBase.Vector3 position
        {
            get
            {
                return new NetWorkCommandBase.Vector3(posX,posY,posZ);
            }
            set
            {
                this.posX = value.x;
                this.posY = value.y;
                this.posZ = value.z;
            }
        }

        /// <summary>
        /// Same copy-on-read behaviour as position. Components map one to one, x to rotateX through
        /// w to rotateW.
        /// </summary>
        public NetWorkCommandBase.Quaternion rotate
        {
            get
            {
                return new NetWorkCommandBase.Quaternion(rotateX, rotateY, rotateZ, rotateW);
            }
            set
            {
                rotateX = value.x;
                rotateY = value.y;
                rotateZ = value.z;
                rotateW = value.w;
            }
        }
    }
}
