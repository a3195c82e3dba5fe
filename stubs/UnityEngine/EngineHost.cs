// The stand-in's own host API (not Unity's): registers scenes, prefabs and bundle contents, runs frames, sets input and device state, and exposes what the engine logged.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class EngineHost
	{
		private static readonly object _logLock = new object();
		private static readonly List<string> _logLines = new List<string>();
		private static readonly Dictionary<string, string[]> _bundleAssets = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		private static readonly ConditionalWeakTable<byte[], string> _downloads = new ConditionalWeakTable<byte[], string>();
		private static string _dataPath;

		public const int MaxLogLines = 2000;

		public static int FrameRate { get; set; } = 60;
		public static bool QuitRequested { get; set; }
		public static string LastOpenedURL { get; set; }
		public static bool EchoLog { get; set; } = true;

		public static string DataPath
		{
			get
			{
				if (_dataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
					_dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "zenkoi-standin") : env;
				}
				Directory.CreateDirectory(_dataPath);
				return _dataPath;
			}
		}

		// Chooses the folder that holds PlayerPrefs, persistentDataPath and temporaryCachePath, and reloads PlayerPrefs from it.
		public static void SetDataPath(string inFolder)
		{
			_dataPath = inFolder;
			PlayerPrefs.Load();
		}

		// ---- scenes, prefabs, bundles ----

		public static void RegisterScene(string inName, Action inBuild)
		{
			EngineCore.SceneBuilders[inName] = inBuild;
		}

		public static GameObject MakePrefab(string inName, Action<GameObject> inBuild)
		{
			return EngineCore.MakePrefab(inName, inBuild);
		}

		public static void RegisterBundleAssets(string inBundleName, params string[] inAssetNames)
		{
			_bundleAssets[inBundleName] = inAssetNames ?? new string[0];
		}

		internal static string[] BundleAssets(string inBundleName)
		{
			string[] names;
			return inBundleName != null && _bundleAssets.TryGetValue(inBundleName, out names) ? (string[])names.Clone() : new string[0];
		}

		internal static void RememberDownload(byte[] inBytes, string inUrl)
		{
			if (inBytes != null && inBytes.Length > 0)
			{
				_downloads.AddOrUpdate(inBytes, inUrl);
			}
		}

		// A bundle loaded from memory is named after the URL those bytes were downloaded from, else after a first line "AssetBundle <name>", else "memory".
		internal static string BundleNameOf(byte[] inBytes)
		{
			string url;
			if (_downloads.TryGetValue(inBytes, out url))
			{
				return AssetBundle.FromSource(url).name;
			}
			string head = Encoding.UTF8.GetString(inBytes, 0, Math.Min(inBytes.Length, 256));
			if (head.StartsWith("AssetBundle "))
			{
				return head.Substring(12).Split('\n', '\r')[0].Trim();
			}
			return "memory";
		}

		// ---- frames ----

		public static void RunFrame()
		{
			EngineCore.RunFrame();
		}

		public static void RunFrames(int inCount)
		{
			for (int i = 0; i < inCount; i++)
			{
				TimedFrame();
			}
		}

		public static bool RunUntil(Func<bool> inCondition, float inTimeoutSeconds)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!inCondition())
			{
				if (QuitRequested || sw.Elapsed.TotalSeconds >= inTimeoutSeconds)
				{
					return false;
				}
				TimedFrame();
			}
			return true;
		}

		public static void RunFor(float inSeconds)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!QuitRequested && sw.Elapsed.TotalSeconds < inSeconds)
			{
				TimedFrame();
			}
		}

		private static void TimedFrame()
		{
			Stopwatch sw = Stopwatch.StartNew();
			EngineCore.RunFrame();
			double frame = 1000.0 / Math.Max(1, FrameRate);
			double left = frame - sw.Elapsed.TotalMilliseconds;
			if (left > 0)
			{
				Thread.Sleep(TimeSpan.FromMilliseconds(left));
			}
		}

		// ---- application messages ----

		public static void SendApplicationPause(bool inPaused)
		{
			EngineCore.SendToAll("OnApplicationPause", inPaused);
		}

		public static void SendApplicationQuit()
		{
			EngineCore.SendToAll("OnApplicationQuit", null);
		}

		// ---- input ----

		public static void SetMouse(Vector3 inPosition, bool inButtonDown)
		{
			Input._mousePosition = inPosition;
			Input._mouseHeld = inButtonDown;
		}

		// ---- persistent listeners ----

		// A call as a scene or prefab file holds it (an Inspector-wired listener): RemoveListener leaves it, and Instantiate copies it, retargeted to the copy.
		public static void AddPersistentListener(UnityEngine.Events.UnityEvent inEvent, UnityEngine.Events.UnityAction inCall)
		{
			inEvent._persistent.Add(inCall);
		}

		public static void AddPersistentListener<T0>(UnityEngine.Events.UnityEvent<T0> inEvent, UnityEngine.Events.UnityAction<T0> inCall)
		{
			inEvent._persistent.Add(inCall);
		}

		// Makes Input.GetKeyDown(inKey) true during the next frame.
		public static void PressKey(KeyCode inKey)
		{
			Input._keysPending.Add(inKey);
		}

		// ---- sign-in ----

		public static void SignInForTest(string inId)
		{
			Social._localUser._signInId = inId;
		}

		// ---- log ----

		public static IList<string> LogLines
		{
			get
			{
				lock (_logLock)
				{
					return _logLines.ToArray();
				}
			}
		}

		internal static void WriteLog(LogType inType, string inText)
		{
			string prefix;
			switch (inType)
			{
				case LogType.Warning:
					prefix = "[Unity Warning] ";
					break;
				case LogType.Error:
				case LogType.Assert:
					prefix = "[Unity Error] ";
					break;
				case LogType.Exception:
					prefix = "[Unity Exception] ";
					break;
				default:
					prefix = "[Unity] ";
					break;
			}
			string line = prefix + inText;
			lock (_logLock)
			{
				_logLines.Add(line);
				if (_logLines.Count > MaxLogLines)
				{
					_logLines.RemoveRange(0, _logLines.Count - MaxLogLines);
				}
			}
			if (EchoLog)
			{
				Console.WriteLine(line);
			}
		}
	}
}
