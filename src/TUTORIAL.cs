/*
 * Tutorial tracks numbered 0 to 8 in the order shown; NONE is 9 and FLOW_STOP is 99999999.
 */
namespace Lambda
{
    // チュートリアル実行管理
    public enum TUTORIAL {
        MAIN,
        GACHA,
        GACHA_TMP,
        STORY1,
        BLACKSMITH,
        FACILITY,
        BATTLE,
        PVP,
        MYPAGE_HERO,
        NONE,
        FLOW_STOP = 99999999
    }
}
