using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace Lambda
{
    public static class CompareUtility
    {
        /// <summary>
        /// Compares two objects field by field over their public fields of simple types: numbers,
        /// enums, strings and arrays of these (element by element). Fields that hold other objects
        /// are left out; callers compare those on their own. Two nulls are the same, a null and
        /// an object are not. With isOutputLog each difference is logged.
        /// </summary>
        public static bool Compare_Simple<T>(T a, T b, bool isOutputLog = false) where T : class
        {
            if (a == null || b == null)
            {
                if (isOutputLog && a != b)
                {
                    Debug.Log(string.Format("[Compare] {0}: one side is null", typeof(T).Name));
                }
                return a == b;
            }
            bool same = true;
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!IsSimple(field.FieldType)) continue;
                if (StructuralComparisons.StructuralEqualityComparer.Equals(field.GetValue(a), field.GetValue(b))) continue;
                same = false;
                if (isOutputLog)
                {
                    Debug.Log(string.Format("[Compare] {0}.{1} differs", typeof(T).Name, field.Name));
                }
            }
            return same;
        }

        static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || (type.IsArray && IsSimple(type.GetElementType()));
        }
    }
}
