// Stands in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with run-time listeners (AddListener/RemoveListener/Invoke) and the persistent ones a scene or prefab holds (EngineHost.AddPersistentListener).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal readonly List<Delegate> _listeners = new List<Delegate>();
		// the calls a scene or prefab file holds (persistent listeners): run before the run-time ones, left by RemoveListener, copied by Instantiate
		[NonSerialized] internal readonly List<Delegate> _persistent = new List<Delegate>();

		internal void Add(Delegate inCall)
		{
			if (inCall != null)
			{
				_listeners.Add(inCall);
			}
		}

		internal void Remove(Delegate inCall)
		{
			int index = _listeners.FindIndex(d => Equals(d, inCall));
			if (index >= 0)
			{
				_listeners.RemoveAt(index);
			}
		}

		internal Delegate[] Snapshot()
		{
			List<Delegate> calls = new List<Delegate>(_persistent);
			calls.AddRange(_listeners);
			return calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }

		public void Invoke()
		{
			foreach (Delegate d in Snapshot())
			{
				((UnityAction)d)();
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Snapshot())
			{
				((UnityAction<T0>)d)(arg0);
			}
		}
	}
}
