// Stands in for Unity's UnityEngine.Input: the mouse and keys are set from outside (EngineHost.SetMouse / PressKey), there are no touches, nothing is read from a device.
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
		public TouchPhase phase { get; set; }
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
		internal static readonly System.Collections.Generic.HashSet<KeyCode> _keysPending = new System.Collections.Generic.HashSet<KeyCode>();
		private static readonly System.Collections.Generic.HashSet<KeyCode> _keysDown = new System.Collections.Generic.HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;
		public static int touchCount { get { return _touches.Length; } }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static Vector3 mousePosition { get { return _mousePosition; } }

		public static bool GetMouseButton(int button)
		{
			// Only button 0 is ever reported, so buttons 1 and 2 always give false here, where
			// Unity reads the right and middle mouse buttons.
			return button == 0 && _mouseHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && _mouseDown;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _keysDown.Contains(key);
		}

		internal static void BeginFrame()
		{
			_mouseDown = _mouseHeld && !_mouseHeldLastFrame;
			_mouseHeldLastFrame = _mouseHeld;
			_keysDown.Clear();
			_keysDown.UnionWith(_keysPending);
			_keysPending.Clear();
		}
	}
}
