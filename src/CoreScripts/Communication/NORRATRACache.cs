/*
 * Manages a folder under Unity's temporary cache path, created on every read of CacheFolder, whose
 * files can be deleted all together or only when older than a number of days.
 */
using System;
using System.IO;
using UnityEngine;

// The folder of files downloaded by WWWCacheLoader.
public static class NORRATRACache
{
	private const string CACHE_FOLDER_NAME = "NORRATRACache";

	internal static string CacheFolder
	{
		get
		{
			string folder = Path.Combine(Application.temporaryCachePath, CACHE_FOLDER_NAME);
			Directory.CreateDirectory(folder);
			return folder;
		}
	}

	public static void ClearAllFilesInNORRATRACache()
	{
		foreach (string path in Directory.GetFiles(CacheFolder))
		{
			File.Delete(path);
		}
	}

	public static void ClearExpiredFilesInNORRATRACache(int inDays)
	{
		// With inDays 7, a file last written eight days ago is before the cutoff and is deleted; a
		// value of zero or less moves the cutoff to now or later.
		DateTime expiry = DateTime.UtcNow.AddDays(-inDays);
		foreach (string path in Directory.GetFiles(CacheFolder))
		{
			if (File.GetLastWriteTimeUtc(path) < expiry)
			{
				File.Delete(path);
			}
		}
	}
}
