// Stands in for Unity's UnityEngine.Input: touches and mouse are set from outside (EngineHost.SetTouches / SetMouse), nothing is read from a device.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public sealed class Input
	{
		internal static Touch[] _touches = new Touch[0];
		internal static Vector3 _mousePosition;
		internal static bool _mouseHeld;
		private static bool _mouseHeldLastFrame;
		private static bool _mouseDown;
		private static bool _mouseUp;
		internal static readonly System.Collections.Generic.HashSet<KeyCode> _keysPending = new System.Collections.Generic.HashSet<KeyCode>();
		private static readonly System.Collections.Generic.HashSet<KeyCode> _keysDown = new System.Collections.Generic.HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return _touches.Length; } }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static Vector3 mousePosition { get { return _mousePosition; } }

		public static Touch GetTouch(int index)
		{
			return _touches[index];
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && _mouseHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && _mouseDown;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && _mouseUp;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _keysDown.Contains(key);
		}

		internal static void BeginFrame()
		{
			_mouseDown = _mouseHeld && !_mouseHeldLastFrame;
			_mouseUp = !_mouseHeld && _mouseHeldLastFrame;
			_mouseHeldLastFrame = _mouseHeld;
			_keysDown.Clear();
			_keysDown.UnionWith(_keysPending);
			_keysPending.Clear();
		}

		internal static void Restart()
		{
			_touches = new Touch[0];
			_mousePosition = Vector3.zero;
			_mouseHeld = false;
			_mouseHeldLastFrame = false;
			_mouseDown = false;
			_mouseUp = false;
			_keysDown.Clear();
			_keysPending.Clear();
			multiTouchEnabled = true;
		}
	}
}
