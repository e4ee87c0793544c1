// Stand-in for Unity's engine services: Time, Application, Debug, PlayerPrefs (kept in a JSON file under
// persistentDataPath), SplashScreen, Hash128, WWW.EscapeURL and the engine's exceptions.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	/// <summary>
	/// Time, Application, Debug and PlayerPrefs here are driven by the host through internal
	/// members: Advance moves the clocks once per frame, persistentDataPath is made on first use,
	/// and PlayerPrefs reads its JSON file lazily and rewrites it after each change.
	/// </summary>
	public static class Time
	{
		static float s_sceneLoadTime;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return Host.Realtime; } }
		public static float timeSinceLevelLoad { get { return time - s_sceneLoadTime; } }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void SceneLoaded() { s_sceneLoadTime = time; }

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = s_sceneLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		internal static bool s_quit;
		static string s_dataPath;

		/// <summary>The device's data folder: LAMBDA_DATA_PATH, else a folder under the user's local data folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_dataPath == null)
				{
					s_dataPath = Environment.GetEnvironmentVariable("LAMBDA_DATA_PATH");
					if (string.IsNullOrEmpty(s_dataPath))
						s_dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "lambda-client");
					Directory.CreateDirectory(s_dataPath);
				}
				return s_dataPath;
			}
			internal set { s_dataPath = value; Directory.CreateDirectory(value); }
		}
		public static string temporaryCachePath
		{
			get { string path = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(path); return path; }
		}
		public static string dataPath { get { return Path.GetDirectoryName(Resources.Root); } }
		/// <summary>
		/// Always LinuxPlayer whatever machine runs it, where Unity reports the real platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string version { get; internal set; } = "1.00.02";
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		/// <summary>
		/// Only logs the address; Unity would open it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit()
		{
			Host.Broadcast("OnApplicationQuit");
			s_quit = true;
		}
	}

	public enum LogType { Error }

	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed: ", message); }

		/// <summary>Where log lines go; the start program may point it elsewhere or at null.</summary>
		internal static TextWriter s_out = Console.Error;

		static void Write(string prefix, object message)
		{
			TextWriter w = s_out;
			if (w == null) return;
			lock (w) w.WriteLine("[" + Time.frameCount + "] " + prefix + message);
		}
	}

	public class UnityException : Exception
	{
	}

	public sealed class PlayerPrefsException : Exception
	{
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
					s_values = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
						: new Dictionary<string, object>();
				return s_values;
			}
		}

		internal static void Forget() { s_values = null; }

		/// <summary>
		/// Each set rewrites the file at once, where Unity keeps changes in memory until Save or
		/// quit.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
	}

	[Serializable]
	public struct Hash128
	{
		public ulong u64_0;
		public ulong u64_1;
		public override string ToString() { return u64_0.ToString("x16") + u64_1.ToString("x16"); }
	}

	public class WWW
	{
		/// <summary>
		/// Uri.EscapeDataString turns a space into %20, where Unity's EscapeURL gives "+".
		/// </summary>
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}

namespace UnityEngine.Rendering
{
	public static class SplashScreen
	{
		/// <summary>
		/// Always true here; Unity gives false while the splash screen is still showing.
		/// </summary>
		public static bool isFinished { get { return true; } }
	}
}
