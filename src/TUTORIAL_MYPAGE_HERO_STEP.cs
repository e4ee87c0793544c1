/*
 * My page and hero tutorial steps in tens; show_mypage_explanation_image shares 0 with none, and
 * negative values mark completion.
 */
namespace Lambda
{
    // チュートリアル実行ステップ
    public enum TUTORIAL_MYPAGE_HERO_STEP {
        none = 0,                           // 何もしない
        show_mypage_explanation_image = none,
        to_hero = 10,
        show_hero_explanation_image = 20,

        finished_v1 = -1,
        finished_v2 = -2,
        finished_v3 = -3,
        finished_v4 = -4,
        finished_v5 = -5,
    }
}
