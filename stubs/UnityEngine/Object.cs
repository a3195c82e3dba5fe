// Stands in for Unity's UnityEngine.Object: names, Unity's null semantics for destroyed objects, Destroy, Instantiate, FindObjectOfType, DontDestroyOnLoad.
using System;

namespace UnityEngine
{
	public class Object
	{
		private static int _nextInstanceId = 1;
		[NonSerialized] internal int _instanceId;
		[NonSerialized] internal string _name;
		[NonSerialized] internal bool _destroyed;

		public Object()
		{
			_instanceId = _nextInstanceId++;
		}

		public string name
		{
			get { return GetObjectName(); }
			set { SetObjectName(value); }
		}

		internal virtual string GetObjectName() { return _name ?? ""; }
		internal virtual void SetObjectName(string inName) { _name = inName; }

		public override int GetHashCode() { return _instanceId; }

		public override bool Equals(object other)
		{
			Object obj = other as Object;
			if (obj == null && other != null && !(other is Object))
			{
				return false;
			}
			return CompareBaseObjects(this, obj);
		}

		public static implicit operator bool(Object exists)
		{
			return !CompareBaseObjects(exists, null);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

		private static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lhsNull = (object)lhs == null;
			bool rhsNull = (object)rhs == null;
			if (lhsNull && rhsNull)
			{
				return true;
			}
			if (rhsNull)
			{
				return lhs._destroyed;
			}
			if (lhsNull)
			{
				return rhs._destroyed;
			}
			return ReferenceEquals(lhs, rhs);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj)
		{
			EngineCore.Destroy(obj, 0f);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			EngineCore.DontDestroyOnLoad(target);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)EngineCore.FindObjectOfType(typeof(T));
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)EngineCore.Instantiate(original, null);
		}

		// Assets (not GameObjects/components) are cloned as a copy of their fields.
		internal virtual Object CloneAsset()
		{
			// MemberwiseClone is shallow, so arrays, lists and other reference fields stay shared
			// with the original, where Unity's Instantiate copies the serialized data.
			Object copy = (Object)MemberwiseClone();
			copy._instanceId = _nextInstanceId++;
			copy._destroyed = false;
			copy._name = GetObjectName() + "(Clone)";
			return copy;
		}
	}
}
