/*
 * Network command describing a sortie: which deck slot and actor GUID to send out, its position,
 * angle and cost, and a delay added to the base execute time.
 */
using UnityEngine;
using System;

namespace Lambda
{
    [Serializable]
    public class SortieCommand : NetWorkCommandBase
    {
        //sortie point identity
        public int sortiePointActorID;

        //use para trans sortie data
        public int actorDeckIndex;
        public float posX;
        public float posY;
        public float posZ;
        public float angle;
        public int cost;
        public string actorGUID;

        public float invokeDelay;

        /// <summary>
        /// A property, not a field. BinaryFormatter stores fields only, so just posX, posY and posZ
        /// travel over the network.
        /// </summary>
        public UnityEngine.Vector3 sortiePosition
        {
            get
            {
                return new UnityEngine.Vector3(posX,posY,posZ);
            }
            set
            {
                this.posX = value.x;
                this.posY = value.y;
                this.posZ = value.z;
            }
        }

        /// <summary>
        /// Index 0 gives the deck index, 1 the actor GUID and 2 the position joined as x|y|z, e.g.
        /// 1|0|2.5. Any other index gives the runtime type name.
        /// </summary>
        public override string GetParam(int paramIndex)
        {
            switch (paramIndex)
            {
                case 0:
                    return this.actorDeckIndex.ToString();
                case 1:
                    return this.actorGUID;
                case 2:
                    return string.Empty+this.posX +"|"+this.posY+"|"+this.posZ;
                default:
                    return this.GetType().ToString();
            }
        }

        /// <summary>
        /// Execute time in seconds plus invokeDelay as is. For example executeTime 2750 with
        /// invokeDelay 0.5 gives 3.25.
        /// </summary>
        public float GetInvokeTime()
        {
            return this.GetExecuteTime() + invokeDelay;
        }

    }
}
