// Stand-in for the Unity player loop. Host is the one class here that Unity does not have: a start program or a test
// registers its scenes, runs frames, and feeds input through it. Everything else keeps Unity's names and behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>Frames per second the loop is paced at; 0 runs frames back to back with a fixed 1/60 s step.</summary>
		public static int frameRate = 60;

		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_routines = new List<Coroutine>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> s_timedDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static double s_lastFrame;

		/// <summary>The device's data folder (PlayerPrefs and the game's files); set it before the game starts.</summary>
		public static string persistentDataPath
		{
			get { return Application.persistentDataPath; }
			set { Application.persistentDataPath = value; PlayerPrefs.Forget(); }
		}

		/// <summary>Where Debug.Log lines go (standard error by default; null drops them).</summary>
		public static System.IO.TextWriter log
		{
			get { return Debug.s_out; }
			set { Debug.s_out = value; }
		}

		/// <summary>
		/// Registers the objects a scene holds: per object, its path from the scene root ("LayerSet/UICanvas"), its tag
		/// (null: untagged), the components on it and what the scene file sets (see Part).
		/// </summary>
		public static void RegisterScene(string sceneName, params Part[] objects)
		{
			SceneManager.s_registry[sceneName] = objects;
		}

		/// <summary>
		/// Registers what a prefab file holds, under the path Resources.Load asks for ("Prefabs/UI/Menu/UIMenuBase"): per
		/// object, its path from the prefab's root ("" is the root, named after the file), as RegisterScene.
		/// </summary>
		public static void RegisterPrefab(string path, params Part[] objects)
		{
			Resources.s_prefabs[path] = objects;
		}

		/// <summary>Registers an asset file other than a prefab (a material ...) under the path Resources.Load asks for.</summary>
		public static void RegisterAsset(string path, Object asset)
		{
			Resources.s_assets[path] = asset;
		}

		/// <summary>A value of Part.Set: the registered object at that path of the same scene or prefab.</summary>
		public static object Ref(string path) { return new Placeholders.ObjectRef { path = path }; }

		/// <summary>A value of Part.Set: the asset Resources.Load gives for that path (a prefab, not a live object).</summary>
		public static object Asset(string path) { return new Placeholders.AssetRef { path = path }; }

		public static void LoadFirstScene(string sceneName)
		{
			SceneManager.LoadScene(sceneName);
		}

		/// <summary>Runs the given number of frames.</summary>
		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !Application.s_quit; i++) Frame();
		}

		/// <summary>Whether the game has quit (Application.Quit).</summary>
		public static bool HasQuit { get { return Application.s_quit; } }

		/// <summary>Runs frames until the condition holds (checked after each frame) or maxFrames have run.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !Application.s_quit; i++)
			{
				Frame();
				if (condition()) return true;
			}
			return condition();
		}

		/// <summary>Destroys every object, stops every coroutine and starts time again from zero.</summary>
		public static void Reset()
		{
			foreach (GameObject go in GameObject.s_all.ToList())
				if (go && go.transform.parent == null) go.DestroyNow();
			GameObject.s_all.Clear();
			s_behaviours.Clear();
			s_routines.Clear();
			s_destroyQueue.Clear();
			s_timedDestroy.Clear();
			s_later.Clear();
			SceneManager.ResetScenes();
			Resources.Forget();
			Time.Reset();
			Input.s_Reset();
			s_release = false;
			s_path.Clear();
			s_dragged = null;
			s_dragging = false;
			s_pressed = null;
			s_key = null;
			Application.s_quit = false;
			s_lastFrame = s_clock.Elapsed.TotalSeconds;
		}

		static bool s_release;
		static float s_releaseAt;
		static KeyCode? s_key;

		/// <summary>A tap at a screen position, as the mouse gives it where there are no touches: pressed in the next frame,
		/// released in the one after, or, held, in the first frame after that many seconds of real time. As the event system
		/// does, the release clicks the click handler that the press found over what it landed on (Hit), if the release
		/// finds the same one there.</summary>
		public static void Tap(Vector2 position, float holdSeconds = 0f)
		{
			s_pressed = ClickHandler(Hit(position));
			Input.s_mousePosition = position;
			Input.s_mouseButtons[0] = Input.s_mouseButtonsDown[0] = true;
			s_release = true;
			s_releaseAt = Realtime + holdSeconds;
		}

		static EventSystems.IPointerClickHandler s_pressed;

		/// <summary>The handler a click on that object goes to: the first enabled one on it or the objects above it.</summary>
		public static EventSystems.IPointerClickHandler ClickHandler(GameObject hit)
		{
			for (Transform t = hit ? hit.transform : null; t != null; t = t.parent)
				foreach (MonoBehaviour mb in t.gameObject.GetComponents<MonoBehaviour>())
					if (mb is EventSystems.IPointerClickHandler handler && mb.enabled) return handler;
			return null;
		}

		static readonly Queue<Vector2> s_path = new Queue<Vector2>();
		static MonoBehaviour s_dragged;
		static bool s_dragging;

		/// <summary>A drag as the mouse gives it: pressed at from in the next frame, moved towards to over the given number of
		/// frames after it, and released there in the frame after the last move. The event system sends the drag's events to
		/// what the press lands on (Hit, where a shown UI object that takes drags counts as pressed) or, if that takes no
		/// drags, to its nearest parent that does, as a drag on a list's row goes to the list's ScrollRect.</summary>
		public static void Drag(Vector2 from, Vector2 to, int frames = 10)
		{
			Tap(from);
			for (int i = 1; i <= frames; i++) s_path.Enqueue(Vector2.Lerp(from, to, (float)i / frames));
			static bool Takes(MonoBehaviour mb) => mb is EventSystems.IDragHandler && mb.isActiveAndEnabled;
			MonoBehaviour under = Object.FindObjectsOfType<MonoBehaviour>().LastOrDefault(mb => Takes(mb) && Under(mb.transform, from));
			Transform t = Hit(from, under ? under.gameObject : null)?.transform;
			while (t != null && !t.GetComponents<MonoBehaviour>().Any(Takes)) t = t.parent;
			s_dragged = t?.GetComponents<MonoBehaviour>().First(Takes);
		}

		// The object's rectangle holds the point, and no canvas group above it hides it or lets rays through.
		static bool Under(Transform t, Vector2 point)
		{
			var rt = (RectTransform)t;
			Rect rect = rt.rect;
			Vector3 p = rt.position, s = rt.lossyScale;
			float x = (point.x - p.x) / s.x - rect.x, y = (point.y - p.y) / s.y - rect.y;
			if (x < 0f || x > rect.width || y < 0f || y > rect.height) return false;
			for (; t != null; t = t.parent)
				if (t.gameObject.GetComponents<CanvasGroup>().Any(g => g.alpha <= 0f || !g.blocksRaycasts)) return false;
			return true;
		}

		/// <summary>What a tap at a screen position lands on, as the event system's raycast finds it: of the active graphics
		/// that are raycast targets, and the pressed object itself, those under the point (Under), the one drawn last (on the
		/// canvas of the highest sort order, then the latest in the hierarchy). A placeholder, whose file did not ship, has no
		/// known place and takes no tap from another.</summary>
		public static GameObject Hit(Vector2 point, GameObject pressed = null)
		{
			GameObject top = null;
			(int order, int index) best = (int.MinValue, -1);
			int index = 0;
			foreach (GameObject root in GameObject.s_all.Where(go => go && go.transform.parent == null && go.activeInHierarchy).ToList())
				foreach (Transform t in Walk(root.transform))
				{
					index++;
					GameObject go = t.gameObject;
					if (!go.activeInHierarchy) continue;
					if (go != pressed && (go.m_placeholder || !go.m_components.Any(c => c is UI.Graphic g && g.enabled && g.raycastTarget))) continue;
					if (go != pressed && !Under(t, point)) continue;
					Canvas canvas = go.GetComponentsInParent<Canvas>().LastOrDefault();
					var key = (canvas != null ? canvas.sortingOrder : 0, index);
					if (key.CompareTo(best) > 0) { best = key; top = go; }
				}
			return top;
		}

		static void SendDrag(Vector2 position, bool begin, bool end)
		{
			var data = new EventSystems.PointerEventData(EventSystems.EventSystem.current) { position = position };
			if (begin) (s_dragged as EventSystems.IBeginDragHandler)?.OnBeginDrag(data);
			if (!end) (s_dragged as EventSystems.IDragHandler)?.OnDrag(data);
			else (s_dragged as EventSystems.IEndDragHandler)?.OnEndDrag(data);
		}

		/// <summary>A key pressed in the next frame and released in the one after (Escape is Android's back key).</summary>
		public static void Key(KeyCode key)
		{
			Input.s_keys.Add(key);
			s_key = key;
		}

		static void Release()
		{
			if (s_key.HasValue)
			{
				Input.s_keys.Remove(s_key.Value);
				Input.s_keysUp.Add(s_key.Value);
				s_key = null;
			}
			if (s_path.Count > 0)
			{
				Input.s_mousePosition = s_path.Dequeue();
				if (s_dragged) SendDrag(Input.s_mousePosition, !s_dragging, false);
				s_dragging = true;
				return;
			}
			if (!s_release || Realtime < s_releaseAt) return;
			if (s_dragged) SendDrag(Input.s_mousePosition, false, true);
			else if (!s_dragging && s_pressed != null && ClickHandler(Hit(Input.s_mousePosition)) == s_pressed)
				s_pressed.OnPointerClick(new EventSystems.PointerEventData(EventSystems.EventSystem.current) { position = Input.s_mousePosition });
			s_pressed = null;
			s_dragged = null;
			s_dragging = false;
			Input.s_mouseButtons[0] = false;
			Input.s_mouseButtonsUp[0] = true;
			s_release = false;
		}

		/// <summary>Work a stand-in does on the main loop at the start of each frame.</summary>
		internal static event Action frameStart;

		static readonly List<KeyValuePair<int, Action>> s_later = new List<KeyValuePair<int, Action>>();

		/// <summary>Work a stand-in answers with on the main loop at the start of the next frame.</summary>
		internal static void Later(Action action)
		{
			s_later.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
		}

		static void Frame()
		{
			Pace();
			frameStart?.Invoke();
			foreach (KeyValuePair<int, Action> item in s_later.Where(x => x.Key < Time.frameCount).ToList())
			{
				s_later.Remove(item);
				item.Value();
			}
			SceneManager.ProcessPending();
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_started || !mb || !mb.isActiveAndEnabled) continue;
				mb.m_started = true;
				if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
			}
			Each("Update");
			StepRoutines(false);
			Each("LateUpdate");
			StepRoutines(true);
			for (int i = s_timedDestroy.Count - 1; i >= 0; i--)
				if (Time.time >= s_timedDestroy[i].Value)
				{
					s_destroyQueue.Add(s_timedDestroy[i].Key);
					s_timedDestroy.RemoveAt(i);
				}
			foreach (Object o in s_destroyQueue.ToArray()) if (o) o.DestroyNow();
			s_destroyQueue.Clear();
			Input.s_EndFrame();
			Release();
		}

		static void Pace()
		{
			double now = s_clock.Elapsed.TotalSeconds;
			float dt = 1f / 60f;
			if (frameRate > 0)
			{
				double wait = s_lastFrame + 1.0 / frameRate - now;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
				now = s_clock.Elapsed.TotalSeconds;
				dt = (float)Math.Min(now - s_lastFrame, 0.1);
			}
			s_lastFrame = now;
			Time.Advance(dt);
		}

		internal static float Realtime { get { return (float)s_clock.Elapsed.TotalSeconds; } }

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb && mb.isActiveAndEnabled) Send(mb, message);
		}

		internal static void Register(MonoBehaviour mb) { s_behaviours.Add(mb); }

		internal static void Forget(Component c)
		{
			if (c is MonoBehaviour mb) s_behaviours.Remove(mb);
		}

		internal static IEnumerable<Transform> Walk(Transform root)
		{
			yield return root;
			foreach (Transform child in root.m_children.ToList())
				foreach (Transform t in Walk(child)) yield return t;
		}

		internal static List<MonoBehaviour> ActiveBehaviours(GameObject go)
		{
			return Walk(go.transform).SelectMany(t => t.gameObject.m_components).OfType<MonoBehaviour>()
				.Where(mb => mb.m_awoken && mb.isActiveAndEnabled).ToList();
		}

		internal static void Deactivated(List<MonoBehaviour> before)
		{
			foreach (MonoBehaviour mb in before)
			{
				if (mb.gameObject.activeInHierarchy) continue;
				StopCoroutines(mb);
				Send(mb, "OnDisable");
			}
		}

		internal static void DestroyAtEndOfFrame(Object o) { s_destroyQueue.Add(o); }
		internal static void DestroyLater(Object o, float when) { s_timedDestroy.Add(new KeyValuePair<Object, float>(o, when)); }

		// ---- messages -------------------------------------------------------------------------------------------

		static MethodInfo Find(Type type, string name)
		{
			lock (s_methods)
			{
				if (s_methods.TryGetValue((type, name), out MethodInfo found)) return found;
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
					if (found != null) break;
				}
				s_methods[(type, name)] = found;
				return found;
			}
		}

		internal static object Send(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null) return null;
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static object Call(MonoBehaviour mb, string name) { return Send(mb, name); }

		/// <summary>Calls a message such as OnApplicationPause(bool) on every active and enabled MonoBehaviour.</summary>
		public static void Broadcast(string message, object arg = null)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb && mb.isActiveAndEnabled) Send(mb, message, arg);
		}

		internal static IEnumerator InvokeLater(MonoBehaviour mb, string name, float delay, float repeat)
		{
			yield return new WaitForSeconds(delay);
			Send(mb, name);
			while (repeat >= 0f)
			{
				yield return new WaitForSeconds(repeat);
				Send(mb, name);
			}
		}

		// ---- coroutines -----------------------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, root = routine };
			co.stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			s_routines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutine(Coroutine co)
		{
			if (co == null) return;
			co.done = true;
			s_routines.Remove(co);
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_routines.Where(c => c.owner == owner && c.root == routine).ToList()) StopCoroutine(co);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_routines.Where(c => (object)c.owner == owner).ToList()) StopCoroutine(co);
		}

		static void StepRoutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_routines.ToArray())
				if (!co.done && Ready(co, endOfFrame)) Step(co);
			s_routines.RemoveAll(c => c.done);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object wait = co.waitFor;
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= co.frame) return false;
			switch (wait)
			{
				case WaitForSeconds w: return Time.time >= co.until;
				case CustomYieldInstruction c: return !c.keepWaiting;
				case AsyncOperation op: return IsDone(op);
				case Coroutine other: return other.done;
				default: return true;
			}
		}

		// A game subclass of AsyncOperation may hide isDone with its own property; the most derived one answers.
		static bool IsDone(AsyncOperation op)
		{
			for (Type t = op.GetType(); t != typeof(AsyncOperation); t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (p != null && p.PropertyType == typeof(bool)) return (bool)p.GetValue(op);
			}
			return op.isDone;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				co.waitFor = current;
				co.frame = Time.frameCount;
				if (current is WaitForSeconds w) co.until = Time.time + w.m_Seconds;
				return;
			}
		}
	}

	/// <summary>
	/// What a scene or prefab file holds for one object: its path, tag, layer and components, whether it starts inactive, the
	/// values and references its fields are set to, and the clicks wired to its button in the Inspector. A serialized
	/// reference that is not set refers to the registered object of the field's name in the same scene or prefab, then
	/// to one that holds the field's game type (not for a button class); else it gets a blank placeholder.
	/// </summary>
	public sealed class Part
	{
		internal readonly string path;
		internal string tag;
		internal string layer;
		internal readonly Type[] components;
		internal bool inactive;
		internal readonly List<(string field, object value)> values = new List<(string, object)>();
		internal readonly List<(string target, string method, object arg)> clicks = new List<(string, string, object)>();

		public Part(string path, params Type[] components)
		{
			this.path = path;
			this.components = components;
		}

		public static implicit operator Part((string path, string tag, Type[] components) o)
		{
			return new Part(o.path, o.components).Tag(o.tag);
		}

		public Part Tag(string tag) { this.tag = tag; return this; }

		public Part Inactive() { inactive = true; return this; }

		/// <summary>The object's layer, by its name (LayerMask.NameToLayer).</summary>
		public Part Layer(string name) { layer = name; return this; }

		/// <summary>Sets a field of one of the object's components: a plain value, Host.Ref, Host.Asset, an array of them, a
		/// data object (a serializable struct or class) given as a dictionary of its fields' values, or null for a reference
		/// the file leaves at None (it gets no placeholder); or a property of an engine component, such as the place of its
		/// RectTransform (anchoredPosition, sizeDelta) or a graphic's raycastTarget.</summary>
		public Part Set(string field, object value) { values.Add((field, value)); return this; }

		/// <summary>A click of the object's button calls this public method of a component of the object at that path.</summary>
		public Part OnClick(string target, string method, object arg = null) { clicks.Add((target, method, arg)); return this; }
	}
}
