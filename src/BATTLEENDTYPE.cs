/*
 * Reasons a battle can end: castle taken, time up or all units destroyed; MAX is 4.
 */
using UnityEngine;

namespace Lambda
{
    public enum BATTLEENDTYPE
    {
        NONE   = 0,
        CASTLE = 1,
        TIMEUP = 2,
        ALLDESTROY = 3,

        MAX
    }
}
