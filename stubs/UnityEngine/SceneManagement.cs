// Stands in for Unity's UnityEngine.SceneManagement: scenes are built from what the host registered (EngineHost.RegisterScene); none registered gives an empty scene.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		internal SceneData _data;

		internal Scene(SceneData inData)
		{
			_data = inData;
		}

		public bool isLoaded { get { return _data != null && _data.Loaded; } }
		public int handle { get { return _data != null ? _data.Handle : 0; } }

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			if (_data != null)
			{
				foreach (GameObject go in EngineCore.Objects)
				{
					if (!go._destroyed && go._scene == _data && go._transform._parent == null)
					{
						roots.Add(go);
					}
				}
			}
			return roots.ToArray();
		}

		public override bool Equals(object other) { return other is Scene && ((Scene)other)._data == _data; }
		public override int GetHashCode() { return handle; }
	}

	public class SceneManager
	{
		public static bool SetActiveScene(Scene scene)
		{
			return EngineCore.SetActiveScene(scene._data);
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene(EngineCore.FindLoadedScene(name));
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			EngineCore.LoadSceneNow(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return EngineCore.QueueSceneLoad(sceneName, mode);
		}

		public static bool UnloadScene(string sceneName)
		{
			return EngineCore.UnloadScene(EngineCore.FindLoadedScene(sceneName));
		}

		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			EngineCore.MoveGameObjectToScene(go, scene._data);
		}
	}
}
