using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using lib.utils;

// Downloads the server's CDN files (data documents, translations, server asset bundles) and keeps a copy
// of each in the NORRATRA cache, named "<file>.v<version>", so that a file is only downloaded again
// when the server's table of versions (VersionLookup.json "clientVersions": file -> version) moves on.
public class WWWCacheLoader
{
	public enum FileLoadOutcome
	{
		SUCCESS,	// fresh from the server, or the cached copy is current
		WARNING,	// the download failed, an older cached copy was used
		ERROR		// the download failed and there is no cached copy: no bytes
	}

	private const string VERSION_SEPARATOR = ".v";
	private const int DEFAULT_RETRIES = 1;
	private const float DEFAULT_TIMEOUT_SECONDS = 30f;

	private static readonly Dictionary<string, int> _fileVersions = new Dictionary<string, int>();

	public static void ProcessCacheTableData(JSONClass inClientVersions)
	{
		_fileVersions.Clear();
		if (inClientVersions == null)
		{
			return;
		}
		foreach (KeyValuePair<string, JSONNode> entry in inClientVersions)
		{
			_fileVersions[entry.Key] = entry.Value.AsInt;
		}
	}

	// inVersion < 0: the version from the server's table (a file the table lacks is always downloaded)
	public static void LoadFromCacheOrDownload(string inFilename, Action<string, byte[], FileLoadOutcome, string> inHandler, int inRetries = DEFAULT_RETRIES, float inTimeout = DEFAULT_TIMEOUT_SECONDS, int inVersion = -1)
	{
		CoroutineUtility.StartCoroutineImmediate(LoadFromCacheOrDownloadCoroutine(inFilename, inHandler, inRetries, inTimeout, inVersion));
	}

	private static IEnumerator LoadFromCacheOrDownloadCoroutine(string inFilename, Action<string, byte[], FileLoadOutcome, string> inHandler, int inRetries, float inTimeout, int inVersion)
	{
		int version = inVersion;
		if (version < 0 && !_fileVersions.TryGetValue(inFilename, out version))
		{
			version = -1;
		}

		int cachedVersion;
		string cachedPath = FindCachedFile(inFilename, out cachedVersion);
		if (cachedPath != null && version >= 0 && cachedVersion == version)
		{
			byte[] cachedBytes = ReadCachedFile(cachedPath);
			if (cachedBytes != null)
			{
				inHandler(inFilename, cachedBytes, FileLoadOutcome.SUCCESS, null);
				yield break;
			}
		}

		string error = null;
		byte[] bytes = null;
		string url = ServerInterfaceClass.RootCDN_URL + inFilename;
		for (int attempt = 0; attempt <= Math.Max(0, inRetries) && bytes == null; attempt++)
		{
			WWW www = new WWW(url);
			float startTime = Time.realtimeSinceStartup;
			while (!www.isDone && Time.realtimeSinceStartup - startTime < inTimeout)
			{
				yield return null;
			}

			if (!www.isDone)
			{
				error = "timed out after " + inTimeout + "s";
			}
			else if (!string.IsNullOrEmpty(www.error))
			{
				error = www.error;
			}
			else
			{
				bytes = www.bytes;
			}
			www.Dispose();
		}

		if (bytes != null)
		{
			WriteCachedFile(inFilename, Math.Max(version, 0), bytes);
			inHandler(inFilename, bytes, FileLoadOutcome.SUCCESS, null);
			yield break;
		}

		string message = "Download of " + url + " failed: " + error;
		byte[] oldBytes = (cachedPath != null) ? ReadCachedFile(cachedPath) : null;
		if (oldBytes != null)
		{
			inHandler(inFilename, oldBytes, FileLoadOutcome.WARNING, message + " (using cached version " + cachedVersion + ")");
		}
		else
		{
			inHandler(inFilename, null, FileLoadOutcome.ERROR, message);
		}
	}

	// the newest cached copy of a file, or null
	private static string FindCachedFile(string inFilename, out int outVersion)
	{
		outVersion = -1;
		string found = null;
		string prefix = inFilename + VERSION_SEPARATOR;
		foreach (string path in Directory.GetFiles(NORRATRACache.CacheFolder, prefix + "*"))
		{
			int version;
			if (int.TryParse(Path.GetFileName(path).Substring(prefix.Length), out version) && version > outVersion)
			{
				outVersion = version;
				found = path;
			}
		}
		return found;
	}

	private static byte[] ReadCachedFile(string inPath)
	{
		try
		{
			return File.ReadAllBytes(inPath);
		}
		catch (IOException)
		{
			return null;
		}
	}

	private static void WriteCachedFile(string inFilename, int inVersion, byte[] inBytes)
	{
		try
		{
			string folder = NORRATRACache.CacheFolder;
			foreach (string oldPath in Directory.GetFiles(folder, inFilename + VERSION_SEPARATOR + "*"))
			{
				File.Delete(oldPath);
			}
			File.WriteAllBytes(Path.Combine(folder, inFilename + VERSION_SEPARATOR + inVersion), inBytes);
		}
		catch (IOException e)
		{
			Common.OutputAppendText("WWWCacheLoader: could not cache " + inFilename + ": " + e.Message);
		}
	}
}
