/*
 * The four diagonal directions inside a map tile, numbered 0 to 3 from upper left to lower right.
 */
using UnityEngine;
namespace Lambda {
    public enum DIRINMAPTILE {
        LUP = 0,
        RUP,
        LDOWN,
        RDOWN,
    }
}
