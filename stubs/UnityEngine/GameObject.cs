// Stands in for Unity's UnityEngine.GameObject: a named object holding a RectTransform and components, with active state and scene membership.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> _components = new List<Component>();
		[NonSerialized] internal RectTransform _transform;
		[NonSerialized] internal bool _activeSelf = true;
		[NonSerialized] internal bool _isPrefab;
		[NonSerialized] internal SceneData _scene;
		[NonSerialized] internal int _layer;
		[NonSerialized] internal string _tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			_name = name;
			// Every object here gets a RectTransform, unlike Unity, where new GameObject() creates
			// a plain Transform.
			_transform = new RectTransform();
			_transform._gameObject = this;
			_components.Add(_transform);
			EngineCore.OnGameObjectCreated(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get { return _layer; } set { _layer = value; } }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t._parent)
				{
					if (!t._gameObject._activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public Scene scene
		{
			get { return new Scene(_scene); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			bool nowActive = activeInHierarchy;
			if (wasActive != nowActive)
			{
				EngineCore.OnHierarchyActiveChanged(this, nowActive);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return EngineCore.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
			{
				if (c is T && !c._destroyed)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
			{
				if (type.IsInstanceOfType(c) && !c._destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(_transform, includeInactive, found, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(_transform, includeInactive, found, false);
			return found.ToArray();
		}

		private static bool CollectInChildren<T>(Transform inTransform, bool inIncludeInactive, List<T> outFound, bool inFirstOnly)
		{
			GameObject go = inTransform._gameObject;
			if (!inIncludeInactive && !go.activeInHierarchy)
			{
				return false;
			}
			foreach (Component c in go._components)
			{
				if (c is T && !c._destroyed)
				{
					outFound.Add((T)(object)c);
					if (inFirstOnly)
					{
						return true;
					}
				}
			}
			foreach (Transform child in inTransform._children)
			{
				if (CollectInChildren(child, inIncludeInactive, outFound, inFirstOnly) && inFirstOnly)
				{
					return true;
				}
			}
			return false;
		}
	}
}
