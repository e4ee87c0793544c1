/*
 * Battle modes, with the two prologue battles as their own types 3 and 4 beside offline and online
 * play.
 */
using UnityEngine;

namespace Lambda 
{
    public enum BATTLETYPE
    {
        NONE       = 0,
        OFFLINE    = 1,
        ONLINE     = 2,
        PROLOGUE_1 = 3,
        PROLOGUE_2 = 4,
        MAX,
    }
}
