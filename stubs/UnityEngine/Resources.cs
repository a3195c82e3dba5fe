// Stands in for Unity's UnityEngine.Resources and AssetBundle: every asset is a blank placeholder named after its path; bundles list the asset names the host registered for them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return EngineCore.BlankAsset(path, systemTypeInstance, "res:");
		}

		/// <summary>
		/// Does nothing, where Unity frees the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			// Finishes at once, where Unity completes the unload asynchronously.
			op._isDone = true;
			return op;
		}
	}

	public sealed class AssetBundle : Object
	{
		internal AssetBundle(string inName)
		{
			_name = inName;
		}

		internal static AssetBundle FromSource(string inSource)
		{
			string n = string.IsNullOrEmpty(inSource) ? "bundle" : inSource;
			int q = n.IndexOf('?');
			if (q >= 0)
			{
				n = n.Substring(0, q);
			}
			return new AssetBundle(Path.GetFileName(n.TrimEnd('/', '\\')));
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return binary == null || binary.Length == 0 ? null : new AssetBundle(EngineHost.BundleNameOf(binary));
		}

		public static AssetBundle LoadFromFile(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			// Paths under streamingAssetsPath load even when no file exists there, where Unity
			// returns null for any file it cannot read.
			bool shipped = Path.GetFullPath(path).StartsWith(Path.GetFullPath(Application.streamingAssetsPath), StringComparison.Ordinal);
			return shipped || File.Exists(path) ? FromSource(path) : null;
		}

		public bool Contains(string name)
		{
			return Array.Exists(GetAllAssetNames(), n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(n), name, StringComparison.OrdinalIgnoreCase));
		}

		public string[] GetAllAssetNames()
		{
			return EngineHost.BundleAssets(name);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)LoadAsset(name, typeof(T));
		}

		public Object LoadAsset(string name, Type type)
		{
			return EngineCore.BlankAsset(name, type, "bundle:" + this.name + ":");
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> result = new List<T>();
			foreach (string n in GetAllAssetNames())
			{
				T asset = LoadAsset<T>(Path.GetFileNameWithoutExtension(n));
				if (asset != null)
				{
					result.Add(asset);
				}
			}
			return result.ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			_destroyed = true;
		}
	}
}
