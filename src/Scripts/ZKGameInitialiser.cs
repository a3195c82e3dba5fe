/*
 * Boots the game in two tracks that can finish in either order. InitialiseGame sets up locale,
 * device sizes and the platform layer, then starts loading local bundles on a hidden object that
 * persists across scenes. LoadServerAssetBundles requests the server bundles separately and counts
 * each one that completes. Each track sets its own static flag, and the one that finishes last
 * loads the main scene. LoadMainScene loads two scenes additively, raises
 * OnMainSceneLoadedWithClientAndServerABs and destroys the helper object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using lib.utils;
using lib.locale;
using AssetBundles;

public class ZKGameInitialiser : MonoBehaviour
{
	public const int LIVE = ServerInterfaceClass.eVersionLive;
	public static LoadingScreenEventHandler ScreenLoadingEvent ;

	public static event System.EventHandler OnMainSceneLoadedWithClientAndServerABs ;


	/// <summary>
	/// These internal dimensions are passed to DeviceDetailsClass.Make as its defaults.
	/// </summary>
	private const int INTERNAL_WIDTH = 570, INTERNAL_HEIGHT = 760 ;
	private static readonly List<string> LOAD_ON_START_AB_NAMES = new List<string>
	{
		"zkalertprefabs"
	} ;
	/// <summary>
	/// Used when ContentScaleFactor equals 1. Any other factor selects the 2x list.
	/// </summary>
	private static readonly List<string> LOAD_ON_START_AB_NAMES_1X = new List<string>
	{
		"zkascension.1x",
		"zkassets.1x",
		"zkcaustics.1x",
		"zkpond.1x"
	} ;
	private static readonly List<string> LOAD_ON_START_AB_NAMES_2X = new List<string>
	{
		"zkascension.2x",
		"zkassets.2x",
		"zkcaustics.2x",
		"zkpond.2x"
	} ;
	private const string MAIN_SCENE_AB_NAME = "mainscene" ;
	public const string MAIN_SCENE_NAME = "main" ;
	public const string MAIN_SCENE_ADDITIVE_VARIANT_NAME = "main_additiveVariant_ZK1" ;
	/// <summary>
	/// The keys are base names, and the scale suffix is appended when a bundle is requested. A true
	/// value marks a bundle whose failure is reported and stops startup from counting it.
	/// </summary>
	private static readonly Dictionary<string, bool> LOAD_ON_START_SERVER_AB_INFO = new Dictionary<string, bool>
	{
		{ "server_zkshop", true },
		{ "server_zkskins", true }
	} ;

	/// <summary>
	/// Only completions that count toward progress are tallied. Startup proceeds when this equals
	/// the dictionary's count.
	/// </summary>
	private static int _numCompletedServerAssetBundles = 0 ;


	private static bool _finishedLoadingLocalClientAssets = false ; // had to add these cuz some AB's fail to download, and we do still want the game to run
	private static bool _finishedLoadingServerAssets = false ;

	/// <summary>
	/// Created on first access and kept alive across scene loads, so the loading coroutines keep
	/// running.
	/// </summary>
	private static ZKGameInitialiser Obj
	{
		get
		{
			if (_objForGetterOnly == null)
			{
				_objForGetterOnly = new GameObject("ZKGameInitialiser").AddComponent<ZKGameInitialiser>() ;
				DontDestroyOnLoad(_objForGetterOnly) ;
			}
			return _objForGetterOnly ;
		}
	}
	private static ZKGameInitialiser _objForGetterOnly = null ;

	public static void InitialiseGame()
	{
		OfflineLoc.Initialise() ;
		DeviceDetailsClass.Make ( inDefaultInternalWidth: INTERNAL_WIDTH, inDefaultInternalHeight: INTERNAL_HEIGHT ) ;
		Common.OutputAppendText("cSTEP 1") ;
		GameClass.CurrentCStep = 1 ;

		PlatformInterfaceClass.Initialise() ; // NOTE: Depends on DeviceDetailsClass values. Must be after ^
		Obj.StartCoroutine ( Obj.LoadLocalClientAssets() ) ;
	}

	public static void LoadServerAssetBundles()
	{
		foreach ( KeyValuePair<string, bool> kvp in LOAD_ON_START_SERVER_AB_INFO )
		{
			// The result is the key, a dot and ContentScaleFactorAsString. For example, a factor
			// string of "2x" gives "server_zkshop.2x".
			string name = kvp.Key + '.' + DeviceDetailsClass.Obj.ContentScaleFactorAsString ;
			bool type = kvp.Value ;
			AssetBundleManager.LoadServerAssetBundle (
				name, type ? -1 : 2, Obj.OnServerAssetBundleLoadedHandler
			) ;
		}
	}
	private void OnServerAssetBundleLoadedHandler
	(
		string inFilename,
		AssetBundle inAssetBundle,
		WWWCacheLoader.FileLoadOutcome inOutcome,
		string inMsg
	) {
		// Stays true unless an essential bundle fails, and only completions with it true are
		// counted.
		bool consumeError = true ;

		bool isSuccess = GameClass.ProcessServerFileLoadResult ( inOutcome, inMsg ) ;
		if ( !isSuccess )
		{
			// check for essential asset bundles before continuing with an error

			string nameSimple = inFilename ;
			// Strips the variant suffix before the lookup. For example, "server_zkshop.2x" has its
			// dot at index 13 and yields "server_zkshop". A name with no dot, or one that starts
			// with a dot, is looked up as it is.
			int i = inFilename.IndexOf('.') ;
			if (i > 0)
			{
				nameSimple = Common.SafeSubstring ( nameSimple, 0, i ) ;
			}

			bool willStartGameIsFare = false ;
			bool doesExist = LOAD_ON_START_SERVER_AB_INFO.TryGetValue ( nameSimple, out willStartGameIsFare ) ;
			// An essential failure is reported and never counted, so the tally cannot reach the
			// total and neither track starts LoadMainScene. A failed bundle missing from the
			// dictionary still counts.
			if ( doesExist && willStartGameIsFare )
			{
				consumeError = false ; // cuz we want a player to know if this shit dont work

				GameClass.HandleError (
					"Loading of " + inFilename + " failed. Error: " + inMsg, true
				) ;
			}
			else
			{
				// Let the game carry on
			}
		} // errors

		if ( consumeError )
		{
			_numCompletedServerAssetBundles++ ;

			// notify progress to screen
			if ( ScreenLoadingEvent != null )
			{
				// Partial progress is scaled by 0.99, so only the final bundle reports exactly 1.
				// With two bundles, the first completion reports 0.495 and the second reports 1.
				float progress = ( _numCompletedServerAssetBundles == LOAD_ON_START_SERVER_AB_INFO.Count )
					? 1f
					: (float) _numCompletedServerAssetBundles / (float) LOAD_ON_START_SERVER_AB_INFO.Count * 0.99f
				;
				ScreenLoadingEvent(
					LoadingPhase.LOADING_SERVER_ASSETS, progress
				) ;
			}

			if ( _numCompletedServerAssetBundles == LOAD_ON_START_SERVER_AB_INFO.Count )
			{
				_finishedLoadingServerAssets = true ;

				// If the local track is still running, it loads the scene itself when it finishes.
				if ( _finishedLoadingLocalClientAssets )
				{
					Obj.StartCoroutine ( LoadMainScene() ) ;
				}
			}
		}
	} // OnServerAssetBundleLoadedHandler




	/// <summary>
	/// Runs these steps in order: initialise the bundle manager for the active variant, load the
	/// scaled background bundles with the shared ones, load the main scene bundle, and build the
	/// sprite dictionary from "zkassets". It then initialises audio, constructs GameClass and loads
	/// the main scene if the server track has already finished.
	/// </summary>
	private IEnumerator LoadLocalClientAssets()
	{
		bool is1x = ( DeviceDetailsClass.Obj.ContentScaleFactor == 1 ) ;
		string activeVariant = DeviceDetailsClass.Obj.ContentScaleFactorAsString ;

		// initialise the asset bundle manager
		yield return AssetBundleManager.Initialise ( activeVariant, GameClass.HandleError ) ;

		// load the background asset bundles
		List<string> abNamesToLoad = ( is1x ) ? LOAD_ON_START_AB_NAMES_1X : LOAD_ON_START_AB_NAMES_2X ;
		abNamesToLoad.AddRange ( LOAD_ON_START_AB_NAMES ) ;

		yield return AssetBundleManager.LoadMultipleAssetBundles ( abNamesToLoad ) ;

		// preload the main scene bundle and scene-based bundles, no need to do it
		// asynchronously as this will be done while other assets are being loaded
		yield return AssetBundleManager.LoadAssetBundle ( MAIN_SCENE_AB_NAME ) ;

		// preload the commonly used sprites
		AssetBundleManager.BuildSpriteDictionaryEvent += BuildSpriteDictionaryHandler ;
		// Keeps yielding the build step until the manager reports it is finished. The handler
		// sends the progress to the loading screen and is removed afterwards.
		while ( !AssetBundleManager.FinishedBuildingSpriteDictionary )
		{
			yield return AssetBundleManager.BuildSpriteDictionaryFromBundle ( "zkassets" ) ;
		}
		AssetBundleManager.BuildSpriteDictionaryEvent -= BuildSpriteDictionaryHandler ;

		// Set before the audio and GameClass steps, so a server completion after this point starts
		// LoadMainScene from the server handler.
		_finishedLoadingLocalClientAssets = true ;


		AudioClass.InitialiseAudio ( GameClass.HandleError ) ;

		if ( ScreenLoadingEvent != null )
		{
			ScreenLoadingEvent ( LoadingPhase.LOADING_AUDIO, 1f ) ;
			// The one-frame yield happens only when a loading screen is listening.
			yield return null ;
		}




		// when all the client assets are done, carry on - and initialise the game
		new GameClass() ;

		if ( _finishedLoadingServerAssets )
		{
			// Runs the scene load inline within this coroutine rather than starting a separate
			// one.
			yield return LoadMainScene() ;
		}
	}

	/// <summary>
	/// Calls to this method are compiled in only when NOT_ZK_LIVE is defined. Its loop visits the
	/// names from last to first with an empty body.
	/// </summary>
	[System.Diagnostics.Conditional ( "NOT_ZK_LIVE" )]
	private static void DebugAssertABNames ( List<string> inNames, string inVariant )
	{
		for ( int i = inNames.Count - 1; i >= 0; i-- )
		{
		}
	} // DebugAssertABNames

	private static void BuildSpriteDictionaryHandler ( float inProgress )
	{
		if ( ScreenLoadingEvent != null )
		{
			ScreenLoadingEvent ( LoadingPhase.LOADING_ASSET_BUNDLE, inProgress ) ;
		}
	}



	/// <summary>
	/// Fully loads the additive variant scene first, then loads the main scene additively while
	/// reporting progress. The progress is scaled by 0.99, so 0.5 is reported as 0.495, and it ends
	/// with an explicit 1.
	/// </summary>
	private IEnumerator LoadMainScene()
	{
		AsyncOperation mainSceneAdditiveVarOp = SceneManager.LoadSceneAsync ( MAIN_SCENE_ADDITIVE_VARIANT_NAME, LoadSceneMode.Additive ) ;
		while ( !mainSceneAdditiveVarOp.isDone )
		{
			yield return null ;
		}

		AsyncOperation loadMainSceneOp = SceneManager.LoadSceneAsync ( MAIN_SCENE_NAME, LoadSceneMode.Additive ) ;
		while ( !loadMainSceneOp.isDone )
		{
			if ( ScreenLoadingEvent != null )
			{
				ScreenLoadingEvent ( LoadingPhase.LOAD_MAIN_SCENE, Mathf.Clamp01 ( loadMainSceneOp.progress * 0.99f ) ) ;
			}
			yield return null ;
		}

		if ( ScreenLoadingEvent != null )
		{
			ScreenLoadingEvent ( LoadingPhase.LOAD_MAIN_SCENE, 1f ) ;
		}

		if ( OnMainSceneLoadedWithClientAndServerABs != null )
		{
			OnMainSceneLoadedWithClientAndServerABs ( this, System.EventArgs.Empty ) ;
		}
		// Destroying the helper object runs OnDestroy, which clears the static instance, so any
		// later Obj access creates a new helper.
		Destroy ( gameObject ) ;
	} // LoadMainScene

	private void OnDestroy()
	{
		// Clears the static instance only if it still points at this object.
		if ( _objForGetterOnly == this )
		{
			_objForGetterOnly = null ;
		}
	}
} // ZKGameInitialiser
