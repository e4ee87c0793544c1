/*
 * Shared actor enums for kind, HUD style, object form, category, type and life state, all with
 * implicit values from 0.
 */
namespace Lambda
{
    /// <summary>
    /// ARMY casts these values, so PLAYER (1) and BUILDING (2) must keep their positions.
    /// </summary>
    public enum ACTOR
    {
        NONE,
        PLAYER,
        BUILDING,
        DECORATION,
    }
    public enum ACTORHUDTYPE
    {
        NAMEONLY,
        MARKNAME,
        NAMEANDHP,
    }
    public enum ACTOROBJECTTYPE
    {
        GAMEOBJECT,
        POSITION,
    }
    public enum ACTORTCATEGORY
    {
        MAP,
        BATTLE,
    }
    public enum ACTORTYPE
    {
        NONE,
        ALLY,
        ENEMY,
        CASTLE,
        DOOR,
        FORT,
        MAPITEM,
        MAPBUILDING,
        CROW,
        ACTOR,      // 配置情報のキャラクター
    }
    public enum ACTOR_STATE : int
    {
        DEFAULT,
        DEAD,
        /// <summary>
        /// ACTOR_STATE is 2, the count of the states above it.
        /// </summary>
        ACTOR_STATE,
    }
}
