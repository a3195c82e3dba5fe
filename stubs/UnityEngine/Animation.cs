// Stands in for Unity's legacy Animation (Animation, AnimationClip, AnimationState, AnimationEvent) and Animator: no curves are sampled; playing a clip advances its time and calls its events; Animator keeps parameter values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public sealed class AnimationEvent
	{
		public string functionName { get; set; } = "";
		public float time { get; set; }
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public string stringParameter { get; set; } = "";
		public Object objectReferenceParameter { get; set; }
	}

	public sealed class AnimationClip : Object
	{
		[NonSerialized] private readonly List<AnimationEvent> _events = new List<AnimationEvent>();
		[NonSerialized] private float _length = -1f;

		public AnimationClip()
		{
		}

		/// <summary>
		/// With no length set, the length is the time of the latest event, or 0 with no events,
		/// since this stub keeps no curves; Unity's clip length is read-only and comes from the
		/// clip's curves.
		/// </summary>
		public float length
		{
			get
			{
				if (_length >= 0f)
				{
					return _length;
				}
				float max = 0f;
				foreach (AnimationEvent e in _events)
				{
					max = Math.Max(max, e.time);
				}
				return max;
			}
			set { _length = value; }
		}

		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }

		public AnimationEvent[] events
		{
			get { return _events.ToArray(); }
			set
			{
				_events.Clear();
				if (value != null)
				{
					_events.AddRange(value);
				}
				_events.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public void SampleAnimation(GameObject go, float time)
		{
		}

		internal List<AnimationEvent> EventList { get { return _events; } }

		internal override Object CloneAsset()
		{
			AnimationClip c = new AnimationClip();
			c._name = name + "(Clone)";
			c._length = _length;
			c._events.AddRange(_events);
			c.frameRate = frameRate;
			c.wrapMode = wrapMode;
			return c;
		}
	}

	public class TrackedReference
	{
	}

	public sealed class AnimationState : TrackedReference
	{
		internal Animation _owner;
		internal AnimationClip _clip;
		internal string _name;
		internal bool _enabled;
		internal bool _fresh;
		private float _time;

		public float length { get { return _clip != null ? _clip.length : 0f; } }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }

		public float time
		{
			get { return _time; }
			set
			{
				_time = value;
				_fresh = true;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? _time / length : 0f; }
			set { time = value * length; }
		}

		internal void Advance(float inDelta)
		{
			float len = length;
			float from = _time;
			float to = _time + inDelta * speed;
			bool includeFrom = _fresh;
			_fresh = false;
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : (_clip != null && _clip.wrapMode != WrapMode.Default ? _clip.wrapMode : _owner.wrapMode);
			if (speed >= 0f)
			{
				if (mode == WrapMode.Loop && len > 0f && to >= len)
				{
					FireEvents(from, len, includeFrom, true);
					_time = to % len;
					FireEvents(0f, _time, true, true);
					return;
				}
				FireEvents(from, Math.Min(to, len), includeFrom, true);
				_time = to;
				// PingPong is not bounced here: a state in that mode stops at the end and rewinds
				// to 0 as Once does, where Unity plays it back and forth.
				if (to >= len)
				{
					Finish(mode, len);
				}
			}
			else
			{
				if (mode == WrapMode.Loop && len > 0f && to <= 0f)
				{
					FireEvents(0f, from, includeFrom, false);
					_time = len + (to % len);
					FireEvents(_time, len, true, false);
					return;
				}
				FireEvents(Math.Max(to, 0f), from, includeFrom, false);
				_time = to;
				if (to <= 0f)
				{
					Finish(mode, 0f);
				}
			}
		}

		private void Finish(WrapMode inMode, float inEnd)
		{
			if (inMode == WrapMode.ClampForever)
			{
				_time = inEnd;
				return;
			}
			_enabled = false;
			_time = 0f;
		}

		// Calls the clip's events whose time lies between inFrom and inTo (the start bound only when inIncludeStart).
		private void FireEvents(float inFrom, float inTo, bool inIncludeStart, bool inForward)
		{
			if (_clip == null || _clip.EventList.Count == 0)
			{
				return;
			}
			List<AnimationEvent> list = new List<AnimationEvent>();
			foreach (AnimationEvent e in _clip.EventList)
			{
				bool startEdge = inForward ? e.time == inFrom : e.time == inTo;
				bool inside = e.time > inFrom && e.time < inTo;
				bool endEdge = inForward ? e.time == inTo : e.time == inFrom;
				if (inside || endEdge || (startEdge && inIncludeStart))
				{
					list.Add(e);
				}
			}
			if (!inForward)
			{
				list.Reverse();
			}
			foreach (AnimationEvent e in list)
			{
				if (_owner._destroyed || !_owner._gameObject.activeInHierarchy)
				{
					return;
				}
				EngineCore.SendAnimationEvent(_owner._gameObject, e);
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		private AnimationClip _clip;
		private List<KeyValuePair<string, AnimationClip>> _clips = new List<KeyValuePair<string, AnimationClip>>();
		[NonSerialized] private List<AnimationState> _states;

		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationClip clip
		{
			get { return _clip; }
			set { _clip = value; }
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States)
				{
					if (s._enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public AnimationState this[string name]
		{
			get { return FindState(name); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			_clips.RemoveAll(p => p.Key == newName);
			_clips.Add(new KeyValuePair<string, AnimationClip>(newName, clip));
			if (_states != null)
			{
				_states.RemoveAll(s => s._name == newName);
				_states.Add(MakeState(newName, clip));
			}
		}

		public bool Play()
		{
			return _clip != null && Play(_clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState state = FindState(animation);
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in States)
			{
				if (s != state)
				{
					s._enabled = false;
				}
			}
			if (!state._enabled)
			{
				state.time = state.speed < 0f ? state.length : 0f;
			}
			state._enabled = true;
			return true;
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = FindState(name);
			return s != null && s._enabled;
		}

		public void Stop()
		{
			foreach (AnimationState s in States)
			{
				s._enabled = false;
				s.time = 0f;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(States).GetEnumerator();
		}

		private List<AnimationState> States
		{
			get
			{
				if (_states == null)
				{
					_states = new List<AnimationState>();
					if (_clip != null && !_clips.Exists(p => p.Key == _clip.name))
					{
						_states.Add(MakeState(_clip.name, _clip));
					}
					foreach (KeyValuePair<string, AnimationClip> p in _clips)
					{
						_states.Add(MakeState(p.Key, p.Value));
					}
				}
				return _states;
			}
		}

		private AnimationState FindState(string inName)
		{
			foreach (AnimationState s in States)
			{
				if (s._name == inName)
				{
					return s;
				}
			}
			if (_clip != null && _clip.name == inName)
			{
				AnimationState s = MakeState(inName, _clip);
				_states.Add(s);
				return s;
			}
			return null;
		}

		private AnimationState MakeState(string inName, AnimationClip inClip)
		{
			AnimationState s = new AnimationState();
			s._owner = this;
			s._clip = inClip;
			s._name = inName;
			return s;
		}

		private void OnEnable()
		{
			if (playAutomatically && _clip != null && !isPlaying)
			{
				Play();
			}
		}

		internal static void AdvanceAll()
		{
			float dt = Time.deltaTime;
			foreach (Component c in EngineCore.Live.ToArray())
			{
				Animation a = c as Animation;
				if (a == null || !a._enableCalled || a._destroyed || a._states == null)
				{
					continue;
				}
				foreach (AnimationState s in a._states.ToArray())
				{
					if (s._enabled)
					{
						s.Advance(dt);
					}
				}
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal int _shortNameHash;
		internal float _normalizedTime;

		public int shortNameHash { get { return _shortNameHash; } }
	}

	public sealed class Animator : Behaviour
	{
		[NonSerialized] private Dictionary<int, int> _ints = new Dictionary<int, int>();
		[NonSerialized] private int _stateHash;

		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char ch in name ?? "")
				{
					hash = (hash ^ ch) * 16777619;
				}
				return (int)hash;
			}
		}

		/// <summary>
		/// The trigger id becomes the current state hash at once; unlike Unity, no state machine or
		/// transition runs and no trigger parameter is kept.
		/// </summary>
		public void SetTrigger(int id) { _stateHash = id; }
		/// <summary>
		/// Values are stored under the hashed name, but nothing in this stub reads them, so they
		/// choose no state as Unity's parameters would.
		/// </summary>
		public void SetInteger(string name, int value) { _ints[StringToHash(name)] = value; }

		/// <summary>
		/// The layer index is ignored, and the short name hash is the last id given to SetTrigger
		/// (0 before any), where Unity reports the state its machine is in.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info._shortNameHash = _stateHash;
			return info;
		}
	}
}
