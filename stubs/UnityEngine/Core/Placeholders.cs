// Stand-in for what Unity deserialises from scene, prefab and asset files. No such files ship, so where Unity would have
// read a reference from one, the engine makes a blank placeholder: a GameObject named after the field, holding a
// component of the field's type; a blank asset of the asked type. Instantiate copies objects as Unity's serialiser does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Placeholders
	{
		const int MaxDepth = 4;
		const int Budget = 400;
		static int s_made;

		internal static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
			if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
			return f.IsPublic || f.IsDefined(typeof(SerializeField));
		}

		internal static IEnumerable<FieldInfo> Fields(Type type, Type stopAt)
		{
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
				list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(Serialized));
			return list;
		}

		/// <summary>Fills the still-null serialized references of a component as a scene file would have set them.</summary>
		// The root objects of the scene being built: a reference to a game component that one of them holds, or to an
		// object by the root's name, is that root.
		static List<GameObject> s_sceneRoots = new List<GameObject>();

		internal static void Fill(Component c, List<GameObject> sceneRoots)
		{
			s_made = 0;
			s_sceneRoots = sceneRoots;
			FillFields(c, c.gameObject, 0, new HashSet<Type> { c.GetType() });
			s_sceneRoots = new List<GameObject>();
		}

		static void FillFields(object target, GameObject owner, int depth, HashSet<Type> path)
		{
			if (target is Object && !(target is MonoBehaviour)) return;
			foreach (FieldInfo f in Fields(target.GetType(), typeof(MonoBehaviour)))
			{
				if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
				if (f.GetValue(target) != null) continue;
				object value = Make(f.FieldType, f.Name, owner, depth, path);
				if (value != null) f.SetValue(target, value);
			}
		}

		static object Make(Type type, string name, GameObject owner, int depth, HashSet<Type> path)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters) return null;
			if (type == typeof(GameObject))
				return s_sceneRoots.FirstOrDefault(r => Plain(r.name) == Plain(name)) ?? Child(owner, name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				Component root = type.Assembly == typeof(Object).Assembly ? null
					: s_sceneRoots.SelectMany(r => r.m_components).FirstOrDefault(type.IsInstanceOfType);
				if (root != null) return root;
				if (depth >= MaxDepth || path.Contains(type) || s_made >= Budget) return null;
				GameObject go = Child(owner, name);
				if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
				Component c = go.AddComponentRaw(type);
				path.Add(type);
				FillFields(c, go, depth + 1, path);
				path.Remove(type);
				return c;
			}
			if (typeof(Object).IsAssignableFrom(type)) return Asset(type, name);
			if (type.IsClass && type.Assembly == typeof(Object).Assembly && type.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(type);
			if (type.IsClass && type.IsSerializable && type.Assembly != typeof(Object).Assembly && !typeof(Delegate).IsAssignableFrom(type)
				&& depth < MaxDepth && !path.Contains(type))
			{
				object obj = New(type);
				path.Add(type);
				FillFields(obj, owner, depth + 1, path);
				path.Remove(type);
				return obj;
			}
			return null;
		}

		/// <summary>
		/// What Unity's serializer gives the serialized fields of a script added at run time, before its Awake: empty
		/// strings, arrays and lists, and an instance of each serializable class; references to engine objects stay null.
		/// </summary>
		internal static void Defaults(object target, int depth)
		{
			foreach (FieldInfo f in Fields(target.GetType(), typeof(MonoBehaviour)))
			{
				if (f.DeclaringType.Assembly == typeof(Object).Assembly || f.GetValue(target) != null) continue;
				Type type = f.FieldType;
				if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)) continue;
				if (type == typeof(string) || type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
					f.SetValue(target, Make(type, f.Name, null, depth, null));
				else if (type.IsClass && type.IsSerializable && !type.IsAbstract && depth < MaxDepth)
				{
					object value = New(type);
					Defaults(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}

		/// <summary>As Unity's serializer makes a data object: its parameterless constructor where it has one, else none runs.</summary>
		internal static object New(Type type)
		{
			return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		// A field named m_map_footer refers to the root UIMapFooter.
		static string Plain(string name)
		{
			string plain = name.ToLowerInvariant().Replace("m_", "").Replace("_", "");
			return plain.StartsWith("ui") ? plain.Substring(2) : plain;
		}

		/// <summary>A blank child standing in for one that a prefab or scene would have held.</summary>
		internal static GameObject Child(GameObject parent, string name)
		{
			s_made++;
			var go = new GameObject(name, parent.m_isAsset) { m_placeholder = true };
			go.transform.SetParentRaw(parent.transform);
			return go;
		}

		/// <summary>The component a placeholder object answers GetComponent with: added and filled as a prefab would hold it.</summary>
		internal static Component AddTo(GameObject go, Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters) return null;
			var before = Host.ActiveBehaviours(go);
			Component c = go.AddComponentRaw(type);
			s_made = 0;
			FillFields(c, go, 1, new HashSet<Type> { type });
			if (!go.m_isAsset) go.Activate(before);
			return c;
		}

		/// <summary>A blank asset of the asked type; a GameObject or component asks for a placeholder prefab.</summary>
		internal static Object Asset(Type type, string name)
		{
			if (type == typeof(Object) || type == typeof(GameObject)) return new GameObject(name, true) { m_placeholder = true };
			if (typeof(Component).IsAssignableFrom(type))
			{
				var prefab = new GameObject(name, true) { m_placeholder = true };
				return prefab.GetComponent(type);
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
				? ScriptableObject.CreateInstance(type)
				: type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? (Object)Activator.CreateInstance(type, true) : null;
			if (asset != null) asset.name = name;
			return asset;
		}
	}

	internal static class Cloner
	{
		internal static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
		{
			var pairs = new List<(Component from, Component to)>();
			GameObject root = CreateCopy(src, null, map, pairs);
			foreach (var (from, to) in pairs) CopyFields(from, to, map);
			return root;
		}

		static GameObject CreateCopy(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name)
			{
				m_activeSelf = src.m_activeSelf,
				m_placeholder = src.m_placeholder,
				tag = src.tag,
				layer = src.layer,
			};
			go.transform.SetParentRaw(parent);
			map[src] = go;
			map[src.transform] = go.transform;
			pairs.Add((src.transform, go.transform));
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(go);
				go.m_components.Add(copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (Transform child in src.transform.m_children) CreateCopy(child.gameObject, go.transform, map, pairs);
			return go;
		}

		internal static object CopyObject(object src, Dictionary<Object, Object> map)
		{
			object copy = Activator.CreateInstance(src.GetType(), true);
			CopyFields(src, copy, map ?? new Dictionary<Object, Object>());
			return copy;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Placeholders.Fields(src.GetType(), null))
				f.SetValue(dst, Convert(f.GetValue(src), map, f.DeclaringType.Assembly == typeof(Object).Assembly, 0));
		}

		static object Convert(object value, Dictionary<Object, Object> map, bool engineField, int depth)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _: return value;
				case Delegate _: return null;
			}
			Type type = value.GetType();
			if (type.IsValueType) return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Convert(array.GetValue(i), map, engineField, depth), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(Convert(item, map, engineField, depth));
				return list;
			}
			// Runtime listeners of engine events are not serialised: the copy starts with none.
			if (IsEvent(type)) return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
			if ((type.IsSerializable || type.Assembly == typeof(Object).Assembly) && depth < 8)
			{
				object copy = Placeholders.New(type);
				foreach (FieldInfo f in Placeholders.Fields(type, null))
					f.SetValue(copy, Convert(f.GetValue(value), map, engineField, depth + 1));
				return copy;
			}
			return engineField ? value : null;
		}

		static bool IsEvent(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
				if (t.Namespace == "UnityEngine.Events") return true;
			return false;
		}
	}
}
