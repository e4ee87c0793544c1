/*
 * Unity scene names used to load screens, with StartScene set to Title.
 */
using UnityEngine;

namespace Lambda
{
    public static class SceneName
    {
        public const string DebugMenu = "DebugMenu";
        public const string Logo = "Logo";
        public const string Title = "Title";
        public const string TutorialHub = "TutorialHub";
        public const string Download = "Download";
        /// <summary>
        /// MyPage and MapMain are both "MyPageMap", so they load the same scene.
        /// </summary>
        public const string MyPage = "MyPageMap";
        public const string MapMain = "MyPageMap";
        public const string BattleMain = "BattleMain";
        public const string Adventure = "Adventure";
        public const string NetWorkRoomSelect = "NetWorkRoomSelect";
        /// <summary>
        /// The constant's name differs from its scene string "NetBattle"; the string is what must
        /// match the scene.
        /// </summary>
        public const string NetWorkBattle = "NetBattle";

        public const string Front = "Front";

        //初回起動時
        public const string StartScene = Title;
    }

}
