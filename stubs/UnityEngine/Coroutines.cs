// Stands in for Unity's coroutine types (YieldInstruction, WaitForSeconds, WaitForEndOfFrame, Coroutine, CustomYieldInstruction, AsyncOperation) and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal volatile bool _isDone;
		internal float _progress;
		internal bool _allowSceneActivation = true;

		public bool isDone { get { return _isDone; } }
		public float progress { get { return _isDone ? 1f : _progress; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			None,
			NextFrame,
			Seconds,
			EndOfFrame,
			Routine,
			Async,
			Custom
		}

		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal bool _nested;
		internal bool _done;
		internal Wait _wait;
		internal int _waitFrame;
		internal float _until;
		internal Coroutine _waitFor;
		internal object _waitObject;
		internal List<Coroutine> _waiters;
	}

	internal static partial class EngineCore
	{
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();

		internal static Coroutine StartCoroutine(MonoBehaviour inOwner, IEnumerator inRoutine)
		{
			if (inRoutine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (inOwner._destroyed || inOwner._gameObject._isPrefab || !inOwner._gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + inOwner.name + "' is inactive!");
				return null;
			}
			return Launch(inOwner, inRoutine, false);
		}

		private static Coroutine Launch(MonoBehaviour inOwner, IEnumerator inRoutine, bool inNested)
		{
			Coroutine co = new Coroutine();
			co._owner = inOwner;
			co._routine = inRoutine;
			co._nested = inNested;
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		private static void Step(Coroutine co)
		{
			if (co._done)
			{
				return;
			}
			co._wait = Coroutine.Wait.None;
			bool moved;
			try
			{
				moved = co._routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				moved = false;
			}
			if (co._done)
			{
				return;
			}
			if (!moved)
			{
				Finish(co);
				return;
			}
			object y = co._routine.Current;
			co._waitFrame = Time.frameCount;
			if (y is WaitForSeconds)
			{
				co._wait = Coroutine.Wait.Seconds;
				co._until = Time.time + ((WaitForSeconds)y).m_Seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				co._wait = Coroutine.Wait.EndOfFrame;
			}
			else if (y is Coroutine)
			{
				Coroutine other = (Coroutine)y;
				if (other._done)
				{
					co._wait = Coroutine.Wait.NextFrame;
				}
				else
				{
					co._wait = Coroutine.Wait.Routine;
					co._waitFor = other;
					if (other._waiters == null)
					{
						other._waiters = new List<Coroutine>();
					}
					other._waiters.Add(co);
				}
			}
			else if (y is AsyncOperation)
			{
				co._wait = Coroutine.Wait.Async;
				co._waitObject = y;
			}
			else if (y is CustomYieldInstruction)
			{
				co._wait = Coroutine.Wait.Custom;
				co._waitObject = y;
			}
			else if (y is IEnumerator)
			{
				co._wait = Coroutine.Wait.Routine;
				Coroutine child = new Coroutine();
				child._owner = co._owner;
				child._routine = (IEnumerator)y;
				child._nested = true;
				child._waiters = new List<Coroutine> { co };
				co._waitFor = child;
				_coroutines.Add(child);
				Step(child);
			}
			else
			{
				co._wait = Coroutine.Wait.NextFrame;
			}
		}

		private static void Finish(Coroutine co)
		{
			co._done = true;
			_needsCompaction = true;
			if (co._waiters == null)
			{
				return;
			}
			foreach (Coroutine w in co._waiters)
			{
				if (!w._done && w._wait == Coroutine.Wait.Routine && w._waitFor == co)
				{
					w._waitFor = null;
					Step(w);
				}
			}
		}

		private static void Stop(Coroutine co)
		{
			if (co == null || co._done)
			{
				return;
			}
			co._done = true;
			_needsCompaction = true;
			if (co._waitFor != null && co._waitFor._nested)
			{
				Stop(co._waitFor);
			}
		}

		internal static void StopCoroutine(MonoBehaviour inOwner, IEnumerator inRoutine)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._owner == (object)inOwner && co._routine == inRoutine && !co._done)
				{
					Stop(co);
				}
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour inOwner)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._owner == (object)inOwner && !co._done)
				{
					Stop(co);
				}
			}
		}

		internal static void RunCoroutines(bool inEndOfFrame)
		{
			int frame = Time.frameCount;
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._done)
				{
					continue;
				}
				if (co._owner._destroyed || !co._owner._gameObject.activeInHierarchy)
				{
					Stop(co);
					continue;
				}
				bool ready;
				if (inEndOfFrame)
				{
					ready = co._wait == Coroutine.Wait.EndOfFrame;
				}
				else
				{
					switch (co._wait)
					{
						case Coroutine.Wait.NextFrame:
							ready = frame > co._waitFrame;
							break;
						case Coroutine.Wait.Seconds:
							ready = frame > co._waitFrame && Time.time >= co._until;
							break;
						case Coroutine.Wait.Async:
							ready = frame > co._waitFrame && ((AsyncOperation)co._waitObject).isDone;
							break;
						case Coroutine.Wait.Custom:
							ready = frame > co._waitFrame && !((CustomYieldInstruction)co._waitObject).keepWaiting;
							break;
						default:
							ready = false;
							break;
					}
				}
				if (ready)
				{
					Step(co);
				}
			}
		}
	}
}
