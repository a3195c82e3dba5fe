// Stands in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour: components attached to a GameObject, enabled state and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;
		[NonSerialized] internal bool _awoken;
		[NonSerialized] internal bool _enableCalled;
		[NonSerialized] internal bool _started;
		[NonSerialized] internal bool _batched;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject._transform; } }

		internal override string GetObjectName() { return _gameObject != null ? _gameObject.name : base.GetObjectName(); }
		internal override void SetObjectName(string inName)
		{
			if (_gameObject != null)
			{
				_gameObject.name = inName;
			}
			else
			{
				base.SetObjectName(inName);
			}
		}

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

		// Enabled state as seen by the engine (only Behaviours and Renderers can be disabled).
		internal virtual bool IsEnabledFlag { get { return true; } }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
				{
					return;
				}
				_enabled = value;
				EngineCore.OnEnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return _enableCalled && !_destroyed; } }

		internal override bool IsEnabledFlag { get { return _enabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineCore.StartCoroutine(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineCore.StopCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			EngineCore.StopAllCoroutines(this);
		}
	}
}
