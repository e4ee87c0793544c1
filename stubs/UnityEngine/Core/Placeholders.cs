// Stand-in for what Unity deserialises from scene, prefab and asset files. No such files ship, so where Unity would have
// read a reference from one, the engine makes a blank placeholder: a GameObject named after the field, holding a
// component of the field's type; a blank asset of the asked type. Instantiate copies objects as Unity's serialiser does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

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

		// The root objects of the scene being built: a reference to a game component that one of them holds, or to an
		// object by the root's name, is that root.
		static List<GameObject> s_sceneRoots = new List<GameObject>();

		/// <summary>Fills the still-null serialized references of a component as a scene file would have set them.</summary>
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
				if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType) && AssignedByCode(f)) continue;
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
