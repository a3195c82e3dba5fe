// Stands in for Unity's scene loading (not a Unity API): scenes registered by the host are built whole, their serialized references filled, then woken.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static partial class EngineCore
	{
		private sealed class PendingLoad
		{
			public string Name;
			public LoadSceneMode Mode;
			public AsyncOperation Operation;
			public int QueuedFrame;
		}

		internal static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
		private static readonly List<SceneData> _scenes = new List<SceneData>();
		private static readonly List<PendingLoad> _pendingLoads = new List<PendingLoad>();
		private static SceneData _activeScene;
		private static SceneData _dontDestroyScene;
		private static int _nextSceneHandle = 1;
		internal static SceneData BuildingScene;

		internal static SceneData EnsureActiveScene()
		{
			if (_activeScene == null || !_activeScene.Loaded)
			{
				_activeScene = null;
				foreach (SceneData s in _scenes)
				{
					if (s.Loaded)
					{
						_activeScene = s;
						break;
					}
				}
				if (_activeScene == null)
				{
					_activeScene = NewScene("Untitled");
				}
			}
			return _activeScene;
		}

		internal static SceneData DontDestroyScene()
		{
			if (_dontDestroyScene == null)
			{
				_dontDestroyScene = new SceneData { Name = "DontDestroyOnLoad", Loaded = true, Handle = _nextSceneHandle++ };
			}
			return _dontDestroyScene;
		}

		private static SceneData NewScene(string inName)
		{
			SceneData s = new SceneData { Name = inName, Loaded = true, Handle = _nextSceneHandle++ };
			_scenes.Add(s);
			return s;
		}

		internal static SceneData FindLoadedScene(string inName)
		{
			foreach (SceneData s in _scenes)
			{
				if (s.Loaded && s.Name == inName)
				{
					return s;
				}
			}
			return null;
		}

		internal static bool SetActiveScene(SceneData inScene)
		{
			if (inScene == null || !inScene.Loaded || inScene == _dontDestroyScene)
			{
				return false;
			}
			_activeScene = inScene;
			return true;
		}

		internal static void MoveGameObjectToScene(GameObject go, SceneData inScene)
		{
			if (go == null || inScene == null || !inScene.Loaded || go._isPrefab)
			{
				return;
			}
			if (go._transform._parent != null)
			{
				Debug.LogError("Gameobject is not a root in a scene");
				return;
			}
			SetSceneRecursive(go, inScene);
		}

		internal static bool UnloadScene(SceneData inScene)
		{
			if (inScene == null || !inScene.Loaded || inScene == _dontDestroyScene)
			{
				return false;
			}
			foreach (GameObject go in Objects.ToArray())
			{
				if (!go._destroyed && go._scene == inScene && go._transform._parent == null)
				{
					DestroyGameObject(go);
				}
			}
			inScene.Loaded = false;
			_scenes.Remove(inScene);
			if (_activeScene == inScene)
			{
				_activeScene = null;
			}
			Compact();
			return true;
		}

		internal static void LoadSceneNow(string inName, LoadSceneMode inMode)
		{
			if (inMode == LoadSceneMode.Single)
			{
				foreach (SceneData s in _scenes.ToArray())
				{
					UnloadScene(s);
				}
			}
			SceneData scene = NewScene(inName);
			if (inMode == LoadSceneMode.Single)
			{
				_activeScene = scene;
			}
			Action build;
			SceneBuilders.TryGetValue(inName, out build);
			BeginBatch();
			SceneData previous = BuildingScene;
			BuildingScene = scene;
			List<Component> batch;
			try
			{
				if (build != null)
				{
					build();
				}
				FillSerializedFields(_batches[_batches.Count - 1], false);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				BuildingScene = previous;
				batch = EndBatch();
			}
			WakeBatch(batch);
		}

		internal static AsyncOperation QueueSceneLoad(string inName, LoadSceneMode inMode)
		{
			PendingLoad p = new PendingLoad { Name = inName, Mode = inMode, Operation = new AsyncOperation(), QueuedFrame = Time.frameCount };
			p.Operation._progress = 0.1f;
			_pendingLoads.Add(p);
			return p.Operation;
		}

		// Async loads complete at the end of the frame after the one that asked for them.
		internal static void ProcessSceneLoads()
		{
			foreach (PendingLoad p in _pendingLoads.ToArray())
			{
				if (Time.frameCount <= p.QueuedFrame)
				{
					continue;
				}
				if (!p.Operation._allowSceneActivation)
				{
					p.Operation._progress = 0.9f;
					continue;
				}
				_pendingLoads.Remove(p);
				LoadSceneNow(p.Name, p.Mode);
				p.Operation._isDone = true;
			}
		}
	}
}
