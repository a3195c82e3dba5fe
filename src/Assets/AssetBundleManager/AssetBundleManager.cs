/*
 * Keeps each loaded asset bundle in one table keyed by its load name, fills it from local files or
 * through WWWCacheLoader, and serves assets from it with a per-asset cache. Variant lookups append
 * "." and the variant set by Initialise, while plain lookups try the exact name first and then the
 * variant. A sprite dictionary is built from one bundle in slices over several calls, and
 * LoadSprite checks it before the bundle. Unloading drops the bundle, its cached assets and, on a
 * full unload of the dictionary's bundle, the dictionary too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace AssetBundles
{
	// Local bundles come from StreamingAssets/AssetBundles, server bundles from the CDN through WWWCacheLoader.
	// A bundle with variants is loaded as "<name>.<variant>" ("zkassets.2x") and asked for by its plain name.
	public static class AssetBundleManager
	{
		/// <summary>
		/// Raised after each slice of BuildSpriteDictionaryFromBundle with the fraction added so
		/// far; an empty or missing bundle reports 1.
		/// </summary>
		public static event Action<float> BuildSpriteDictionaryEvent;

		/// <summary>
		/// Once true, further builds return at once until a full unload of the dictionary's bundle
		/// sets it back to false.
		/// </summary>
		public static bool FinishedBuildingSpriteDictionary { get; private set; }

		private const string LOCAL_BUNDLES_FOLDER = "AssetBundles";
		private const int SPRITES_PER_FRAME = 40;
		private const int SERVER_BUNDLE_RETRIES = 2;
		private const float SERVER_BUNDLE_TIMEOUT_SECONDS = 30f;

		private static string _variant;
		private static HandleErrorDelegate _errorHandler;
		private static readonly Dictionary<string, AssetBundle> _bundles = new Dictionary<string, AssetBundle>();
		/// <summary>
		/// Keys are "&lt;bundle&gt;/&lt;asset&gt;:&lt;type name&gt;", so one asset asked for as two
		/// types is cached twice; UnloadAssetBundle drops entries by the "&lt;bundle&gt;/" prefix.
		/// </summary>
		private static readonly Dictionary<string, UnityEngine.Object> _assetCache = new Dictionary<string, UnityEngine.Object>();
		private static readonly Dictionary<string, Sprite> _spriteDictionary = new Dictionary<string, Sprite>();
		private static string _spriteDictionaryBundleName;
		private static Sprite[] _spritesToAdd;
		private static int _spritesAdded;

		/// <summary>
		/// An iterator: the assignments only run once the enumerator is stepped, so calling it
		/// without running it leaves the variant and the error handler unset.
		/// </summary>
		public static IEnumerator Initialise(string inVariant, HandleErrorDelegate inErrorHandler)
		{
			_variant = inVariant;
			_errorHandler = inErrorHandler;
			yield break;
		}

		public static IEnumerator LoadMultipleAssetBundles(List<string> inNames)
		{
			for (int i = 0; i < inNames.Count; i++)
			{
				yield return LoadAssetBundle(inNames[i]);
			}
		}

		public static IEnumerator LoadAssetBundle(string inName)
		{
			return LoadAssetBundle(inName, null);
		}

		/// <summary>
		/// A bundle already in the table reaches the callback in the same step with a null error; a
		/// new one costs one frame. A failed load is not stored, so a later call reads the file
		/// again.
		/// </summary>
		public static IEnumerator LoadAssetBundle(string inName, Action<AssetBundle, string> inCallback)
		{
			AssetBundle bundle;
			string error = null;
			if (!_bundles.TryGetValue(inName, out bundle))
			{
				bundle = AssetBundle.LoadFromFile(Path.Combine(Path.Combine(Application.streamingAssetsPath, LOCAL_BUNDLES_FOLDER), inName));
				if (bundle != null)
				{
					_bundles[inName] = bundle;
				}
				else
				{
					error = "AssetBundleManager: could not load the asset bundle " + inName;
					ReportError(error);
				}
				yield return null;
			}
			if (inCallback != null)
			{
				inCallback(bundle, error);
			}
		}

		// inVersion < 0: the version in the server's table of files
		public static void LoadServerAssetBundle(string inName, int inVersion, Action<string, AssetBundle, WWWCacheLoader.FileLoadOutcome, string> inCallback)
		{
			AssetBundle loaded;
			if (_bundles.TryGetValue(inName, out loaded))
			{
				inCallback(inName, loaded, WWWCacheLoader.FileLoadOutcome.SUCCESS, null);
				return;
			}
			// With 2 retries the loader makes up to three attempts of up to 30 s each. A WARNING
			// (older cached bytes) still yields a bundle and keeps its outcome; bytes Unity cannot
			// open become ERROR.
			WWWCacheLoader.LoadFromCacheOrDownload(inName, (string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg) =>
			{
				AssetBundle bundle = null;
				if (inBytes != null)
				{
					bundle = AssetBundle.LoadFromMemory(inBytes);
					if (bundle != null)
					{
						_bundles[inName] = bundle;
					}
					else
					{
						inOutcome = WWWCacheLoader.FileLoadOutcome.ERROR;
						inMsg = "AssetBundleManager: " + inFilename + " is not an asset bundle";
					}
				}
				inCallback(inFilename, bundle, inOutcome, inMsg);
			}, SERVER_BUNDLE_RETRIES, SERVER_BUNDLE_TIMEOUT_SECONDS, inVersion);
		}

		public static void UnloadAssetBundle(string inName, bool inUnloadAllLoadedObjects)
		{
			// Resolves plain or variant names, so "ui" unloads "ui.2x" when only the variant is
			// loaded; an unknown name does nothing.
			string bundleName = FindBundleName(inName);
			if (bundleName == null)
			{
				return;
			}
			_bundles[bundleName].Unload(inUnloadAllLoadedObjects);
			// The dictionary's sprites belong to this bundle's objects, so only a full unload
			// clears them; both names are resolved alike to match plain and variant forms.
			if (inUnloadAllLoadedObjects && _spriteDictionaryBundleName != null && FindBundleName(_spriteDictionaryBundleName) == bundleName)
			{
				_spriteDictionary.Clear();
				_spritesToAdd = null;
				_spriteDictionaryBundleName = null;
				FinishedBuildingSpriteDictionary = false;
			}
			_bundles.Remove(bundleName);
			// Keys are copied first because removing entries while enumerating Keys throws.
			List<string> cachedKeys = new List<string>(_assetCache.Keys);
			foreach (string key in cachedKeys)
			{
				if (key.StartsWith(bundleName + "/"))
				{
					_assetCache.Remove(key);
				}
			}
		}

		// one slice of the bundle's sprites per call: call until FinishedBuildingSpriteDictionary
		public static IEnumerator BuildSpriteDictionaryFromBundle(string inName)
		{
			if (FinishedBuildingSpriteDictionary)
			{
				yield break;
			}
			if (_spritesToAdd == null)
			{
				AssetBundle bundle = FindBundle(inName);
				if (bundle == null)
				{
					ReportError("AssetBundleManager: no asset bundle " + inName + " to build the sprite dictionary from");
				}
				_spriteDictionaryBundleName = inName;
				// A missing bundle becomes an empty build that finishes on this call, so callers
				// looping on FinishedBuildingSpriteDictionary stop.
				_spritesToAdd = (bundle != null) ? bundle.LoadAllAssets<Sprite>() : new Sprite[0];
				_spritesAdded = 0;
			}

			// Example: 100 sprites give slices ending at 40, 80 and 100, with progress 0.4, 0.8
			// and 1 over three calls.
			int end = Math.Min(_spritesAdded + SPRITES_PER_FRAME, _spritesToAdd.Length);
			for (; _spritesAdded < end; _spritesAdded++)
			{
				Sprite sprite = _spritesToAdd[_spritesAdded];
				_spriteDictionary[sprite.name] = sprite;
			}

			float progress = (_spritesToAdd.Length == 0) ? 1f : (float) _spritesAdded / _spritesToAdd.Length;
			if (_spritesAdded >= _spritesToAdd.Length)
			{
				_spritesToAdd = null;
				FinishedBuildingSpriteDictionary = true;
			}
			if (BuildSpriteDictionaryEvent != null)
			{
				BuildSpriteDictionaryEvent(progress);
			}
			yield return null;
		}

		public static Sprite LoadSprite(string inBundleName, string inName, bool inCache = true)
		{
			Sprite sprite;
			// The dictionary only answers for the exact bundle name it was built from; any other
			// name, or a sprite it lacks, goes to the variant bundle.
			if (inBundleName == _spriteDictionaryBundleName && _spriteDictionary.TryGetValue(inName, out sprite))
			{
				return sprite;
			}
			return LoadAssetVariant<Sprite>(inBundleName, inName, inCache);
		}

		public static void LoadSpriteVariantIntoImage(string inBundleName, string inName, Image inImage)
		{
			Sprite sprite = LoadAssetVariant<Sprite>(inBundleName, inName);
			if (sprite != null)
			{
				inImage.sprite = sprite;
			}
		}

		public static T LoadAssetVariant<T>(string inBundleName, string inName, bool inCache = true) where T : UnityEngine.Object
		{
			return LoadAssetFromBundle<T>(inBundleName + "." + _variant, inName, inCache);
		}

		public static T LoadAsset<T>(string inBundleName, string inName, bool inCache = true) where T : UnityEngine.Object
		{
			// Falls back to the plain name when neither form is loaded, so the miss is reported
			// under it.
			return LoadAssetFromBundle<T>(FindBundleName(inBundleName) ?? inBundleName, inName, inCache);
		}

		public static bool IsAssetBundleVariantLoaded(string inBundleName)
		{
			return _bundles.ContainsKey(inBundleName + "." + _variant);
		}

		public static bool DoesAssetBundleVariantContainAsset(string inBundleName, string inName)
		{
			AssetBundle bundle;
			return _bundles.TryGetValue(inBundleName + "." + _variant, out bundle) && bundle.Contains(inName);
		}

		private static T LoadAssetFromBundle<T>(string inBundleName, string inName, bool inCache) where T : UnityEngine.Object
		{
			string key = inBundleName + "/" + inName + ":" + typeof(T).Name;
			UnityEngine.Object cached;
			// A cached object that Unity has since destroyed compares equal to null and is loaded
			// again.
			if (_assetCache.TryGetValue(key, out cached) && cached != null)
			{
				return (T) cached;
			}

			AssetBundle bundle;
			if (!_bundles.TryGetValue(inBundleName, out bundle))
			{
				ReportError("AssetBundleManager: asset bundle " + inBundleName + " is not loaded (asked for " + inName + ")");
				return null;
			}
			T asset = bundle.LoadAsset<T>(inName);
			if (asset == null)
			{
				ReportError("AssetBundleManager: no " + typeof(T).Name + " " + inName + " in " + inBundleName);
			}
			else if (inCache)
			{
				// Only found assets are cached, so a missing one is looked up and reported on
				// every call.
				_assetCache[key] = asset;
			}
			return asset;
		}

		// the loaded bundle of that exact name, or else its current variant
		private static string FindBundleName(string inName)
		{
			if (_bundles.ContainsKey(inName))
			{
				return inName;
			}
			string variantName = inName + "." + _variant;
			return _bundles.ContainsKey(variantName) ? variantName : null;
		}

		private static AssetBundle FindBundle(string inName)
		{
			string bundleName = FindBundleName(inName);
			return (bundleName != null) ? _bundles[bundleName] : null;
		}

		private static void ReportError(string inMessage)
		{
			if (_errorHandler != null)
			{
				_errorHandler(inMessage, true);
			}
		}
	}
}
