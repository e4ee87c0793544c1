/*
 * Turns game data into JSON-like text and into separated lists. SerializeToJson walks a
 * string-keyed dictionary and passes each value to GetDataString. GetDataString picks a format by
 * runtime type and recurses through SerializeArray and SerializeDictionary for lists and maps.
 * Anything it does not recognise, such as Unity structs or custom classes, goes to Unity's
 * JsonUtility.ToJson. The GetArrayString overloads and GetVectorArrayString separately join array
 * elements with a separator, and every method builds its text in a local StringBuilder.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using System.Collections.Generic;

namespace Lambda
{
	public class SerializeUtil
	{
		public SerializeUtil () {}

        /// <summary>
        /// Keys are appended as raw text with a colon, and values are formatted by GetDataString.
        /// For {"a":1,"b":true} the builder reaches "{a:1,b:true,", and the trailing comma is then
        /// removed before the closing brace, giving "{a:1,b:true}".
        /// </summary>
        public static string SerializeToJson( Dictionary<string, object> datas )
        {
            // Null and empty input both return "{ }" with a space. Returning here also keeps the
            // comma removal below from cutting off the opening brace.
            if (datas == null || datas.Count == 0)
            {
                return "{ }";
            }

            StringBuilder json = new StringBuilder();
            json.Append("{");

            foreach (string key in datas.Keys)
            {
                json.Append(key.ToString()).Append(":");
                GetDataString(datas[key], json);
                json.Append(",");
            }

            json.Remove(json.Length - 1, 1);
            json.Append("}");
            return json.ToString();
        }

        /// <summary>
        /// Pairs keys with values by position, and passes every value, numbers and strings
        /// included, straight to JsonUtility.ToJson instead of GetDataString.
        /// </summary>
        public static string SerializeToJson(string[] keys, object[] jsonDatas)
        {
            if (keys == null || jsonDatas == null || keys.Length == 0 || jsonDatas.Length == 0)
            {
                return "{ }";
            }

            // Only as many pairs as the shorter array holds are written, so three keys and two
            // values give two entries and the third key is ignored.
            int dataLegnth = keys.Length > jsonDatas.Length ? jsonDatas.Length : keys.Length;

            StringBuilder json = new StringBuilder();
            json.Append("{");

            for (int i = 0; i < dataLegnth; i++)
            {
                json.Append(keys[i]).Append(":").Append(SerializeObject(jsonDatas[i]));
                if (i < dataLegnth - 1)
                {
                    json.Append(",");
                }
            }

            json.Append("}");

            return json.ToString();
        }

        /// <summary>
        /// Joins each vector's ToString text with the separator. A null or empty array returns an
        /// empty string, and the default comma also appears inside each vector's own text.
        /// </summary>
        public static string GetVectorArrayString(Vector3[] array, string sepetorator = ",")
        {
            if (array == null)
            {
                return string.Empty;
            }

            StringBuilder valueStr = new StringBuilder();

            for (int i = 0; i < array.Length; i++)
            {
                valueStr.Append(array[i].ToString());
                if (i < array.Length - 1)
                {
                    valueStr.Append(sepetorator);
                }
            }
            return valueStr.ToString();
        }

        /// <summary>
        /// A null element adds nothing but still gets its separator, so {"a", null, "b"} becomes
        /// "a,,b". A null array and an empty array both return an empty string.
        /// </summary>
        public static string GetArrayString( object[] array, string sepetorator = "," )
        {
            if ( array == null )
            {
                return string.Empty;
            }

            StringBuilder valueStr = new StringBuilder();

            for ( int i = 0; i < array.Length; i++ )
            {
                if ( array[i] == null )
                {
                    valueStr.Append( string.Empty );
                }
                else
                {
                    valueStr.Append( array[i].ToString() );
                }
                if ( i < array.Length - 1 )
                {
                    valueStr.Append( sepetorator );
                }
            }
            return valueStr.ToString();
        }

        /// <summary>
        /// Same joining rule for ints: {1, 2, 3} with the default separator gives "1,2,3", with no
        /// separator after the last element.
        /// </summary>
        public static string GetArrayString(int[] array, string sepetorator = ",")
        {
            if (array == null)
            {
                return string.Empty;
            }

            StringBuilder valueStr = new StringBuilder();

            for (int i = 0; i < array.Length; i++)
            {
                valueStr.Append(array[i].ToString());
                if (i < array.Length - 1)
                {
                    valueStr.Append(sepetorator);
                }
            }
            return valueStr.ToString();
        }

        /// <summary>
        /// Floats use plain ToString here, not the round-trip "R" format that GetDataString
        /// applies.
        /// </summary>
        public static string GetArrayString(float[] array, string sepetorator = ",")
        {
            if (array == null)
            {
                return string.Empty;
            }

            StringBuilder valueStr = new StringBuilder();

            for (int i = 0; i < array.Length; i++)
            {
                valueStr.Append(array[i].ToString());
                if (i < array.Length - 1)
                {
                    valueStr.Append(sepetorator);
                }
            }
            return valueStr.ToString();
        }

        public static string GetArrayString(byte[] array, string sepetorator = ",")
        {
            if (array == null)
            {
                return string.Empty;
            }

            StringBuilder valueStr = new StringBuilder();

            for (int i = 0; i < array.Length; i++)
            {
                valueStr.Append(array[i].ToString());
                if (i < array.Length - 1)
                {
                    valueStr.Append(sepetorator);
                }
            }
            return valueStr.ToString();
        }

        ////////////////////////////////////////////Private///////////////////////////////////////////////////////////////////
        private static void GetDataString(object value, StringBuilder builder)
        {
            // Type tests run in this order: null, string, bool, list, dictionary, char, float,
            // integer types, double or decimal, then anything else. Strings and chars are appended
            // as their raw text.
            if (value == null)
            {
                builder.Append("null");
            }

            else if(value is string)
            {
                builder.Append(value.ToString());
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false"); ;
            }
            else if (value is IList)
            {
                // IList covers arrays and List<T>. String is tested earlier and does not implement
                // IList.
                SerializeArray((IList)value, builder);
            }
            else if (value is IDictionary)
            {
                SerializeDictionary((IDictionary)value, builder);
            }
            else if (value is char)
            {
                builder.Append(new string((char)value, 1));
            }
            else if (value is float)
            {
                // The "R" round-trip format writes enough digits to parse back to the same float.
                builder.Append(((float)value).ToString("R"));
            }
            else if (value is int || value is uint || value is long || value is sbyte || value is byte || value is short || value is ushort || value is ulong)
            {
                builder.Append(value);
            }
            else if (value is double || value is decimal)
            {
                builder.Append(Convert.ToDouble(value).ToString("R"));
            }
            else
            {
                // Types such as Vector3 or Quaternion, and other objects, fall back to
                // JsonUtility, which writes their serializable fields as a nested JSON object.
                builder.Append(SerializeObject(value));
            }
        }

        /// <summary>
        /// Covers the numeric, bool and char types that SerializeArray writes with plain ToString.
        /// String and decimal are not included.
        /// </summary>
        private static bool IsBaseDataType(object value)
        {
            return value is int || value is uint || value is long || value is sbyte || value is byte || value is short || value is ushort || value is ulong || 
                value is float || value is double || value is bool || value is char;
        }

        private static bool IsBaseDataType(Type valueType)
        {
            return valueType == typeof(int) || valueType == typeof(uint) || valueType == typeof(long) || valueType == typeof(sbyte) || valueType == typeof(byte) || valueType == typeof(short) || valueType == typeof(ushort) || 
                valueType == typeof(ulong) || valueType == typeof(bool) || valueType == typeof(float) || valueType == typeof(double) || valueType == typeof(char);
        }

        /// <summary>
        /// Writes "{key:value,...}", taking each key from ToString and each value from
        /// JsonUtility.ToJson rather than GetDataString. The flag is true only before the first
        /// entry, so commas fall between entries, and an empty map gives "{}".
        /// </summary>
        private static void SerializeDictionary(IDictionary obj, StringBuilder builder)
        {
            bool flag = true;

            builder.Append('{');
            foreach (object item in obj.Keys)
            {
                if (!flag)
                {
                    builder.Append(',');
                }
                builder.Append(item.ToString());
                builder.Append(':');
                builder.Append(SerializeObject(obj[item]));
                flag = false;
            }
            builder.Append('}');
        }

        /// <summary>
        /// Wraps strings in double quotes, writes base types through ToString and sends other
        /// elements to JsonUtility. So new string[]{"aa","bb"} becomes ["aa","bb"], new
        /// int[]{1,2,3} becomes [1,2,3], and an empty list gives "[]".
        /// </summary>
        private static void SerializeArray(IList anArray, StringBuilder builder)
        {
            builder.Append('[');

            bool flag = true;
            foreach (object obj in anArray)
            {
                if (!flag)
                {
                    builder.Append(',');
                }

                if(obj is string)
                {
                    builder.Append("\"").Append(obj.ToString()).Append("\"");
                }
                else if (IsBaseDataType(obj))
                {
                    builder.Append(obj.ToString());
                }
                else
                {
                    builder.Append(SerializeObject(obj));
                }
                flag = false;
            }
            builder.Append(']');
        }

        private static string SerializeObject(System.Object obj)
        {
            return JsonUtility.ToJson(obj);
        }

        /// <summary>
        /// Builds a sample dictionary covering null, int, float, Unity structs, and string, number
        /// and object arrays, then logs the serialized text to the Unity console.
        /// </summary>
        public void TestSerilizableJson()
        {
            int[] intArr = {1, 2, 3, 4, 5};
            float[] floatArr = {1.0f, 2.0f, 3.1f, 4.5f, 6.0f};

            Dictionary<string, object> datas = new Dictionary<string, object>()
            {
                { "key1", new UserInfo()},
                { "key2", null},
                { "key3", 15},
                { "key4", 1000.555f},
                { "Pos", Vector3.zero},
                { "Rotation", Quaternion.identity},
                { "Matrix", Matrix4x4.identity},

                { "strArr", new string[4]{"aa", "bb", "cc", "dd"}},
                { "intArr", new int[]{1, 2, 3, 4, 5}},
                { "floatArr", floatArr},
                { "ObjArr", new UserInfo[]{new UserInfo(), new UserInfo()}},
                { "MatrixArr", new Matrix4x4[]{Matrix4x4.identity, Matrix4x4.identity}}
            };

            Debug.Log(SerializeToJson(datas));
        }
	}
}
