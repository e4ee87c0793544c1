/*
 * Tag strings for finding objects by tag; TagDebug is "Debug", unlike GameLayerName.Debug, which
 * is "Top".
 */
using UnityEngine;

namespace Lambda
{
    public static class GameTagName
    {
        public const string Player = "Player";
        public const string HUD    = "HUD";

        public const string Camera = "Camera";

        public const string Canvas = "Canvas";
        public const string Panel = "Panel";

        public const string LayerSet = "LayerSet";

        public const string FrontPlane = "FrontPlane";

        public const string MapActor = "MapActor";
		public const string Actor = "Actor";
		public const string TagDebug = "Debug";
    }
}
