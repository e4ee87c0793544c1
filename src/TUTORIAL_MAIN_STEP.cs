/*
 * Main tutorial progress by stage: hundreds give the stage, such as prologue 1 at 100, name entry
 * at 200, prologue 2 at 300, and later tutorials at 400 to 600; tens give the sub-step within a
 * stage, and negative values mark completion.
 */
namespace Lambda
{
    // チュートリアル実行ステップ
    public enum TUTORIAL_MAIN_STEP
    {
        none = 0,                   // 何もしない

        prologue_1_pre_finished = 100,      // これまでの戦闘が終わったのでとりあえずマップ
        prologue_1_battle_finished = 110,   // といえば伊那御館よねと
        nameentry_finished = 200,
        prologue_2_pre_finished = 300,
        prologue_2_battle_finished = 310,
        prologue_2_post_finished = 320,

        gacha_tutorial_finished = 400,
        story_tutorial_finished = 500,
        pvp_tutorial_finished = 600,

        finished_v1 = -1,
        finished_v2 = -2,
        finished_v3 = -3,
        finished_v4 = -4,
        finished_v5 = -5,
    }
}
