/*
 * Gacha tutorial steps in order, going up by ten from 0 to 90, so each step's value is larger than
 * the one before. Values of zero or more are in progress, and negative values from -1 to -5 mark
 * completion.
 */
namespace Lambda
{
    // チュートリアル実行ステップ
    public enum TUTORIAL_GACHA_STEP {
        none = 0,                           // 何もしない
        /// <summary>
        /// to_map shares value 0 with none, so a stored 0 reads back as either name.
        /// </summary>
        to_map = none,                      // マップに戻す
        show_explanation_image_1 = 10,      // ガチャ説明画像３枚表示
        tap_gacha = 20,                     // ガチャタブ押して開く
        start_10ren = 30,                   // 10連ガチャ
        show_explanation_image_2 = 40,      // 名武将ガチャ説明画像表示
        tap_search = 50,                    // 名武将検索画面起動
        show_explanation_image_3 = 60,      // 検索画面解説
        confirm_search = 70,                // 一番上に表示する実行
        show_explanation_image_4 = 80,      // 検索後、リストの解説画像表示
        to_scenario = 90,                   // ガチャ完了案内終わったらシナリオへ

        /// <summary>
        /// Finished values are negative and cannot clash with a step.
        /// </summary>
        finished_v1 = -1,
        finished_v2 = -2,
        finished_v3 = -3,
        finished_v4 = -4,
        finished_v5 = -5,
    }
}
