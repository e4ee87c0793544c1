/*
 * First story tutorial steps in tens from chapter select at 0 to returning to my page at 60, with
 * negative values marking completion.
 */
namespace Lambda
{
    // チュートリアル実行ステップ
    public enum TUTORIAL_STORY1_STEP {
        none = 0,                           // 何もしない
        select_chap1 = none,
        select_story1 = 10,
        select_episode1 = 20,
        show_explanation_image = 30,
        start_battle = 40,
        in_battle = 50,
        to_mypage = 60,

        finished_v1 = -1,
        finished_v2 = -2,
        finished_v3 = -3,
        finished_v4 = -4,
        finished_v5 = -5,
    }
}
