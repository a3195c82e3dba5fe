// Stands in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable): Java calls do nothing and answer null/default
// (a Java object where an object is asked for), but for the device's id: Settings$Secure.getString(contentResolver, ANDROID_ID) answers an id
// made once and kept in the stand-in's data folder, as a device keeps its id.
using System;
using System.IO;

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
			if (_className == SecureClass && methodName == "getString" && args.Length == 2 && (string)args[1] == AndroidIdName)
			{
				return (ReturnType)(object)AndroidId();
			}
			return NoDeviceValue<ReturnType>();
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (_className == SecureClass && fieldName == "ANDROID_ID")
			{
				return (FieldType)(object)AndroidIdName;
			}
			return NoDeviceValue<FieldType>();
		}

		public void Dispose()
		{
		}

		private const string SecureClass = "android.provider.Settings$Secure";
		private const string AndroidIdName = "android_id";

		// the device's id: 16 hex digits, made on first use and kept in the data folder
		private static string AndroidId()
		{
			string path = Path.Combine(EngineHost.DataPath, "android_id");
			if (!File.Exists(path))
			{
				File.WriteAllText(path, Guid.NewGuid().ToString("N").Substring(0, 16));
			}
			return File.ReadAllText(path);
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
