/*
 * Two small enums: MAPITEM numbers the kinds of map pickups from 0 to 6, and MAPBUILDING numbers
 * castle and stronghold 0 and 1.
 */
using UnityEngine;
namespace Lambda
{
    public enum MAPITEM
    {
        FOOD = 0,
        MONEY,
        GOLD,
        EQUIP,
        BOX,
        BLUEPRINT,
        SOUL,
    }

    public enum MAPBUILDING
    {
        CASTLE = 0,
        STRONGHOLD,
    }
}
