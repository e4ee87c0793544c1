// Stand-in for what Unity deserialises from scene, prefab and asset files. No such files ship, so where Unity would have
// read a reference from one, the engine makes a blank placeholder: a GameObject named after the field, holding a
// component of the field's type; a blank asset of the asked type. Instantiate copies objects as Unity's serialiser does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine.UI;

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

		// The root objects of the scene being built: a reference to an object by the root's name is that root. And the
		// objects the scene or prefab registers: a reference to one by its name, or to a game component one holds, is it.
		static List<GameObject> s_sceneRoots = new List<GameObject>();
		static List<GameObject> s_registered = new List<GameObject>();
		// The fields the scene or prefab sets, to a value or to None: they get no placeholder.
		static HashSet<(object, FieldInfo)> s_set = new HashSet<(object, FieldInfo)>();

		internal sealed class ObjectRef { internal string path; }
		internal sealed class AssetRef { internal string path; }

		/// <summary>
		/// Builds what a scene or prefab file holds: the registered objects (under prefabRoot, or as new roots made by
		/// make, inactive until the end), their tags and components, the values and clicks set, then the rest of the
		/// references as placeholders; the objects registered inactive start so. Returns the roots.
		/// </summary>
		internal static List<GameObject> Build(Part[] parts, GameObject prefabRoot, Func<string, GameObject> make)
		{
			var roots = new List<GameObject>();
			if (prefabRoot != null) roots.Add(prefabRoot);
			var built = new List<(Part part, GameObject go)>();
			foreach (Part part in parts)
			{
				GameObject go = prefabRoot;
				foreach (string name in part.path.Split('/', StringSplitOptions.RemoveEmptyEntries))
				{
					GameObject parent = go;
					go = (parent == null ? roots : parent.transform.m_children.Select(t => t.gameObject)).FirstOrDefault(o => o.name == name);
					if (go != null) continue;
					go = make(name);
					if (parent != null) go.transform.SetParentRaw(parent.transform);
					else
					{
						// A scene's roots wake only once the whole scene is there.
						go.m_activeSelf = false;
						roots.Add(go);
					}
				}
				if (part.tag != null) go.tag = part.tag;
				if (part.layer != null) go.layer = LayerMask.NameToLayer(part.layer);
				foreach (Type t in part.components) go.AddComponentRaw(t);
				built.Add((part, go));
			}
			List<GameObject> outerRoots = s_sceneRoots, outerRegistered = s_registered;
			HashSet<(object, FieldInfo)> outerSet = s_set;
			s_set = new HashSet<(object, FieldInfo)>();
			s_sceneRoots = prefabRoot == null ? roots : new List<GameObject>();
			s_registered = roots.SelectMany(r => Host.Walk(r.transform)).Select(t => t.gameObject).ToList();
			foreach (var (part, go) in built)
			{
				foreach (var (field, value) in part.values) SetField(go, field, value, roots, prefabRoot);
				foreach (var (target, method, arg) in part.clicks)
				{
					GameObject at = Find(roots, prefabRoot, target);
					Component c = at?.m_components.FirstOrDefault(x => x.GetType().GetMethod(method) != null);
					if (c == null) throw new ArgumentException("No component of '" + target + "' has a method " + method);
					((Button)go.GetComponentRaw(typeof(Button))).onClick.m_PersistentCalls.Add((c, method, arg));
				}
			}
			foreach (GameObject go in s_registered)
				foreach (Component c in go.m_components.ToList())
				{
					s_made = 0;
					FillFields(c, c.gameObject, 0, new HashSet<Type> { c.GetType() });
				}
			s_sceneRoots = outerRoots;
			s_registered = outerRegistered;
			s_set = outerSet;
			if (prefabRoot == null) foreach (GameObject go in roots) go.m_activeSelf = true;
			foreach (var (part, go) in built) if (part.inactive) go.m_activeSelf = false;
			return roots;
		}

		static GameObject Find(List<GameObject> roots, GameObject prefabRoot, string path)
		{
			GameObject go = prefabRoot;
			foreach (string name in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				go = (go == null ? roots : go.transform.m_children.Select(t => t.gameObject)).FirstOrDefault(o => o.name == name);
				if (go == null) return null;
			}
			return go;
		}

		static void SetField(GameObject go, string name, object value, List<GameObject> roots, GameObject prefabRoot)
		{
			foreach (Component c in go.m_components)
			{
				FieldInfo f = Fields(c.GetType(), null).FirstOrDefault(x => x.Name == name);
				if (f == null) continue;
				f.SetValue(c, Value(value, f.FieldType, roots, prefabRoot));
				s_set.Add((c, f));
				return;
			}
			// The engine's components keep what a file sets in properties (a RectTransform's anchoredPosition, sizeDelta).
			foreach (Component c in go.m_components.Where(x => x.GetType().Assembly == typeof(Object).Assembly))
			{
				PropertyInfo p = c.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
				if (p == null || !p.CanWrite) continue;
				p.SetValue(c, Value(value, p.PropertyType, roots, prefabRoot));
				return;
			}
			throw new ArgumentException("No component of '" + go.name + "' has a field " + name);
		}

		static object Value(object value, Type type, List<GameObject> roots, GameObject prefabRoot)
		{
			switch (value)
			{
				case ObjectRef r:
					GameObject go = Find(roots, prefabRoot, r.path) ?? throw new ArgumentException("Nothing registered at " + r.path);
					return type == typeof(GameObject) ? go : (object)On(go, type);
				case AssetRef a:
					Object asset = Resources.Load(a.path, type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type);
					return asset is GameObject prefab && typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : asset;
				case Array items when type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>):
					Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
					Array array = Array.CreateInstance(element, items.Length);
					for (int i = 0; i < items.Length; i++) array.SetValue(Value(items.GetValue(i), element, roots, prefabRoot), i);
					return type.IsArray ? array : Activator.CreateInstance(type, array);
				case IDictionary<string, object> fields when !typeof(Object).IsAssignableFrom(type):
					object data = New(type);
					foreach (var field in fields)
					{
						FieldInfo f = Fields(type, null).First(x => x.Name == field.Key);
						f.SetValue(data, Value(field.Value, f.FieldType, roots, prefabRoot));
					}
					return data;
				case null: return null;
			}
			if (type.IsEnum) return Enum.ToObject(type, value);
			return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
		}

		/// <summary>The component of that type on a registered object: added and filled if the object was listed without it.</summary>
		static Component On(GameObject go, Type type)
		{
			Component c = go.GetComponentRaw(type);
			if (c != null || type.IsAbstract) return c;
			c = go.AddComponentRaw(type);
			FillFields(c, go, 1, new HashSet<Type> { type });
			return c;
		}

		/// <summary>The registered object of a field's name: first under the field's own object, then anywhere.</summary>
		static GameObject Registered(GameObject owner, string name)
		{
			if (owner == null) return null;
			return s_registered.FirstOrDefault(go => go.name == name && go != owner && IsUnder(go, owner))
				?? s_registered.FirstOrDefault(go => go.name == name && go != owner);
		}

		static bool IsUnder(GameObject go, GameObject owner)
		{
			for (Transform t = go.transform.parent; t != null; t = t.parent)
				if (t.gameObject == owner) return true;
			return false;
		}

		static void FillFields(object target, GameObject owner, int depth, HashSet<Type> path)
		{
			if (target is Object && !(target is MonoBehaviour)) return;
			foreach (FieldInfo f in Fields(target.GetType(), typeof(MonoBehaviour)))
			{
				if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
				if (f.GetValue(target) != null || s_set.Contains((target, f)) || typeof(Object).IsAssignableFrom(f.FieldType) && AssignedByCode(f)) continue;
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
			GameObject named = Registered(owner, name);
			if (type == typeof(GameObject))
				return named ?? s_sceneRoots.FirstOrDefault(r => Plain(r.name) == Plain(name)) ?? Child(owner, name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (named != null) return type == typeof(Transform) || type == typeof(RectTransform) ? named.transform : On(named, type);
				// A control (a game's button class) is referred to by its name only: a scene holds many.
				Component root = type.Assembly == typeof(Object).Assembly || typeof(Selectable).IsAssignableFrom(type) ? null
					: s_registered.SelectMany(r => r.m_components).FirstOrDefault(type.IsInstanceOfType);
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

		static readonly Dictionary<Assembly, HashSet<FieldInfo>> s_assigned = new Dictionary<Assembly, HashSet<FieldInfo>>();
		static Dictionary<short, OpCode> s_opCodes;

		/// <summary>
		/// A reference the game's code sets itself outside its constructors (directly, or through a property setter that
		/// the code calls) is the script's run-time state, which a scene leaves empty: it gets no placeholder. Read from
		/// the stfld and call instructions of the assembly's method bodies.
		/// </summary>
		static bool AssignedByCode(FieldInfo field)
		{
			Assembly assembly = field.DeclaringType.Assembly;
			lock (s_assigned)
			{
				if (!s_assigned.TryGetValue(assembly, out HashSet<FieldInfo> assigned))
					s_assigned[assembly] = assigned = StoredFields(assembly);
				return assigned.Contains(field);
			}
		}

		static HashSet<FieldInfo> StoredFields(Assembly assembly)
		{
			s_opCodes ??= typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
				.Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);
			var stored = new HashSet<FieldInfo>();
			var bySetter = new Dictionary<MethodBase, List<FieldInfo>>();
			var calledSetters = new HashSet<MethodBase>();
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (Type type in assembly.GetTypes())
				foreach (MethodInfo method in type.GetMethods(all))
				{
					bool setter = method.IsSpecialName && method.Name.StartsWith("set_");
					byte[] il = method.GetMethodBody()?.GetILAsByteArray();
					for (int i = 0; il != null && i < il.Length;)
					{
						short value = il[i] == 0xFE && i + 1 < il.Length ? (short)(0xFE00 | il[i + 1]) : il[i];
						if (!s_opCodes.TryGetValue(value, out OpCode op)) break;
						i += op.Size;
						try
						{
							if (op == OpCodes.Stfld && setter)
								(bySetter.TryGetValue(method, out var list) ? list : bySetter[method] = new List<FieldInfo>())
									.Add(method.Module.ResolveField(BitConverter.ToInt32(il, i)));
							else if (op == OpCodes.Stfld) stored.Add(method.Module.ResolveField(BitConverter.ToInt32(il, i)));
							else if (op == OpCodes.Call || op == OpCodes.Callvirt)
							{
								MethodBase called = method.Module.ResolveMethod(BitConverter.ToInt32(il, i));
								if (called.IsSpecialName && called.Name.StartsWith("set_")) calledSetters.Add(called);
							}
						}
						catch (ArgumentException) { }
						i += OperandSize(op, il, i);
					}
				}
			foreach (var pair in bySetter)
				if (calledSetters.Contains(pair.Key)) stored.UnionWith(pair.Value);
			return stored;
		}

		static int OperandSize(OpCode op, byte[] il, int at)
		{
			switch (op.OperandType)
			{
				case OperandType.InlineNone: return 0;
				case OperandType.ShortInlineBrTarget: case OperandType.ShortInlineI: case OperandType.ShortInlineVar: return 1;
				case OperandType.InlineVar: return 2;
				case OperandType.InlineI8: case OperandType.InlineR: return 8;
				case OperandType.InlineSwitch: return 4 + 4 * BitConverter.ToInt32(il, at);
				default: return 4;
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

		/// <summary>
		/// The component a placeholder object answers GetComponent with: added and filled as a prefab would hold it. A prefab
		/// named after a component class that is the asked type or derives from it holds that class (a UI prefix on the
		/// prefab's name, as in UISellItemIcon for SellItemIcon, may stand before the class name).
		/// </summary>
		internal static Component AddTo(GameObject go, Type type)
		{
			type = Named(go.name.Replace("(Clone)", ""), type) ?? type;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters) return null;
			var before = Host.ActiveBehaviours(go);
			Component c = go.AddComponentRaw(type);
			s_made = 0;
			FillFields(c, go, 1, new HashSet<Type> { type });
			if (!go.m_isAsset) go.Activate(before);
			return c;
		}

		static readonly Dictionary<string, Type[]> s_typesByName = new Dictionary<string, Type[]>();

		static Type Named(string name, Type baseType)
		{
			lock (s_typesByName)
			{
				if (!s_typesByName.TryGetValue(name, out Type[] types))
					s_typesByName[name] = types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
						.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
						.Where(t => (t.Name == name || "UI" + t.Name == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
						.OrderBy(t => t.Name == name ? 0 : 1).ToArray();
				return types.FirstOrDefault(baseType.IsAssignableFrom);
			}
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
			// A game's serializable struct may hold references: it is copied below as a class is.
			if (type.IsValueType && (!type.IsSerializable || type.IsPrimitive || type.IsEnum || type.Assembly == typeof(Object).Assembly)) return value;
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
			// Runtime listeners of engine events are not serialised: the copy starts with none, and the Inspector's calls.
			if (IsEvent(type))
			{
				object copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
				if (copy is Events.UnityEventBase e)
					e.m_PersistentCalls = ((Events.UnityEventBase)value).m_PersistentCalls
						.Select(c => ((Object)Convert(c.target, map, engineField, depth), c.method, c.arg)).ToList();
				return copy;
			}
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
