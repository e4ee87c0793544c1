/*
 * Blacksmith tutorial steps; show_explanation_image shares 0 with none, and negative values mark
 * completion.
 */
namespace Lambda
{
    // チュートリアル実行ステップ
    public enum TUTORIAL_BLACKSMITH_STEP {
        none = 0,                           // 何もしない
        show_explanation_image = none,

        finished_v1 = -1,
        finished_v2 = -2,
        finished_v3 = -3,
        finished_v4 = -4,
        finished_v5 = -5,
    }
}
