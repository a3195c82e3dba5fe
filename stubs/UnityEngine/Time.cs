// Stands in for Unity's UnityEngine.Time: follows the real clock (a Stopwatch since start), one step per frame.
using System.Diagnostics;

namespace UnityEngine
{
	public class Time
	{
		private static Stopwatch _clock = Stopwatch.StartNew();
		private static float _time;
		private static float _unscaledTime;
		private static float _deltaTime;
		private static float _unscaledDeltaTime;
		private static float _lastFrameReal;
		private static int _frameCount;
		private static float _timeScale = 1f;
		private static float _maximumDeltaTime = 0.3333333f;

		public static float time { get { return _time; } }
		public static float unscaledTime { get { return _unscaledTime; } }
		public static float deltaTime { get { return _deltaTime; } }
		public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }
		public static int frameCount { get { return _frameCount; } }
		public static float maximumDeltaTime { get { return _maximumDeltaTime; } set { _maximumDeltaTime = value; } }

		internal static void BeginFrame()
		{
			float now = realtimeSinceStartup;
			_unscaledDeltaTime = now - _lastFrameReal;
			_lastFrameReal = now;
			_unscaledTime = now;
			_deltaTime = Mathf.Min(_unscaledDeltaTime, _maximumDeltaTime) * _timeScale;
			_time += _deltaTime;
			_frameCount++;
		}
	}
}
