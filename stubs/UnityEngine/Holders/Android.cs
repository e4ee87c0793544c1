// Stand-in for Unity's UnityEngine.AndroidJavaObject, AndroidJavaClass and AndroidJNI (no Java VM: calls do nothing;
// results are default values, or blank Java objects where a Java object is asked for).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		internal string className { get; }

		public void Call(string methodName, params object[] args)
		{
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args) => Blank<ReturnType>();

		public FieldType Get<FieldType>(string fieldName) => Blank<FieldType>();

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => Blank<ReturnType>();

		public FieldType GetStatic<FieldType>(string fieldName) => Blank<FieldType>();

		public void Dispose()
		{
		}

		private static T Blank<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject("java.lang.Object");
			}
			return default;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() => 0;

		public static int PushLocalFrame(int capacity) => 0;

		public static IntPtr PopLocalFrame(IntPtr ptr) => IntPtr.Zero;
	}
}
