/*
 * Stores and reads image files in a folder under Unity's persistent data path, created on every
 * access. Every name given for a read or write is cut to its file name, so a/b/c.png is stored as
 * c.png in the folder. Cached names can be listed by prefix, with or without the prefix, and a
 * file loads into a texture.
 */
using System.IO;
using UnityEngine;

// The in-house interstitial's image cache: files kept under persistentDataPath.
public static class LSGCache
{
	private const string CACHE_FOLDER_NAME = "LSGCache";

	private static string CacheFolder
	{
		get
		{
			string folder = Path.Combine(Application.persistentDataPath, CACHE_FOLDER_NAME);
			Directory.CreateDirectory(folder);
			return folder;
		}
	}

	private static string PathOf(string inFilename)
	{
		return Path.Combine(CacheFolder, Path.GetFileName(inFilename));
	}

	public static string[] GetCachedFilenamesByPrefix(string inPrefix, bool inRemovePrefix)
	{
		string[] paths = Directory.GetFiles(CacheFolder, inPrefix + "*");
		string[] names = new string[paths.Length];
		for (int i = 0; i < paths.Length; i++)
		{
			names[i] = Path.GetFileName(paths[i]);
			if (inRemovePrefix)
			{
				// With prefix ad_ and a file ad_12.png, this gives 12.png.
				names[i] = names[i].Substring(inPrefix.Length);
			}
		}
		return names;
	}

	public static Texture2D GenerateTexture2DFromCache(string inFilename)
	{
		string path = PathOf(inFilename);
		if (!File.Exists(path))
		{
			return null;
		}
		// LoadImage resizes the 2x2 texture to the image's own size; if it cannot decode the
		// bytes, null is returned.
		Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
		return texture.LoadImage(File.ReadAllBytes(path)) ? texture : null;
	}

	public static void WriteIntoLSGCache(string inFilename, byte[] inBytes)
	{
		// A file of the same name is overwritten.
		File.WriteAllBytes(PathOf(inFilename), inBytes);
	}
}
