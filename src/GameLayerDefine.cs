/*
 * Holds the string names and numeric order of the draw layers, plus the names of the canvases and
 * panels placed on them. GameLayerName gives each layer a name, and its GameLayer enum numbers
 * them 0 to 6 from back to front. GameParentName lists one canvas and one panel per layer set
 * member, six of each.
 */
namespace Lambda
{
    public static class GameLayerName
    {
        public const string BGCanvas = "BGCanvas";
        public const string Default = "Default";
        public const string Field = "Field";
        public const string HUD = "HUD";
        public const string UI = "UI";
        public const string UIFront = "UIFront";
        public const string Front = "Front";
        /// <summary>
        /// Debug and Top hold the same string "Top", so a lookup by either constant finds the same
        /// layer.
        /// </summary>
        public const string Debug = "Top";
        public const string Top = "Top";

        // 階層ナンバー
        public enum GameLayer : int
        {
            /// <summary>
            /// Higher values are drawn further forward, and Debug at 6 is the last.
            /// </summary>
            Default = 0,    // デフォルト
            Field   = 1,    // フィールド・キャラ
            HUD     = 2,    // HUD・エフェクト
            UI      = 3,    // UI
            UIFront = 4,    // 各UIの前面に付ける
            Front   = 5,    // 画面演出とか
            Debug   = 6,    // 不明
        }

    }

    public static class GameParentName
    {
        /// <summary>
        /// Matches the six canvas names below (Def, HUD, UI, UIFront, Front, Top) and the six panel
        /// names after them; add a name and this count must rise with it.
        /// </summary>
        public const int LayerSetCanvasCount = 6;
        public const string DefCanvas = "DefCanvas";
        public const string HUDCanvas = "HUDCanvas";
        public const string UICanvas = "UICanvas";
        public const string UIFrontCanvas = "UIFrontCanvas";
        public const string FrontCanvas = "FrontCanvas";
        public const string TopCanvas = "TopCanvas";

        public const string DefPanel = "DefPanel";
        public const string HUDPanel = "HUDPanel";
        public const string UIPanel = "UIPanel";
        public const string UIFrontPanel = "UIFrontPanel";
        public const string FrontPanel = "FrontPanel";
        public const string TopPanel = "TopPanel";

		/// <summary>
		/// FrontPlane stands apart from the canvas and panel sets and has the same string as
		/// GameTagName.FrontPlane.
		/// </summary>
		public const string FrontPlane = "FrontPlane";
	}
}
