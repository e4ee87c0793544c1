/*
 * Battle tutorial steps: steps in progress are zero or more, with step_f at 99, and finished
 * markers are negative.
 */
namespace Lambda
{
    // チュートリアル実行ステップ
    public enum TUTORIAL_BATTLE_STEP
    {
        step_1 = 0,
        step_2 = 1,
        step_f = 99,   // フローストップ中

        finished_v1 = -1,
        finished_v2 = -2,
        finished_v3 = -3,
        finished_v4 = -4,
        finished_v5 = -5,
    }
}
