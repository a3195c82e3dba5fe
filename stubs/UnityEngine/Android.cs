// Stands in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable) on a machine with no Android device: Java calls do nothing and answer null/default
// (a Java object where an object is asked for), so the game's own fallbacks run (e.g. PlatformInterfaceClass falls back to the MAC file, then PlayerPrefs).
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string _className;

		internal AndroidJavaObject()
		{
			_className = "java.lang.Object";
		}

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return NoDeviceValue<ReturnType>();
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return NoDeviceValue<ReturnType>();
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public FieldType Get<FieldType>(string fieldName)
		{
			return NoDeviceValue<FieldType>();
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return NoDeviceValue<FieldType>();
		}

		public void Dispose()
		{
		}

		private static T NoDeviceValue<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject();
			}
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
