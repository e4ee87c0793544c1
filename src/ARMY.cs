/*
 * Reuses the ACTOR codes, so ALLY equals PLAYER (1), ENEMY equals BUILDING (2) and NONE is 0;
 * casting between the two enums keeps meaning.
 */
namespace Lambda {
    public enum ARMY {
        NONE = ACTOR.NONE,
        ALLY = ACTOR.PLAYER,
        ENEMY = ACTOR.BUILDING,
    }
}
