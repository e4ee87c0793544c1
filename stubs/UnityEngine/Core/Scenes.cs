// Stand-in for Unity's UnityEngine.SceneManagement. There are no scene files: the start program registers, per scene
// name, the root objects the scene holds (Host.RegisterScene), and loading a scene builds them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scene loads are queued and carried out by ProcessPending, which first destroys every loaded
	/// scene's roots for Single mode, then builds the new scene's roots from the registered parts,
	/// activates them and raises sceneLoaded. Scene equality rests only on the handle, so two loads
	/// of one name give unequal scenes.
	/// </summary>
	public enum LoadSceneMode { Single, Additive }

	public struct Scene : IEquatable<Scene>
	{
		internal static readonly Scene DontDestroy = new Scene(-1, "DontDestroyOnLoad");
		static int s_nextHandle;

		readonly int m_handle;
		readonly string m_name;

		internal Scene(int handle, string name) { m_handle = handle; m_name = name; }
		internal static Scene Create(string name) { return new Scene(++s_nextHandle, name); }

		public string name { get { return m_name; } }
		public int handle { get { return m_handle; } }
		public int buildIndex { get { return SceneManager.s_registry.Keys.ToList().IndexOf(m_name); } }
		public bool isLoaded { get { return SceneManager.s_loaded.Contains(this); } }
		public bool IsValid() { return m_handle != 0; }
		public int rootCount { get { return GetRootGameObjects().Length; } }

		public GameObject[] GetRootGameObjects()
		{
			Scene self = this;
			return GameObject.s_all.Where(go => go && go.transform.parent == null && go.m_scene == self).ToArray();
		}

		public bool Equals(Scene other) { return m_handle == other.m_handle; }
		public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
		public override int GetHashCode() { return m_handle; }
		public static bool operator ==(Scene a, Scene b) { return a.m_handle == b.m_handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_handle != b.m_handle; }
	}

	public static class SceneManager
	{
		internal static readonly Dictionary<string, Part[]> s_registry = new Dictionary<string, Part[]>();
		internal static readonly List<Scene> s_loaded = new List<Scene>();
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_pending = new List<(string, LoadSceneMode, AsyncOperation)>();
		static Scene s_active;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;

		public static int sceneCount { get { return s_loaded.Count; } }
		public static Scene GetActiveScene() { return s_active; }
		public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; s_active = scene; return true; }
		public static Scene GetSceneAt(int index) { return s_loaded[index]; }
		public static Scene GetSceneByName(string name) { return s_loaded.FirstOrDefault(s => s.name == name); }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!s_registry.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			var op = new AsyncOperation();
			s_pending.Add((sceneName, mode, op));
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		/// <summary>
		/// The unload happens at once and returns an operation that is already done, where Unity's
		/// unload runs over later frames.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			var op = new AsyncOperation();
			if (!scene.isLoaded) return null;
			foreach (GameObject go in scene.GetRootGameObjects()) go.DestroyNow();
			s_loaded.Remove(scene);
			if (s_active == scene) s_active = s_loaded.FirstOrDefault();
			sceneUnloaded?.Invoke(scene);
			op.SetDone();
			return op;
		}

		internal static void ResetScenes()
		{
			s_loaded.Clear();
			s_pending.Clear();
			s_active = default;
		}

		// Scene loads asked for during a frame take place at the start of the next one, as in Unity.
		internal static void ProcessPending()
		{
			while (s_pending.Count > 0)
			{
				var (name, mode, op) = s_pending[0];
				s_pending.RemoveAt(0);
				if (mode == LoadSceneMode.Single)
				{
					foreach (Scene old in s_loaded.ToList())
					{
						foreach (GameObject go in old.GetRootGameObjects()) go.DestroyNow();
						sceneUnloaded?.Invoke(old);
					}
					s_loaded.Clear();
				}
				Scene scene = Scene.Create(name);
				s_loaded.Add(scene);
				if (mode == LoadSceneMode.Single || !s_active.IsValid()) s_active = scene;
				Time.SceneLoaded();
				List<GameObject> roots = Placeholders.Build(s_registry[name], null, n => new GameObject(n) { m_scene = scene });
				foreach (GameObject go in roots) go.Activate();
				op.SetDone();
				sceneLoaded?.Invoke(scene, mode);
			}
		}
	}
}
