// Stand-in for Unity's engine object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject): objects live in scenes run by the frame loop in Host.cs; messages are called by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] readonly int m_id = ++s_nextId;
		[NonSerialized] string m_name;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		public int GetInstanceID() { return m_id; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return m_id; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, false, position, rotation); }
		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, position, rotation); }

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				Object copy = (Object)Cloner.CopyObject(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = Cloner.CloneHierarchy(go, map);
			clone.name = go.name + "(Clone)";
			if (parent != null)
			{
				Vector3 pos = go.transform.position;
				Quaternion rot = go.transform.rotation;
				clone.transform.SetParentRaw(parent);
				if (worldStays)
				{
					clone.transform.position = pos;
					clone.transform.rotation = rot;
				}
			}
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			clone.Activate();
			return original is Component c ? map[c] : clone;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!obj) return;
			if (t > 0f) Host.DestroyLater(obj, Time.time + t);
			else Host.DestroyAtEndOfFrame(obj);
		}
		public static void DestroyImmediate(Object obj) { if (obj) obj.DestroyNow(); }

		internal virtual void DestroyNow() { m_destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_scene = Scene.DontDestroy;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in GameObject.s_all.ToArray())
			{
				if (!go || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
			}
			return list.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_all = new List<GameObject>();

		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_placeholder;
		internal Scene m_scene;
		Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_isAsset = asset;
			m_scene = asset ? default : SceneManager.GetActiveScene();
			m_transform = new RectTransform();
			m_transform.Attach(this);
			m_components.Add(m_transform);
			if (!asset) s_all.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || m_isAsset) return false;
				for (Transform t = m_transform; t != null; t = t.parent)
					if (!t.gameObject.m_activeSelf) return false;
				return true;
			}
		}
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Scene scene { get { return transform.root.gameObject.m_scene; } }
		public bool isStatic { get; set; }

		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			var before = Host.ActiveBehaviours(this);
			m_activeSelf = value;
			if (value) Activate();
			else Host.Deactivated(before);
		}

		// Awake and OnEnable for every component that has just become active in the hierarchy.
		internal void Activate(ICollection<MonoBehaviour> already = null)
		{
			if (!activeInHierarchy) return;
			foreach (Transform t in Host.Walk(m_transform).ToList())
			{
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.m_components.ToList())
					if (already == null || !(c is MonoBehaviour mb) || !already.Contains(mb)) c.OnBecameActive();
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			int before = m_components.Count;
			Component c = AddComponentRaw(type);
			// Components added for RequireComponent wake first, as in Unity.
			foreach (Component required in m_components.Skip(before).Where(x => x != c).ToList()) required.OnBecameActive();
			c.OnBecameActive();
			return c;
		}

		internal Component AddComponentRaw(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return m_transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			m_components.Add(c);
			foreach (object attr in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var f in attr.GetType().GetFields())
					if (f.GetValue(attr) is Type req && GetComponentRaw(req) == null && !req.IsAbstract) AddComponentRaw(req);
			return c;
		}

		internal Component GetComponentRaw(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			Component c = GetComponentRaw(type);
			if (c == null && m_placeholder) c = Placeholders.AddTo(this, type);
			return c;
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { return m_components.Where(c => c is T && !c.m_destroyed).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (Transform t in Host.Walk(m_transform))
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponentRaw(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return m_placeholder ? GetComponent<T>() : default;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Host.Walk(m_transform).Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponentRaw(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default;
		}
		public T[] GetComponentsInParent<T>()
		{
			var list = new List<T>();
			for (Transform t = m_transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in m_components.ToList())
				if (c is MonoBehaviour mb) Host.Send(mb, methodName, value);
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in s_all.ToArray())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return s_all.Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
		}

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			foreach (Transform child in m_transform.Children().ToList()) child.gameObject.DestroyNow();
			var active = Host.ActiveBehaviours(this);
			m_activeSelf = false;
			Host.Deactivated(active);
			foreach (Component c in m_components.ToList())
				if (c is MonoBehaviour mb && mb.m_awoken) Host.Send(mb, "OnDestroy");
			foreach (Component c in m_components) { c.m_destroyed = true; Host.Forget(c); }
			m_transform.SetParentRaw(null);
			base.DestroyNow();
			s_all.Remove(this);
		}
	}

	public class Component : Object
	{
		[NonSerialized] GameObject m_gameObject;

		internal void Attach(GameObject go) { m_gameObject = go; }

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject?.transform; } }
		public override string name { get { return m_gameObject?.name; } set { if (m_gameObject != null) m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public bool CompareTag(string t) { return m_gameObject.CompareTag(t); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return m_gameObject.TryGetComponent(out component); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return m_gameObject.GetComponentsInParent<T>(); }
		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }

		internal virtual void OnBecameActive() { }

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			if (this is Transform) { m_gameObject.DestroyNow(); return; }
			if (this is MonoBehaviour mb)
			{
				Host.StopCoroutines(mb);
				if (mb.isActiveAndEnabled) Host.Send(mb, "OnDisable");
				if (mb.m_awoken) Host.Send(mb, "OnDestroy");
			}
			m_gameObject.m_components.Remove(this);
			Host.Forget(this);
			base.DestroyNow();
		}
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour mb && mb.m_awoken && gameObject.activeInHierarchy)
					Host.Send(mb, value ? "OnEnable" : "OnDisable");
				else if (value) OnBecameActive();
			}
		}
		public bool isActiveAndEnabled { get { return m_enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_started;

		internal override void OnBecameActive()
		{
			if (gameObject == null || !gameObject.activeInHierarchy || m_destroyed) return;
			if (!m_awoken)
			{
				m_awoken = true;
				Host.Register(this);
				Host.Send(this, "Awake");
				if (m_destroyed || !gameObject.activeInHierarchy) return;
				if (enabled) Host.Send(this, "OnEnable");
			}
			else if (enabled) Host.Send(this, "OnEnable");
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Host.Call(this, methodName)); }
		public void StopCoroutine(Coroutine routine) { Host.StopCoroutine(routine); }
		public void StopCoroutine(IEnumerator routine) { Host.StopCoroutine(this, routine); }
		public void StopAllCoroutines() { Host.StopCoroutines(this); }

		public void Invoke(string methodName, float time) { StartCoroutine(Host.InvokeLater(this, methodName, time, -1f)); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { StartCoroutine(Host.InvokeLater(this, methodName, time, repeatRate)); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = type.Name;
			return so;
		}
	}
}
