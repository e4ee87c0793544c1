// Stand-in for Unity's UnityEngine.Input, LocationService, LocationInfo and LocationServiceStatus (no input unless the
// Host feeds it through the internal s_* members; the location service has a fix only where LAMBDA_DEVICE_LOCATION,
// "latitude,longitude", gives the device one).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Input reports only what the host writes into its internal fields, and s_EndFrame clears the
	/// per-frame button and key flags.
	/// </summary>
	public enum LocationServiceStatus
	{
		Stopped = 0,
		Initializing = 1,
		Running = 2,
		Failed = 3
	}

	public struct LocationInfo
	{
		internal LocationInfo(float latitude, float longitude)
		{
			this.latitude = latitude;
			this.longitude = longitude;
		}

		public float latitude { get; }
		public float longitude { get; }
	}

	public class LocationService
	{
		private LocationServiceStatus m_status = LocationServiceStatus.Stopped;
		private readonly LocationInfo? m_fix;

		internal LocationService()
		{
			string[] parts = (System.Environment.GetEnvironmentVariable("LAMBDA_DEVICE_LOCATION") ?? "").Split(',');
			if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float latitude)
				&& float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float longitude))
			{
				m_fix = new LocationInfo(latitude, longitude);
			}
		}

		/// <summary>
		/// Here enabled only when LAMBDA_DEVICE_LOCATION holds two numbers, such as "52.5,13.4";
		/// otherwise Start fails.
		/// </summary>
		public bool isEnabledByUser => m_fix.HasValue;

		public LocationServiceStatus status => m_status;

		public LocationInfo lastData => m_status == LocationServiceStatus.Running ? m_fix.Value : default;

		public void Start(float desiredAccuracyInMeters = 10f, float updateDistanceInMeters = 10f)
		{
			// Goes straight to Running or Failed, skipping the Initializing state Unity passes
			// through first.
			m_status = m_fix.HasValue ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
		}

		public void Stop()
		{
			m_status = LocationServiceStatus.Stopped;
		}
	}

	public static class Input
	{
		internal static readonly List<Touch> s_touches = new List<Touch>();
		internal static Vector3 s_mousePosition;
		internal static readonly bool[] s_mouseButtons = new bool[3];
		internal static readonly bool[] s_mouseButtonsDown = new bool[3];
		internal static readonly bool[] s_mouseButtonsUp = new bool[3];
		internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
		internal static LocationService s_location = new LocationService();

		public static bool multiTouchEnabled { get; set; } = true;

		public static int touchCount => s_touches.Count;

		public static Touch[] touches => s_touches.ToArray();

		public static Vector3 mousePosition => s_mousePosition;

		public static LocationService location => s_location;

		public static Touch GetTouch(int index) => s_touches[index];

		public static bool GetMouseButton(int button) => IsSet(s_mouseButtons, button);

		public static bool GetMouseButtonDown(int button) => IsSet(s_mouseButtonsDown, button);

		public static bool GetMouseButtonUp(int button) => IsSet(s_mouseButtonsUp, button);

		public static bool GetKey(KeyCode key) => s_keys.Contains(key);

		public static bool GetKeyUp(KeyCode key) => s_keysUp.Contains(key);

		public static void ResetInputAxes()
		{
			s_EndFrame();
			System.Array.Clear(s_mouseButtons, 0, s_mouseButtons.Length);
			s_keys.Clear();
		}

		internal static void s_EndFrame()
		{
			System.Array.Clear(s_mouseButtonsDown, 0, s_mouseButtonsDown.Length);
			System.Array.Clear(s_mouseButtonsUp, 0, s_mouseButtonsUp.Length);
			s_keysUp.Clear();
		}

		internal static void s_Reset()
		{
			ResetInputAxes();
			s_touches.Clear();
			s_mousePosition = Vector3.zero;
			multiTouchEnabled = true;
			s_location = new LocationService();
		}

		private static bool IsSet(bool[] flags, int button) => button >= 0 && button < flags.Length && flags[button];
	}
}
