/*
 * Places where a banner can appear; NONE is -1, so the valid places start at 0.
 */
namespace Lambda
{
    public enum BANNER_PLACE
    {
        NONE = -1,
        MYPAGE = 0,
        MAP = 1,
    }
}
