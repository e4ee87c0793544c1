// Stand-in for Unity's JsonUtility, with Unity's rules: public and [SerializeField] fields of [Serializable] classes,
// lists and arrays, nested classes, enums as numbers; no properties, no dictionaries. Reading and writing JSON text is
// handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public static class JsonUtility
	{
		const int MaxDepth = 10;

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return Write(obj, 0).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object obj = Placeholders.New(type);
			Read(Parse(json), obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			Read(Parse(json), objectToOverwrite);
		}

		static JObject Parse(string json)
		{
			var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double };
			if (!(JToken.ReadFrom(reader) is JObject o)) throw new ArgumentException("JSON must represent an object type.");
			return o;
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			return Placeholders.Fields(type, typeof(Object)).Where(f => Supported(f.FieldType));
		}

		static bool Supported(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
			return Element(t);
		}

		static bool Element(Type t)
		{
			// decimal counts as supported here, though Unity's serializer leaves decimal fields
			// out.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray || typeof(IDictionary).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
			return !t.IsAbstract && !t.IsInterface && t.IsSerializable && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
		}

		static JObject Write(object obj, int depth)
		{
			if (obj is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
			var json = new JObject();
			foreach (FieldInfo f in Fields(obj.GetType()))
			{
				JToken value = WriteValue(f.GetValue(obj), f.FieldType, depth);
				if (value != null) json[f.Name] = value;
			}
			return json;
		}

		static JToken WriteValue(object value, Type type, int depth)
		{
			if (type == typeof(string)) return new JValue((string)value ?? "");
			if (type.IsEnum) return new JValue(System.Convert.ToInt64(value));
			if (type.IsPrimitive || type == typeof(decimal)) return new JValue(value);
			if (typeof(Object).IsAssignableFrom(type)) return new JObject { ["instanceID"] = value is Object o && o ? o.GetInstanceID() : 0 };
			if (type.IsArray || type.IsGenericType)
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var array = new JArray();
				if (value != null)
					foreach (object item in (IEnumerable)value)
					{
						JToken token = WriteValue(item, element, depth + 1);
						if (token != null) array.Add(token);
					}
				return array;
			}
			if (depth >= MaxDepth) return null;
			return Write(value ?? Placeholders.New(type), depth + 1);
		}

		static void Read(JObject json, object obj)
		{
			foreach (FieldInfo f in Fields(obj.GetType()))
				if (json.TryGetValue(f.Name, out JToken token))
					f.SetValue(obj, ReadValue(token, f.FieldType, f.GetValue(obj)));
			if (obj is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
		}

		static object ReadValue(JToken token, Type type, object current)
		{
			if (type == typeof(string))
				return token.Type == JTokenType.Null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
			if (type.IsEnum) return Enum.ToObject(type, ToNumber(token, typeof(long)));
			if (type.IsPrimitive || type == typeof(decimal)) return ToNumber(token, type);
			if (typeof(Object).IsAssignableFrom(type)) return current;
			if (type.IsArray || type.IsGenericType)
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = token is JArray a ? a.Select(t => ReadValue(t, element, null)).ToList() : new List<object>();
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
					return array;
				}
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in items) list.Add(item);
				return list;
			}
			object obj = Placeholders.New(type);
			if (token is JObject o) Read(o, obj);
			return obj;
		}

		static object ToNumber(JToken token, Type type)
		{
			if (token.Type == JTokenType.Null) return Activator.CreateInstance(type);
			if (type == typeof(bool))
				return token.Type == JTokenType.Boolean ? (bool)token : token.Type == JTokenType.Integer ? (long)token != 0 : false;
			if (token.Type == JTokenType.Boolean) return System.Convert.ChangeType((bool)token ? 1 : 0, type);
			if (token.Type == JTokenType.String)
				return double.TryParse((string)token, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)
					? System.Convert.ChangeType(d, type, CultureInfo.InvariantCulture) : Activator.CreateInstance(type);
			if (type == typeof(char)) return (char)(long)token;
			if (token.Type == JTokenType.Float && type != typeof(float) && type != typeof(double) && type != typeof(decimal))
				return System.Convert.ChangeType(Math.Truncate((double)token), type, CultureInfo.InvariantCulture);
			return token.ToObject(type);
		}
	}
}
