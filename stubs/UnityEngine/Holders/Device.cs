// Stand-in for Unity's UnityEngine.Screen, SystemInfo and GUIUtility (a fixed 540x960 Android phone; the clipboard is
// kept in memory).
namespace UnityEngine
{
	public static class Screen
	{
		internal static int s_width = 540;
		internal static int s_height = 960;

		public static int width => s_width;
		public static int height => s_height;
		public static Rect safeArea => new Rect(0f, 0f, s_width, s_height);
	}

	public static class SystemInfo
	{
		public static string operatingSystem => "Android OS 9 / API-28 (PPR1.180610.011/G960FXXU2CRLI)";
		public static string deviceModel => "samsung SM-G960F";
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = string.Empty;
	}
}
