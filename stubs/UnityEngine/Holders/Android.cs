// Stand-in for Unity's UnityEngine.AndroidJavaObject, AndroidJavaClass and AndroidJNI (no Java VM: calls do nothing;
// results are default values, or blank Java objects where a Java object is asked for). An activity asked for is
// logged, as the SDK stand-ins log their calls: an Intent's action (Intent.ACTION_* reads android.intent.action.*) and
// URI (Uri.parse keeps its text).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			this.args = args;
		}

		internal string className { get; }

		readonly object[] args;

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "startActivity" && args.Length > 0 && args[0] is AndroidJavaObject intent && intent.args.Length > 1)
				Debug.Log("[Android] startActivity " + intent.args[0] + " " + intent.args[1]);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args) => Blank<ReturnType>();

		public FieldType Get<FieldType>(string fieldName) => Blank<FieldType>();

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			if (className == "android.net.Uri" && methodName == "parse" && typeof(ReturnType) == typeof(AndroidJavaObject))
				return (ReturnType)(object)new AndroidJavaObject(className, args);
			return Blank<ReturnType>();
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (className == "android.content.Intent" && fieldName.StartsWith("ACTION_") && typeof(FieldType) == typeof(string))
				return (FieldType)(object)("android.intent.action." + fieldName.Substring("ACTION_".Length));
			return Blank<FieldType>();
		}

		/// <summary>A Uri's text, as Java's toString gives it.</summary>
		public override string ToString() => className == "android.net.Uri" && args.Length > 0 ? args[0] + "" : base.ToString();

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
