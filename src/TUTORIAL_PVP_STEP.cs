/*
 * PVP tutorial steps in tens; to_pvp is 0, to_mypage jumps from 30 to 50, and negative values mark
 * completion.
 */
namespace Lambda
{
    // チュートリアル実行ステップ
    public enum TUTORIAL_PVP_STEP {
        none = 0,                           // 何もしない
        to_pvp = none,
        show_explanation_image_1 = 10,
        start_pvp = 20,
        in_battle = 30,
        to_mypage = 50,

        finished_v1 = -1,
        finished_v2 = -2,
        finished_v3 = -3,
        finished_v4 = -4,
        finished_v5 = -5,
    }
}
