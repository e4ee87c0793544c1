/*
 * Five elemental attributes numbered 1 to 5 after NONE; ACTOR_ATTRIBUTE_NUM is 6, the count
 * including NONE.
 */
namespace Lambda
{
    public enum ATTRIBUTE
    {
        NONE = 0,
        FIRE,
        COLD,
        WIND,
        LIGHT,
        DARK,
        ACTOR_ATTRIBUTE_NUM,
    }
}
