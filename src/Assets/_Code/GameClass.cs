/*
 * Drives the game client's start-up and its ongoing conversation with the game server, as a single
 * instance reached through Obj. The constructor moves the strict CurrentCStep counter to 2 and 3
 * and starts the server connection. The connect response moves the counter to 4 and 5 and loads
 * localisation, after which four JSON data files and the game start data are requested in
 * parallel. Every completion handler calls CheckForDataAndAssetsLoadComplete, which waits for all
 * gates, moves to step 6 and starts the game. Afterwards FrameUpdate sends queued pond sessions on
 * a timer, and CommunicationsTick_CompleteHandler applies each reply, while HandleError and
 * RequestGameRefresh reset and reload state.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using lib.utils;
using lib.locale;
using Holoville.HOTween;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Prime31;

public class GameClass
	{

	/// <summary>
	/// Setter-only start-up step shared by the whole class; the only accepted write is exactly one
	/// above the current value. The sequence is 2 and 3 in the constructor, 4 and 5 in
	/// ServerConnectResponseHandler and 6 in CheckForDataAndAssetsLoadComplete. RequestGameRefresh
	/// writes the backing field directly to go back to 5.
	/// </summary>
	public static int CurrentCStep
	{
		set
		{
			// We deliberately use strict ascending order of numbers to find calls
			// in unexpected sequence.
			if (value != _currentCStep+1)
			{
				// A wrong value is reported as a silent error and not stored, so the step stays
				// where it was; e.g. with the step at 3, assigning 5 logs the mismatch and leaves
				// 3.
				HandleError ("Trying to assign value: " + value + " when _currentCStep is: " + _currentCStep, true);
			}
			else
			{
				_currentCStep = value;
			}
		}
	}
	
	/// <summary>
	/// Time.time of the latest TryGetAllGameData call; the negative start value tells
	/// CheckForRetryDownloadData that no request has been made yet.
	/// </summary>
	private float _lastDataDownloadRequestTime = -1.0f;
	/// <summary>
	/// Days passed to the cache clean-up in PrepareToStartGame; it stays negative, and the clean-up
	/// is skipped, unless the server connect reply carries cacheExpiryInDays.
	/// </summary>
	private int _cacheExpiryInDays = -1;
	/// <summary>
	/// Common.getTimer value at construction; the interstitial timing divides the difference from
	/// it by 1000 to get whole seconds.
	/// </summary>
	private int _gameStartTime = -1;

	/// <summary>
	/// Server timestamp from the "t" field of the game start data, paired with the realtime reading
	/// below to derive ServerTimeNow.
	/// </summary>
	private int _serverTimeAtGameStart;
	private float _unityRealTimeAtStartup;

	private int _serverRetryConnect; // how many times we've retried connecting to server, 0 initially, then 1,2,3...
	
	/// <summary>
	/// Last known reachability; FrameUpdate pushes it to the server interface only when it changes.
	/// </summary>
	private bool _internetReachable;
	private float _lastInternetReachabilityCheck;
	/// <summary>
	/// Alert opened for a load failure; while it is set CheckForRetryDownloadData will not open
	/// another one, and AskForRetry's button clears it before retrying.
	/// </summary>
	private AlertClass _loadingScreenDataLoadAlert;
	
	private bool _deactivated;
	/// <summary>
	/// When true, an offline connect result is accepted instead of scheduling the retry alert; the
	/// retry button sets it back to false.
	/// </summary>
	private bool _allowServerOffline;
	
	/// <summary>
	/// Seconds between communication ticks, compared with Time.time in FrameUpdate; the large start
	/// value keeps ticks away until CommunicationsStartTicking converts the server's millisecond
	/// interval.
	/// </summary>
	private float _communicationsTickInterval = 90000.0f;
	/// <summary>
	/// Time.time of the latest tick; the initializer reads the clock when the instance is
	/// constructed.
	/// </summary>
	private float _communicationsTickLast = Time.time;
	
	private ServerInterfaceClass _serverPhp;
	
	/// <summary>
	/// One flag per piece of data checked by AllNonLocServerDataLoaded, each set by its own
	/// completion handler; only this one is cleared again, by RequestGameRefresh, so a refresh
	/// reloads just the game start data.
	/// </summary>
	private bool _completedLoadGameStartData = false;
	
	private bool _completedPondData = false;
	private bool _completedGemsData = false;
	private bool _completedItemData = false;
	private bool _completedGameServicesData = false;

	/// <summary>
	/// The last two start-up gates, each set once by a handler that unsubscribes itself.
	/// </summary>
	private bool _gameControllerAwakeCoroutineCompleted = false;
	private bool _mainSceneLoadedWithClientAndServerABs = false;

	/// <summary>
	/// Cap on error reports sent to the server; the static counter restarts at 0 in
	/// PrepareToStartGame, so the cap applies per game start.
	/// </summary>
	private const int LIVE_MAX_ERROR_COUNT = 10;
	private static int _currentCStep = 0;
	private static int _liveReportErrorCount = 0;

	private GameDataClass _gameData;											
											
	/// <summary>
	/// Loading progress listener; ClearLoadingScreen sets it to null so nothing reports to a
	/// removed loading screen.
	/// </summary>
	public static LoadingScreenEventHandler LoadingScreenEvent;
	public static EventHandler ServerInitialiseFailedEvent;
	public event EventHandler ServerFriendsDataReadyEvent;//raised when we've finished calling the platform to get this player's friends

	public event EventHandler StartGameEvent;//we trigger this when the starting scene has been put in place
	
	private JSONNode _pondData;
	private JSONNode _gemsData;
	private JSONNode _itemData;
	private JSONNode _gameServicesData;
	/// <summary>
	/// Prices split from the item with id SLT in the item data, in their listed order.
	/// </summary>
	private string[] _slotPriceList;
	/// <summary>
	/// Friend entries from the last successful server friends request; a new ok reply replaces the
	/// whole list rather than merging.
	/// </summary>
	private List<JSONClass> _serverFriendsData;
	/// <summary>
	/// Whole seconds of Time.unscaledTime when the friends request was last sent; used for the
	/// three-second reuse window.
	/// </summary>
	private int _timeOfLastGetServerFriendsData;

	/// <summary>
	/// Notification title cached by UpdateEggReadyNotifications for AddLocalEggReadyNotification.
	/// </summary>
	private string _labelOrTitle = string.Empty;
	/// <summary>
	/// Running request code for scheduled notifications; reset to 1 each time the notifications are
	/// rebuilt.
	/// </summary>
	private int _notificationCount = 1;

	private bool _communicationsTickEnabled;
	private bool _permissions = false;

	private bool _isNewUser = false;
	
	/// <summary>
	/// Single instance, set first in the constructor; HandleError does nothing while it is still
	/// null, and the static methods reach instance state through it.
	/// </summary>
	public static GameClass Obj;

	/// <summary>
	/// Pond captured in StartGame; IsPondCreated and the partner handling in the tick reply test
	/// it.
	/// </summary>
	private PondClass _screenPond;
	/// <summary>
	/// Time.time of the last forced tick in CommunicationsTickCheck.
	/// </summary>
	private float _lastExitOrPauseTriggered;
	
	/// <summary>
	/// End time and client start of the last session sent, carried across ticks so the order check
	/// in CommunicationsTickHandler also spans separate requests.
	/// </summary>
	private int _lastSessionEnd;
	private int _lastClientStart;
	
	/// <summary>
	/// Read lazily from the item data on first use; the index into it advances as interstitials are
	/// shown and stops at the last entry.
	/// </summary>
	JSONArray _interstitialTimeIntervals;
	int _currentInterstitialIntervalIndex;
	int _timeInSecondsLastInterstitialShown;
	
	// platform-dependent store links
	public const string ITUNES_CONNECT_APP_ID = "YOUR_ITUNES_APP_ID";
	public const string ITUNES_STORE_APP_URL = "https://itunes.apple.com/app/zen-koi/idYOUR_ITUNES_APP_ID?ls=1&mt=8";
	public const string IOS_APP_STORE_URL = "itms-apps://itunes.apple.com/app/idYOUR_ITUNES_APP_ID";
	public const string IOS_APP_STORE_RATING_URL = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_ITUNES_APP_ID";
	public const string GOOGLE_PLAY_STORE_APP_ID = "air.com.rendatix.zenkoi.android";
	public const string GOOGLE_PLAY_WEB_APP_URL = "https://play.google.com/store/apps/details?id=air.com.rendatix.zenkoi.android";
	public const string GOOGLE_PLAY_STORE_APP_URL = "market://details?id=air.com.rendatix.zenkoi.android";
	public const string AMAZON_STORE_APP_URL = "amzn://apps/android?p=air.com.rendatix.zenkoi.amazon";
	public const string ZEN_KOI_PAGE_URL = "https://www.pondgarden.example";

	public const int eVersionLive = 1;
	public const int eVersionTest = 2;
	public const int eVersionCode = 3;
	public const int eVersionDev = 4;//this must remain last so that the version check detects newer versions correctly

	public const int ETYPE_PARTNER = 1;
	public const int ETYPE_TREASURE = 2;//no longer used in Zen Koi as of v1.0.4

	private const float REACHABILITY_CHECK_INTERVAL = 1.0f;		// seconds
	private const float DATA_LOAD_TIMEOUT_SECONDS = 10.0f;		// seconds

	private const uint MINIMUM_GET_SERVER_FRIENDS_DATA_SECONDS = 3;	// seconds
	
	/// <summary>
	/// Sets up the singleton, the game data and the server connection; the response to Initialise
	/// arrives in ServerConnectResponseHandler, which carries start-up on.
	/// </summary>
	public GameClass ()
		{
		// Set before anything else so HandleError, which returns at once while Obj is null, can
		// log problems raised during the rest of construction.
		Obj = this;

		_gameStartTime = Common.getTimer();

		_deactivated = false;

		_serverFriendsData = new List<JSONClass> ();

		Input.multiTouchEnabled = false;

		Common.allowDebug = false;
		Common.allowTrace = false;

		CurrentCStep = 2;  //previously 1, but that is still in the splash screen

		Common.OutputAppendText ("cSTEP 2", 0x8000000u);	
		_gameData = new GameDataClass();
	
		Common.OutputAppendText ("cSTEP 3", 0x8000000u);
		CurrentCStep = 3;

		// The server interface reports problems through this class's HandleError and logs through
		// Common.
		_serverPhp = new ServerInterfaceClass((HandleErrorDelegate) HandleError, (OutputAppendTextDelegate) Common.OutputAppendText);
		// Listeners are attached before Initialise starts the connection; the connect result
		// itself comes back through ServerConnectResponseHandler.
		SetupServerEventListeners();
		_serverPhp.Initialise (ServerConnectResponseHandler);

		// Two of the gates checked by CheckForDataAndAssetsLoadComplete; each handler removes
		// itself after firing once.
		ZKGameInitialiser.OnMainSceneLoadedWithClientAndServerABs += OnMainSceneLoadedWithClientAndServerABsHandler;
		GameController.OnAwakeCoroutineCompleted += OnGameControllerAwakeCoroutineCompletedHandler;
		}
	
	
	/// <summary>
	/// Starts the analytics session and logs the START screen; GameController.Obj must already hold
	/// an Analytics instance.
	/// </summary>
	public void InitialiseAnalytics() 
		{
		 GameController.Obj.Analytics.StartSession();
		 GameController.Obj.Analytics.LogScreen("START");
		}

	/// <summary>
	/// These two server responses stay subscribed for the life of the instance, unlike the
	/// request-specific handlers below, which add and remove themselves per request.
	/// </summary>
	void SetupServerEventListeners()
		{
		_serverPhp.ServerResponseUpdateServerFriendsData += UpdateServerFriendsData_CompleteHandler;
		_serverPhp.ServerResponseCommunicationsTick += CommunicationsTick_CompleteHandler;
		}
	
	/// <summary>
	/// Guarded on game data because FlagMusic and FlagSound read its preference bits.
	/// </summary>
	private void OnStageActivated ()
		{
		if ( _gameData != null )
			{
			AudioClass.MusicOn = FlagMusic;
			AudioClass.SoundOn = FlagSound;
			CommunicationsResumeTicking();
			}
		}

	/// <summary>
	/// Pausing ticks also closes the open pond session through CommunicationsPauseTicking.
	/// </summary>
	private void OnStageDeactivated ()
		{
		AudioClass.MusicOn = false;
		AudioClass.SoundOn = false;
		
		CommunicationsPauseTicking();
		}
	
	//This gets updated in GameController.Update
	public void FrameUpdate ()
		{
		float time = Time.time;
		
		//communications
		if ( time >= _communicationsTickLast + _communicationsTickInterval )
			{
			// The tick handler normally resets _communicationsTickLast to now; it returns early
			// without doing so while the pond fish is missing.
			CommunicationsTickHandler();
			// After the first tick the interval is never allowed below 20 seconds.
			if ( _communicationsTickInterval < 20.0f )
				_communicationsTickInterval = 20.0f;

			// Advances in whole intervals so a skipped tick fires once instead of every frame;
			// e.g. interval 30, last 0 and now 95 leave last at 90, with the next tick due at 120.
			while ( time >= _communicationsTickLast + _communicationsTickInterval )
				_communicationsTickLast += _communicationsTickInterval;
			}
			
		if ( _serverPhp != null )
			_serverPhp.FrameUpdate();
		
		//Stuff that needs to only be updated when certain flags are true - e.g. when we're not paused or inPopup
		PondClass.Obj.FrameUpdate();
		
		// update server reachability
		if ( ServerPhp != null && time > _lastInternetReachabilityCheck + REACHABILITY_CHECK_INTERVAL )
			{ 
			// Reachability is polled at most once per REACHABILITY_CHECK_INTERVAL, and only a
			// change is forwarded to the server interface.
			_lastInternetReachabilityCheck = time;
			bool internetReachable = Application.internetReachability != NetworkReachability.NotReachable;
			if ( _internetReachable != internetReachable )
				{
				_internetReachable = internetReachable;
				ServerPhp.InternetReachableNow = _internetReachable;
				}
			}
		}

	/// Check if we did not receive the data in a specified timeout. Request again if we didn't.
	public	void	CheckForRetryDownloadData ()
		{
		// Retries when any non-localisation data is still missing, a request was made, more than
		// ten seconds passed since it and no load alert is open; e.g. requested at 5.0 s, a call
		// at 15.1 s opens the retry alert, whose button calls TryGetAllGameData for the missing
		// parts only.
		if ( !AllNonLocServerDataLoaded
			&& _lastDataDownloadRequestTime > 0
			&& Time.time - _lastDataDownloadRequestTime > DATA_LOAD_TIMEOUT_SECONDS
			&& _loadingScreenDataLoadAlert == null )
			{
			AskForRetry (TryGetAllGameData);
			}
		}
	
	/// <summary>
	/// Reuses the cached list when the last request was under three seconds ago and the list is
	/// non-empty, raising ServerFriendsDataReadyEvent at once. Otherwise it sends a new request
	/// with a waiting alert whose inSecondsTimeout expiry ends in the same completion handler.
	/// </summary>
	public void GetServerFriendsData (float inSecondsTimeout)
		{
		if ( SecondsSinceLastGetServerFriendsData() < MINIMUM_GET_SERVER_FRIENDS_DATA_SECONDS
		     && _serverFriendsData != null && _serverFriendsData.Count > 0 )
			{
			if ( ServerFriendsDataReadyEvent != null )
				ServerFriendsDataReadyEvent(this, EventArgs.Empty);
			}
		else
			{
			// Subscribed per request; GetServerFriendsData_CompleteHandler removes it again
			// whether the reply or the timeout comes first.
			_serverPhp.ServerResponseGetServerFriendsData += GetServerFriendsData_CompleteHandler;
			_timeOfLastGetServerFriendsData = (int)Time.unscaledTime;
			_serverPhp.GetServerFriendsData ();
			AlertManager.ShowWaitingForServerAlert (Loc.T ("Retrieving friends data...", "IDS_WFS_GET_FRIENDS_DATA"), GetServerFriendsDataTimeout, inSecondsTimeout);
			}
		}
	
	/// <summary>
	/// Passes nulls so the completion handler takes its no-data branch: listeners are told the data
	/// is ready and get whatever the list already held.
	/// </summary>
	private	void	GetServerFriendsDataTimeout()
		{
		GetServerFriendsData_CompleteHandler (null, null);
		}
	
	/// <summary>
	/// Removes its subscription and hides the waiting alert on every path. An ok reply replaces the
	/// list with the returned friends array and raises the ready event; a null event from the
	/// timeout raises the event with the old list; any other result raises nothing.
	/// </summary>
	public	void	GetServerFriendsData_CompleteHandler (object inSender, ServerResponseEventArgs inEvent )
		{
		Obj.ServerPhp.ServerResponseGetServerFriendsData -= GetServerFriendsData_CompleteHandler;
		AlertManager.HideWaitingForServerAlert();

		if ( inEvent != null )
			{
			URLVariables result = inEvent.data;

			//NOTE: We can also parse error and warning here at the same time as result.
			if ( result.getSingleValue("result") == "ok" ) 
				{
				// Cleared only once the result is known to be ok, so a failed reply keeps the
				// earlier list.
				_serverFriendsData.Clear();

				JSONArray friendList = JSON.Parse(result.getSingleValue("friends")).AsArray;
				foreach (JSONClass friendData in friendList)
					{
					_serverFriendsData.Add(friendData);
					}
			
				if (ServerFriendsDataReadyEvent != null)
					ServerFriendsDataReadyEvent(this, EventArgs.Empty);
				}
			}
		else
			{
			if ( ServerFriendsDataReadyEvent != null )
				ServerFriendsDataReadyEvent(this, EventArgs.Empty);
			}
		}

	public List<JSONClass> ServerFriendsData
		{
		get
			{
			return _serverFriendsData;
			}
		}
	
	/// <summary>
	/// Truncated to whole seconds; before any request the stored time is 0, so early calls can see
	/// a small value, but the still-empty list forces a request anyway.
	/// </summary>
	private int SecondsSinceLastGetServerFriendsData ()
		{
		return (int)Time.unscaledTime - _timeOfLastGetServerFriendsData;
		}
	
	public void ResetAccount()
		{
		}
	
	/// <summary>
	/// Resets local state, asks the server to restore the game under inUid and shows a waiting
	/// alert; the server reply and the alert timeout both end in ResetOrRestoreAccountHandler.
	/// </summary>
	public void RestoreAccount(string inUid)
		{
		PrepareForGameReset();

		_serverPhp.ServerResponseRestoreGameOverExistingID += ResetOrRestoreAccount_CompleteHandler;
		_serverPhp.RestoreGameOverExistingID(inUid);
		
		AlertManager.ShowWaitingForServerAlert(Loc.T("Restoring Game...", "IDS_WFS_RESTORING_GAME"), ResetOrRestoreAccountHandler, DATA_LOAD_TIMEOUT_SECONDS);
		}

	private void ResetOrRestoreAccount_CompleteHandler (object sender, EventArgs e)
		{
		ResetOrRestoreAccountHandler();
		}
	
	/// <summary>
	/// Runs for the reply and for the timeout alike, so RequestGameRefresh follows either way; both
	/// reset and restore subscriptions are removed because both paths share this handler.
	/// </summary>
	private void ResetOrRestoreAccountHandler ()
		{
		AlertManager.HideWaitingForServerAlert();
	
		_serverPhp.ServerResponseResetAccount -= ResetOrRestoreAccount_CompleteHandler;
		_serverPhp.ServerResponseRestoreGameOverExistingID -= ResetOrRestoreAccount_CompleteHandler;
	
		RequestGameRefresh();
		}

		
	/// <summary>
	/// Removing before adding keeps a single subscription when this is called again before the last
	/// reply, e.g. from a retry or a refresh.
	/// </summary>
	public void GetGameStartData()
		{
		_serverPhp.ServerResponseGetGameStartData -= GetGameStartData_CompleteHandler;
		_serverPhp.ServerResponseGetGameStartData += GetGameStartData_CompleteHandler;
		
		Common.OutputAppendText ("\n GetGameStartData(): calling Php.GetGameStartData.", 0x100000);
		_serverPhp.GetGameStartData ();
		}
	

	/// <summary>
	/// Any result other than ok, ok_newUser or ok_unauthorized is a non-silent error, which resets
	/// the game and offers a refresh. The unauthorized alert is kept in
	/// _loadingScreenDataLoadAlert, which also stops CheckForRetryDownloadData from opening its own
	/// retry alert.
	/// </summary>
	private void GetGameStartData_CompleteHandler (object sender, EventArgs e)
		{
		ServerResponseEventArgs evt = (ServerResponseEventArgs)e;
		_serverPhp.ServerResponseGetGameStartData -= GetGameStartData_CompleteHandler;
		
		Common.OutputAppendText ("\n Game.as::GetGameStartData_CompleteHandler: start", 0x100000);
		
	
		// A null reply or one without data is ignored here; the data-load timeout checked in
		// CheckForRetryDownloadData covers it.
		if ( evt != null && evt.data != null )
			{
			URLVariables resultData = evt.data;
			string resultText;
			resultText = resultData.getSingleValue("result");
			
			if ( resultText == "ok" || resultText == "ok_newUser" )
				{
				ProcessGameStartData (resultData);
				}
			else if ( resultText == "ok_unauthorized" )
				{
				_loadingScreenDataLoadAlert = AlertManager.ShowAlert("You are not authorised to use this game server. Please talk to Morgan.", null, AlertClass.Type.ALERT_STOP);
				}
			else
				{
				HandleError ("GetGameStartData_CompleteHandler: unknown result value " + resultText);
				}
			}
		}
	
	/// <summary>
	/// Shows a one-button alert and keeps it in _loadingScreenDataLoadAlert; the button clears the
	/// field before calling inRetryFunction so a second failure can open a fresh alert.
	/// </summary>
	public void AskForRetry (UnityAction inRetryFunction)
		{
		_loadingScreenDataLoadAlert = 
		AlertManager.ShowAlert(Loc.T("Cannot connect to game server. Please check your internet connection and retry.", "IDS_GAMESTART_CONNECT_SERVER"), 
		                       null, 
		                       AlertClass.Type.ALERT_INFO, 
		                       new ButtonSpecifier [] { new ButtonSpecifier (Loc.T("Retry", "IDS_RETRY"), () => { _loadingScreenDataLoadAlert = null; inRetryFunction(); }) });			
		}
	
	
	/// <summary>
	/// Records the realtime clock and the server's "t" timestamp together so ServerTimeNow can add
	/// the elapsed real seconds later. If "t" is missing, a silent error is logged and the device's
	/// UTC clock is used instead.
	/// </summary>
	private void ProcessGameStartData( URLVariables inData )
		{
		_unityRealTimeAtStartup = Time.realtimeSinceStartup;
		
		string timeAsString = inData.getSingleValue("t", true);
		if ( timeAsString != null )
			{
			_serverTimeAtGameStart = Int32.Parse( timeAsString );
			}
		else
			{
			HandleError ("ProcessGameStartData() did not receive a single time value 't'.", true);
			_serverTimeAtGameStart = Common.ConvertToUnixTimestampInt( System.DateTime.UtcNow );
			}

		// Stored as pending; CheckForDataAndAssetsLoadComplete loads it into game data only once
		// every other gate has opened.
		_gameData.PendingData = inData;

		_isNewUser = inData.getSingleValue("result") == "ok_newUser";
		
		Common.OutputAppendText ("complete cSTEP 5f", 0x8000000u);
		_completedLoadGameStartData = true;
		CheckForDataAndAssetsLoadComplete();
		}

	/// <summary>
	/// One-shot: removes itself, opens its gate and rechecks whether loading is complete.
	/// </summary>
	private void OnMainSceneLoadedWithClientAndServerABsHandler(object o, EventArgs e)
		{
		ZKGameInitialiser.OnMainSceneLoadedWithClientAndServerABs -= OnMainSceneLoadedWithClientAndServerABsHandler;
		_mainSceneLoadedWithClientAndServerABs = true;
		CheckForDataAndAssetsLoadComplete();
		}

	private void OnGameControllerAwakeCoroutineCompletedHandler(object o, EventArgs e)
	{
		GameController.OnAwakeCoroutineCompleted -= OnGameControllerAwakeCoroutineCompletedHandler;
		_gameControllerAwakeCoroutineCompleted = true;
		CheckForDataAndAssetsLoadComplete();
	}

	/// <summary>
	/// Shared outcome filter for file loads, also handed to Loc.Load: SUCCESS passes, WARNING
	/// passes but is first reported as a silent error, and every other outcome fails, which leaves
	/// the caller's completion flag false so the file can be requested again.
	/// </summary>
	public static bool ProcessServerFileLoadResult(WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
	{
		if (inOutcome == WWWCacheLoader.FileLoadOutcome.WARNING)
		{
			HandleError(inMsg, true);
		}
		bool bOK = (inOutcome == WWWCacheLoader.FileLoadOutcome.SUCCESS || inOutcome == WWWCacheLoader.FileLoadOutcome.WARNING);
		return bOK;
	}

	private void PondDataLoadCompleteHandler(string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
	{
		// The completed flag drops any callback that arrives after this file has already been
		// accepted.
		if (!_completedPondData
			&& ProcessServerFileLoadResult(inOutcome, inMsg))
		{
			string rawData = System.Text.Encoding.UTF8.GetString(inBytes);
			_pondData = JSON.Parse(rawData);
			// Fish names are initialised from the patternNames array before the flag is set.
			FishNamesClass.Initialize(_pondData["patternNames"].AsArray);
			_completedPondData = true;
			// Snow is off unless the pond data has allowSnow; the value is read back through
			// Obj.PondData, the node just parsed.
			SnowParticleEmitter.AllowPondParticles = _pondData.ContainsKey("allowSnow") ? Obj.PondData["allowSnow"].AsBool : false;

			// Reports progress 1 for this phase, only if a loading screen is listening.
			if (LoadingScreenEvent != null)
				LoadingScreenEvent(LoadingPhase.DOWNLOADING_PONDDATA_JSON, 1);
			
			CheckForDataAndAssetsLoadComplete();
		}
	}

	private void GemsDataLoadCompleteHandler(string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
	{
		if (!_completedGemsData
			&& ProcessServerFileLoadResult(inOutcome, inMsg))
		{
			string rawData = System.Text.Encoding.UTF8.GetString(inBytes);
			_gemsData = JSON.Parse(rawData);
			_completedGemsData = true;

			if (LoadingScreenEvent != null)
				LoadingScreenEvent(LoadingPhase.DOWNLOADING_GEMSDATA_JSON, 1);
			
			CheckForDataAndAssetsLoadComplete();
		}
	}

	/// <summary>
	/// Returns the pearls_18_27 array from the item data; CheckForDataAndAssetsLoadComplete uses it
	/// to start the in-app store.
	/// </summary>
	public JSONNode GetItemDataPearls() 
	{ 
		JSONArray itemDataPearls = ItemData["pearls_18_27"].AsArray;
		return itemDataPearls;
	}

	private void ItemDataLoadCompleteHandler(string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
	{
		if (!_completedItemData
			&& ProcessServerFileLoadResult(inOutcome, inMsg))
		{
			string rawData = System.Text.Encoding.UTF8.GetString(inBytes);
			_itemData = JSON.Parse(rawData);

			JSONArray itemList = _itemData["items"].AsArray;
			// Walks from the end and stops at the first match, so if several items have id SLT the
			// last one in the file wins. Its comma-separated price becomes the slot price list,
			// e.g. "100,250,500" gives three strings.
			for (int i = itemList.Count - 1; i >= 0; --i)
			{
				JSONNode item = itemList[i];
				if (item["id"].Value.Equals("SLT"))
				{
					_slotPriceList = item["price"].Value.Split(new char[] { ',' });
					break;
				}
			}
			
			if (LoadingScreenEvent != null)
				LoadingScreenEvent(LoadingPhase.DOWNLOADING_ITEMDATA_JSON, 1);

			_completedItemData = true;
			CheckForDataAndAssetsLoadComplete();
		}
	}

	private void GameServicesDataLoadCompleteHandler(string inFilename, byte[] inBytes, WWWCacheLoader.FileLoadOutcome inOutcome, string inMsg)
	{
		if (!_completedGameServicesData
			&& ProcessServerFileLoadResult(inOutcome, inMsg))
		{
			string rawData = System.Text.Encoding.UTF8.GetString(inBytes);
			_gameServicesData = JSON.Parse(rawData);
			_completedGameServicesData = true;

			// If game services are already signed in, sync now; otherwise
			// GameServicesConnectedHandler syncs when the connection arrives, since it checks that
			// this data exists.
			if (GameServicesClass.Initialised && GameServicesClass.Authenticated)
			{
				SyncAchievementsAndLeaderboards();
			}
			
			if (LoadingScreenEvent != null)
				LoadingScreenEvent(LoadingPhase.DOWNLOADING_GAMESERVICESDATA_JSON, 1);

			CheckForDataAndAssetsLoadComplete();
		}
	}
	
	/// <summary>
	/// True once pond, gems, item and game services data and the game start data have all arrived;
	/// localisation is checked separately by the caller.
	/// </summary>
	private bool AllNonLocServerDataLoaded { 
		get
		{
			return (_completedPondData && _completedGemsData && _completedItemData && _completedGameServicesData && _completedLoadGameStartData);
		}
	}

	/// <summary>
	/// Called by every loading handler; it does nothing until the last gate opens, so whichever
	/// handler arrives last starts the game. Gates: the five data pieces, localisation, the
	/// controller's awake coroutine, the main scene with its bundles, and a loading screen that is
	/// either absent or ready to close.
	/// </summary>
	public void CheckForDataAndAssetsLoadComplete ()
	{	
		if ( AllNonLocServerDataLoaded && Loc.Loaded && _gameControllerAwakeCoroutineCompleted 
			&& _mainSceneLoadedWithClientAndServerABs )
		{
			if ((ScreenLoadingClass.Obj == null) || ScreenLoadingClass.Obj.ReadyToCloseLoadingScene)
			{
				// Step 5 is set at the end of the connect handling and again by
				// RequestGameRefresh; being called at any other step is reported as a silent error
				// with a stack trace.
				if (_currentCStep == 5)
				{
					if (_loadingScreenDataLoadAlert != null)
					{
						_loadingScreenDataLoadAlert.Destroy ();
						_loadingScreenDataLoadAlert = null;
					}

					//Start The Snow Particle Screenspace Emitter If They're Enabled (All Ponds Start With Them Off)
					if (SnowParticleEmitter.AllowPondParticles) SnowParticleEmitter.Init ();

					//Initialise The Store
					JSONNode itemDataPearls = Obj.GetItemDataPearls ();
					
					// The store is started only when not yet initialised, so later refreshes skip
					// it.
					if (itemDataPearls != null && !IAP.Obj.IsInitialized())
					{
						IAP.Obj.StartStore(itemDataPearls);
					}

					// Pending data is set by each game start reply, so a refresh also restarts
					// ticking with the interval worked out below.
					if (GameData.HasPendingData)
					{
						GameData.LoadPendingData ();

						//Load Server Pond Settings
						int highQualityInterval = 30000;	//milliseconds
						int normalQualityInterval = 90000;	//milliseconds
						JSONNode ponDataJsonNode = Obj.PondData;
						if (ponDataJsonNode != null)
						{
							if (ponDataJsonNode.ContainsKey ("highQualityInterval")) highQualityInterval = ponDataJsonNode["highQualityInterval"].AsInt;
							if (ponDataJsonNode.ContainsKey ("normalQualityInterval")) normalQualityInterval = ponDataJsonNode["normalQualityInterval"].AsInt;
						}

						// Paying players use the high quality interval; e.g. with no overrides in
						// the pond data that is 30000 ms instead of 90000, which
						// CommunicationsStartTicking turns into 30 or 90 seconds.
						int millisecondsBetweenTicks = normalQualityInterval;
						if ((GameData.PreferenceFlags & GameDataClass.PAYING_BIT) != 0)
						{
							millisecondsBetweenTicks = highQualityInterval;
						}

						CommunicationsStartTicking (millisecondsBetweenTicks);
					}
					
					Common.OutputAppendText ("cSTEP 6", 0x8000000u);
					// Moves from 5 to 6; RequestGameRefresh puts the step back to 5 so this path
					// can run again.
					CurrentCStep = 6;

					PrepareToStartGame();
				}
				else
				{
					HandleError("Calling GameClass::CheckForDataAndAssetsLoadComplete when _currentCStep is: " + _currentCStep + ", stack trace: " + StackTraceUtility.ExtractStackTrace(), true );
				}
			}
		}
	}

	public bool IsNewUser()
	{
		return _isNewUser;
	}

	/// <summary>
	/// Initialises Facebook and attaches its handlers only on the first call; StartGame calls this
	/// every time the game starts, including after refreshes.
	/// </summary>
	private void InitialiseSocialPlatform()
	{
		if (!FacebookClass.Obj.Initialised)
		{
			FacebookClass.Obj.Initialise((HandleErrorDelegate) HandleError);
			FacebookClass.Obj.FacebookConnectedHandler += FacebookConnectedHandler;
			FacebookClass.Obj.FacebookConnectionFailedGeneric += FacebookConnectionFailedGeneric;
			FacebookClass.Obj.FriendProfilesReceived += FacebookGetFriendProfilesHandler;
		}
	}

	/// <summary>
	/// Always returns true; the outcome arrives later through the handlers attached in
	/// InitialiseSocialPlatform.
	/// </summary>
	public bool LogIntoOutOfFacebook(bool inLogin)
	{
		if (inLogin)
			FacebookClass.Obj.Connect();
		else
			FacebookClass.Obj.Disconnect();

		return true;
	}

	/// <summary>
	/// Static because it is attached to the static GameServicesClass event. It records the services
	/// id first, then syncs only when game data and the services data file are both present; if
	/// that file is still loading, its load handler does the sync.
	/// </summary>
	private static void GameServicesConnectedHandler(object sender, EventArgs e)
	{
		Obj.AddGameServicesIdToCurrentSessionAction();

		if (Obj != null && Obj.GameData != null && Obj._gameServicesData != null)
		{
			Obj.SyncAchievementsAndLeaderboards();
		}
	}

	/// <summary>
	/// Adds a SET_GPG_ID action with the new id to the current session and ticks at once, but only
	/// when the id differs from the one the server already has; reconnecting with the same id sends
	/// nothing. The login info panel is removed in either case.
	/// </summary>
	private void AddGameServicesIdToCurrentSessionAction()
	{
		if (_gameData != null && _gameData.SessionQueue != null && !string.IsNullOrEmpty(GameServicesClass.Id))
		{
			if (PondClass.Obj != null && PondClass.Obj.InfoPanelController != null)
			{
				PondClass.Obj.InfoPanelController.RemoveUniqueInfoPanel(typeof(InfoPanelAccountLoginClass));
			}

			if (_gameData.ServerGameServicesUid != GameServicesClass.Id)
			{
				_gameData.ServerGameServicesUid = GameServicesClass.Id;
				string action = "SET_GPG_ID|";
				_gameData.CurrentSession.AddAction(action + GameServicesClass.Id);
				CommunicationsTickHandler();
			}
		}
	}

	public void SyncAchievementsAndLeaderboards()
	{
		if (Obj != null && Obj.GameData != null)
		{
			Obj.GameData.SynchroniseAchievementsToSocialPlatform();
			Obj.GameData.SynchroniseLeaderboardsToSocialPlatform();
		}
	}

	/// <summary>
	/// Outside release mode exceptions propagate; in release mode they are caught and reported as a
	/// non-silent error, which resets the game and offers a refresh.
	/// </summary>
	private void FacebookConnectedHandler(object sender, EventArgs e)
	{
		if (!DeviceDetailsClass.Obj.InReleaseMode)
		{
			FacebookConnectedHandler_call();
		}
		else
		{
			try
			{
				FacebookConnectedHandler_call();
			}
			catch (Exception ex)
			{
				HandleError("[catch SocialPlatformConnectedHandler] Error " + ex.GetType() + ", " + ex.Message + ", " + ex.StackTrace);
			}
		}
	}

	/// <summary>
	/// Mirrors AddGameServicesIdToCurrentSessionAction for Facebook: a changed uid becomes a
	/// SET_FACEBOOK_ID action and an immediate tick. It then copies the profile picture URL and
	/// asks for friend profiles, which arrive in FacebookGetFriendProfilesHandler.
	/// </summary>
	private void FacebookConnectedHandler_call()
	{
		Common.OutputAppendText("SocialPlatformConnectedHandler() Facebook", 0x40u);

		if (FacebookClass.Obj.Connected)
		{
			if (_gameData != null && _gameData.SessionQueue != null)
			{
				if (PondClass.Obj != null && PondClass.Obj.InfoPanelController != null)
				{
					PondClass.Obj.InfoPanelController.RemoveUniqueInfoPanel(typeof(InfoPanelAccountLoginClass));
				}

				if (_gameData.ServerFacebookUid != FacebookClass.Obj.SocialPlatformUid)
				{
					_gameData.ServerFacebookUid = FacebookClass.Obj.SocialPlatformUid;
					_gameData.CurrentSession.AddAction("SET_FACEBOOK_ID|" + FacebookClass.Obj.SocialPlatformUid);
					CommunicationsTickHandler();
				}
			}

			if (_gameData.PlayerProfile != null)
			{
				_gameData.PlayerProfile.PictureUrl = FacebookClass.Obj.MyPictureURL;
			}

			FacebookClass.Obj.GetFriendProfiles();
		}
	}

	private void FacebookConnectionFailedGeneric(object sender, EventArgs e)
	{
		string message = Loc.T("Cannot connect to Facebook. Please try again later.", "IDS_FB_CONNECT_FAILED_MESSAGE", "Facebook");
		Common.OutputAppendText("GameClass:FacebookConnectionFailedGeneric = " + message, 0x40u);
		AlertManager.ShowAlertOk(message, Loc.T("Oops!", "IDS_FB_CONNECT_FAILED_TITLE"), AlertClass.Type.ALERT_ERROR);
	}

	private void FacebookGetFriendProfilesHandler(object sender, EventArgs e)
	{
		_gameData.UpdateFriendsFromSocialData();
		Common.OutputAppendText("SocialPlatformGetFriendProfilesHandler(): You have " + FacebookClass.Obj.FriendsPlatformUids.Count.ToString() + " friends", 0x40u);
	}

	/// <summary>
	/// Handles the server's match for one Facebook friend id: a friends_uid of no_match_found means
	/// the friend has no game, otherwise the uid and id pair is saved. Replies that are not ok, or
	/// lack either value, change nothing.
	/// </summary>
	private void UpdateServerFriendsData_CompleteHandler(object o, ServerResponseEventArgs e)
	{
		URLVariables result = e.data;
		string resultText;
		result.tryGetSingleValue("result", out resultText);

		if (resultText == "ok")
		{
			string friendsUid = null;
			result.tryGetSingleValue("friends_uid", out friendsUid);
			string friendsFbid = null;
			result.tryGetSingleValue("friends_fbid", out friendsFbid);

			if (friendsFbid != null && friendsUid != null)
			{
				if (friendsUid == "no_match_found")
					GameData.DispatchFriendNotPlayerEvent(friendsFbid);
				else
					GameData.SaveFriendData(friendsUid, friendsFbid);
			}
		}
	}

	/// <summary>
	/// Resubscribes without duplicates, sends the request and replaces any waiting alert with one
	/// that gives up after 8 seconds.
	/// </summary>
	public void GetGamesFromLoggedInSocialIDs()
	{
		_serverPhp.ServerResponseGetGamesMatchingSocialIDs -= GetGamesMatchingSocialIDs_CompleteHandler;
		_serverPhp.ServerResponseGetGamesMatchingSocialIDs += GetGamesMatchingSocialIDs_CompleteHandler;
		_serverPhp.GetGamesMatchingSocialIDs();

		AlertManager.HideWaitingForServerAlert();
		AlertManager.ShowWaitingForServerAlert(null, GetGamesMatchingSocialIDs_TimeoutHandler, 8f);
	}

	/// <summary>
	/// Dropping the subscription means a reply arriving after the timeout is ignored.
	/// </summary>
	private void GetGamesMatchingSocialIDs_TimeoutHandler()
	{
		_serverPhp.ServerResponseGetGamesMatchingSocialIDs -= GetGamesMatchingSocialIDs_CompleteHandler;
		AlertManager.ShowAlertOk(Loc.T("There is no connection to the Server at the moment. Please try again when you have a connection.", "IDS_SUPPORT_NO_CONNECTION_MESSAGE"));
	}

	/// <summary>
	/// Only an ok reply continues; other replies leave the waiting alert to run into its timeout.
	/// </summary>
	private void GetGamesMatchingSocialIDs_CompleteHandler(object o, ServerResponseEventArgs e)
	{
		URLVariables result = e.data;
		string resultText;
		result.tryGetSingleValue("result", out resultText);

		if (resultText == "ok")
		{
			string gameList = string.Empty;
			result.tryGetSingleValue("list", out gameList);
			SetGameListAndShowRestoreGamePopup(gameList);
		}
	}

	/// <summary>
	/// Reached from a direct request or from a SOCIAL_ID_UPDATE value in a tick reply. An open
	/// waiting alert means the player asked, so the popup opens straight away; otherwise the player
	/// is first asked through TryShowRestoreAlert.
	/// </summary>
	private void SetGameListAndShowRestoreGamePopup(string inGameListString)
	{
		_serverPhp.ServerResponseGetGamesMatchingSocialIDs -= GetGamesMatchingSocialIDs_CompleteHandler;
		PopupRestoreGameClass.UpdateDataList(inGameListString);

		if (AlertManager.IsWaitingForServer)
		{
			AlertManager.HideWaitingForServerAlert();
			ShowRestoreGamePopup();
		}
		else
		{
			TryShowRestoreAlert();
		}
	}

	private void ShowRestoreGamePopup()
	{
		PopupManagerClass.Obj.GetPopup(typeof(PopupRestoreGameClass)).Show(0.401f);
	}

	/// <summary>
	/// Removing itself from the fade-out event first keeps at most one pending subscription. While
	/// the login popup is open it waits for that popup to fade out and runs again; otherwise, if
	/// the restore popup is not already showing, it pauses the pond and asks yes or no.
	/// </summary>
	private void TryShowRestoreAlert()
	{
		if (PopupRestoreGameClass.HasData())
		{
			PopupAccountLoginClass.OnFadeOutCompleteHandler -= TryShowRestoreAlert;

			if (PopupManagerClass.Obj.GetPopup(typeof(PopupAccountLoginClass)).isActiveAndEnabled)
			{
				//Wait until the login popup has closed
				PopupAccountLoginClass.OnFadeOutCompleteHandler += TryShowRestoreAlert;
			}
			else if (!PopupManagerClass.Obj.GetPopup(typeof(PopupRestoreGameClass)).isActiveAndEnabled)
			{
				if (PondClass.Obj.isActiveAndEnabled && !PondClass.Paused)
				{
					PondClass.Paused = true;
				}

				AlertManager.ShowAlertYesNo(Loc.T("Would you like to restore your game?", "IDS_ASK_GAME_RESTORE"), Loc.T("Game Found", "IDS_ALERT_GAME_FOUND"), AlertClass.Type.ALERT_INFO, ShowRestoreGamePopup, UnPausePondIfActive);
			}
		}
	}

	/// <summary>
	/// Unpauses only when no popup remains open and the pond is active.
	/// </summary>
	private void UnPausePondIfActive()
	{
		if (PopupManagerClass.Obj.NumActivePopups == 0 && PondClass.Obj.isActiveAndEnabled)
		{
			PondClass.Paused = false;
		}
	}

	/// <summary>
	/// Runs once loading completes and again after every refresh, before StartGame.
	/// </summary>
	public void PrepareToStartGame ()
	{
		// Restarts the cap of ten server error reports for the new game.
		_liveReportErrorCount = 0;

		if (_cacheExpiryInDays >= 0)
		{
			NORRATRACache.ClearExpiredFilesInNORRATRACache (_cacheExpiryInDays);
		}
 
		PreyManagerClass.InitialisePreyPools(PondClass.Obj);
		DecoratorManagerClass.Obj.InitialisePools();

		UpdateLocalNotifications();
		
		//Show Disclaimer That Zen Koi Uses IAP If No Fishes Currently Unlocked
		if (_gameData.FishList.Count == 1 && _gameData.FishList[0].Fid == 1 && _gameData.FishList[0].Xp == 0 && !(AlertManager.IsWaitingForServer))
		{
			// Exactly one fish with id 1 and no experience marks a first start. The alert's OK
			// button then calls StartGame directly, so GameData.PrepareOnStartGame runs only in
			// the other branch.
			Obj.AnalyticsTrackFTUE ("iap_alert");
			AlertManager.ShowAlertOk (Loc.T ("This mobile app contains in-app purchases. In-app purchases cost real money and are charged to your account. To disable or adjust the ability to make in-app purchases, adjust your device settings.", "IDS_IAP_WARNING_BODY"), Loc.T ("In-App Purchases", "IDS_IAP_WARNING_TITLE"), AlertClass.Type.ALERT_INFO, StartGame);
		}
		else
		{
			GameData.PrepareOnStartGame();
			StartGame ();
		}
	}
	
	/// <summary>
	/// Does nothing when no loading screen exists. Otherwise it drops every loading progress
	/// listener, tells the screen it is about to be removed, unloads the loadingScreen scene and
	/// frees unused assets.
	/// </summary>
	public void ClearLoadingScreen ()
	{
		//Destroy The Older Screen
		if (ScreenLoadingClass.Obj != null)
		{
			LoadingScreenEvent = null;
			ScreenLoadingClass.Obj.YouAreAboutToDie ();
			SceneManager.UnloadScene ("loadingScreen");
			Resources.UnloadUnusedAssets ();
		}
	}

	/// <summary>
	/// Runs after the first load and after each refresh. The ads manager is created only on the
	/// first call, which also sets isNew for the ad set-up at the end.
	/// </summary>
	public void StartGame ()
	{
		bool isNew = false;
		if (AdsManager.Obj == null)
		{
			isNew = true;
			Dictionary<string, object> args = new Dictionary<string, object> ( );

			// Rewarded video interval defaults to 180 and is replaced by rewardedVideoInterval
			// from the item data when present.
			args ["rewardedVideoInterval"] = 180f;
			if (_itemData.ContainsKey ("rewardedVideoInterval"))
			{
				args ["rewardedVideoInterval"] = _itemData ["rewardedVideoInterval"].AsFloat;
			}

			// Ad unit ids are chosen by server version: 1, 2, or any other value.
			if (ServerPhp.ServerVersion == 1)
			{
				args ["AdMobRewardVideoUnitIdAndroid"] = "YOUR_ADMOB_REWARD_VIDEO_UNIT_ID_ANDROID_LIVE";
				args ["AdMobRewardVideoUnitIdiOS"] = "YOUR_ADMOB_REWARD_VIDEO_UNIT_ID_IOS_LIVE";
			}
			else if (ServerPhp.ServerVersion == 2)
			{
				args ["AdMobRewardVideoUnitIdAndroid"] = "YOUR_ADMOB_REWARD_VIDEO_UNIT_ID_ANDROID_TEST";
				args ["AdMobRewardVideoUnitIdiOS"] = "YOUR_ADMOB_REWARD_VIDEO_UNIT_ID_IOS_TEST";
			}
			else
			{
				args ["AdMobRewardVideoUnitIdAndroid"] = "YOUR_ADMOB_REWARD_VIDEO_UNIT_ID_ANDROID_DEV";
				args ["AdMobRewardVideoUnitIdiOS"] = "YOUR_ADMOB_REWARD_VIDEO_UNIT_ID_IOS_DEV";
			}

			// The ads manager is given the player's uid followed by |freePearls.
			new AdsManager(Obj.GameData.PlayerProfile.Uid + "|freePearls", args);
		}

		// With a loading screen the controller clears it after a wait of 3; after a refresh there
		// is none, so the pond is unpaused and open popups are closed instead.
		if (ScreenLoadingClass.Obj != null)
		{
			GameController.Obj.StartCoroutine (GameController.Obj.WaitAndClearLoadingScreen (3));
		}

		else
		{
			PondClass.Paused = false;

			if (PopupManagerClass.Obj != null && PopupManagerClass.Obj.NumActivePopups > 0)
			{
				PopupManagerClass.Obj.HideAllPopups ();
			}
		}

		AlertManager.HideWaitingForServerAlert ();

		//Load The Main Game
		SceneManager.SetActiveScene(SceneManager.GetSceneByName ("main"));

		// New users get sound and music on; others use their stored preference bits.
		if (_isNewUser)
			{
			AudioClass.SoundOn = true;
			AudioClass.MusicOn = true;
			}
		else
			{
			AudioClass.SoundOn = (((_gameData.PreferenceFlags & GameDataClass.SOUND_BIT) == 0) ? false : true);
			AudioClass.MusicOn = (((_gameData.PreferenceFlags & GameDataClass.MUSIC_BIT) == 0) ? false : true);
			}
		
		if (StartGameEvent != null)
			StartGameEvent(this, EventArgs.Empty);

		PondClass.Obj.StartGame();

		// Stored on Obj, the same instance, so IsPondCreated becomes true from here on.
		Obj._screenPond = PondClass.Obj;

		//Initialise The Social Platform Now
		InitialiseSocialPlatform ();
		
		// Initialise the native GameServices
		if (!GameServicesClass.Initialised)
			{
			// The connection handler is attached only before the first initialisation, so it is
			// never added twice.
			GameServicesClass.ServiceConnectedEvent += GameServicesConnectedHandler;
			GameServicesClass.Initialise();
			}
		
		// Banner and interstitial loading is skipped for paying players; the reward popup is
		// hooked to video rewards only once, with the new ads manager.
		if (isNew)
		{
			if (!FlagPayingPlayer)
			{
				AdsManager.Obj.LoadBannerAndInterstitial();
			}

			PopupVideoAdWatchedClass popupVideoAdWatched = (PopupVideoAdWatchedClass) (GameController.Obj.GetPopup(typeof(PopupVideoAdWatchedClass))); 
			AdsManager.Obj.OnVideoRewarded += popupVideoAdWatched.HandleRewardVideoRewarded;
		}
		}

	/// <summary>
	/// Decides whether the server is reachable from the connect result: a null result, a request
	/// error or an empty body all count as offline. Offline results are retried unless offline mode
	/// is allowed or this is the test client; otherwise the JSON body is checked for a minimum
	/// client version, client file versions and cache expiry, and localisation loading starts the
	/// next phase.
	/// </summary>
	private void ServerConnectResponseHandler(URLLoader result )
		{
		//Allow Server Offline
		if (result == null)
		{
			if (result != null && result.www != null) Debug.Log (result.www.error);
			ServerPhp.ServerIsOffline = true;
		}
		
		//Test Retrieving Something
		else if (result.www != null && result.www.error == null)
		{
			string s_Error = "";
			try { s_Error = result.www.text; } catch (Exception) {}
			ServerPhp.ServerIsOffline = ((s_Error == null || s_Error == "") ? true : false);
		}
		
		else
		{
			if (result.www != null) Debug.Log (result.www.error);
			ServerPhp.ServerIsOffline = true;
		}

		//No Connection - Retry
		if (ServerPhp.ServerIsOffline && !_allowServerOffline && DeviceDetailsClass.Obj.ClientLocation != ServerInterfaceClass.TEST_CLIENT )
		{
			// Waits 2 seconds, then RetryInitialServerConnect raises the failure event and offers
			// a retry.
			CoroutineUtility.DelayCall (2f, RetryInitialServerConnect);
		}
		
		else
		{
			//We got a valid response to the minimal server ping
			Common.OutputAppendText ("cSTEP 4", 0x8000000u);
			// Also reached by the test client and by allowed offline mode, where result may be
			// null and the JSON block below is skipped.
			CurrentCStep = 4;

			//Check Minimum Versions
			if (result != null && result.www != null && result.www.text != null)
				{
				// The body is parsed as JSON; only the Android entry of minClientVersion is read.
				var res = JSON.Parse (result.www.text).AsObject;
				bool hasMinClientVersion = res.ContainsKey ("minClientVersion");
				string minClientVersion = string.Empty;

				if (hasMinClientVersion)
					{
					string platform = "Android";
					bool hasMinClientVersionPlatform = res ["minClientVersion"].ContainsKey (platform);
					if (hasMinClientVersionPlatform)
					{
						minClientVersion = (string) res ["minClientVersion"] [platform];
						if (!string.IsNullOrEmpty (minClientVersion))
						{
							// True when the running version compares below the minimum; the update
							// alert then replaces the rest of start-up and the step stays at 4.
							bool supportsMin = CheckMinimumClientVersion (minClientVersion);
							if (supportsMin)
							{
								ShowClientNeedsToBeUpdated ();
								return;
							}
						}
					}
				}

				// Without a minimum version for this platform the server is marked offline and
				// start-up stops at step 4, with no retry scheduled here.
				if (string.IsNullOrEmpty (minClientVersion))
				{
					ServerPhp.ServerIsOffline = true;
					return;
				}

				// clientVersions is handed to the file cache before localisation starts; its
				// absence is treated like a missing minimum version.
				bool hasClientVersions = res.ContainsKey("clientVersions");
				if (hasClientVersions) 
					{
					// UpdatePlayerUid runs here, before the game start request that follows
					// localisation.
					UpdatePlayerUid ();
					WWWCacheLoader.ProcessCacheTableData (res ["clientVersions"].AsObject);

					Loc.OnLoadSuccess += LocLoadSuccessHandler;
					Loc.OnLoadFailure += LocLoadFailureHandler;

					LoadLoc();
					}
				else
					{
					ServerPhp.ServerIsOffline = true;
					return;
					}

				// cacheExpiryInDays is read as a string and converted, so a non-numeric value
				// throws.
				bool hasCachExpiryInDays = res.ContainsKey("cacheExpiryInDays");
				if (hasCachExpiryInDays)
					_cacheExpiryInDays = Convert.ToInt32((string)res ["cacheExpiryInDays"]);
				}

			// Reached on every path that did not return early, including the test client offline
			// path where no JSON was read.
			CurrentCStep = 5;
			}
		}
	
	/// <summary>
	/// Passes ProcessServerFileLoadResult as the outcome filter, so a localisation warning is
	/// reported silently but accepted.
	/// </summary>
	private void LoadLoc()
		{
		Loc.Load(ProcessServerFileLoadResult);
		}

	/// <summary>
	/// Removes both localisation handlers, then starts the data downloads and the server asset
	/// bundles.
	/// </summary>
	private void LocLoadSuccessHandler()
		{
		Loc.OnLoadSuccess -= LocLoadSuccessHandler;
		Loc.OnLoadFailure -= LocLoadFailureHandler;
		
		TryGetAllGameData();
		
		ZKGameInitialiser.LoadServerAssetBundles();
		}
	
	/// <summary>
	/// Leaves both handlers attached, so the retried LoadLoc reports through them again.
	/// </summary>
	private void LocLoadFailureHandler()
	{
		AskForRetry(LoadLoc);
	}

	/// <summary>
	/// Requests only what is still missing, so a retry after a partial failure does not reload
	/// finished data; each old value is nulled before its request, and the file loads use the
	/// ten-second timeout.
	/// </summary>
	public void TryGetAllGameData()
	{
		if (!_completedPondData)
		{
			Common.OutputAppendText ("cSTEP 5a", 0x8000000u);
			_pondData = null;
			WWWCacheLoader.LoadFromCacheOrDownload("PondData.json", PondDataLoadCompleteHandler, 3, DATA_LOAD_TIMEOUT_SECONDS);
		}

		if (!_completedGemsData)
		{
			Common.OutputAppendText ("cSTEP 5b", 0x8000000u);
			_gemsData = null;
			WWWCacheLoader.LoadFromCacheOrDownload("GemsData.json", GemsDataLoadCompleteHandler, 3, DATA_LOAD_TIMEOUT_SECONDS);
		}

		if (!_completedItemData)
		{
			Common.OutputAppendText ("cSTEP 5d", 0x8000000u);
			_itemData = null;
			WWWCacheLoader.LoadFromCacheOrDownload("ItemData.json", ItemDataLoadCompleteHandler, 3, DATA_LOAD_TIMEOUT_SECONDS);
		}

		if (!_completedGameServicesData)
		{
			Common.OutputAppendText ("cSTEP 5e", 0x8000000u);
			_gameServicesData = null;
			WWWCacheLoader.LoadFromCacheOrDownload("GameServicesData.json", GameServicesDataLoadCompleteHandler, 3, DATA_LOAD_TIMEOUT_SECONDS);
		}

		if (!_completedLoadGameStartData)
		{
			Common.OutputAppendText ("cSTEP 5f", 0x8000000u);
			// The server message queue is reset before the start data request.
			_serverPhp.ResetServerMessageQueue();
			GetGameStartData();
		}

		// Timestamp for the ten-second timeout checked in CheckForRetryDownloadData.
		_lastDataDownloadRequestTime = Time.time;
	}
	
	/// <summary>
	/// Raises ServerInitialiseFailedEvent, then shows a retry alert whose button reconnects to the
	/// server.
	/// </summary>
	private void RetryInitialServerConnect ()
		{		
		if ( ServerInitialiseFailedEvent != null )
			ServerInitialiseFailedEvent (this, EventArgs.Empty);
		
		AlertManager.ShowAlert(Loc.T("Cannot connect to game server. Please check your internet connection and retry.", "IDS_GAMESTART_CONNECT_SERVER"), null, AlertClass.Type.ALERT_INFO, new ButtonSpecifier [] {new ButtonSpecifier(Loc.T ("Retry", "IDS_RETRY"), RetryServerConnectYesButtonClickHandler)});
		}

	/// <summary>
	/// Each retry counts up _serverRetryConnect and clears offline mode before reconnecting with
	/// the same response handler.
	/// </summary>
	private void RetryServerConnectYesButtonClickHandler ()
		{
		_serverRetryConnect++;
		_allowServerOffline = false;
		_serverPhp.Initialise( ServerConnectResponseHandler );
		}
		
	/// <summary>
	/// Returns true when Common.CompareVersionNumbers gives a negative result for the running
	/// version against inMinVersion; the caller then forces an update.
	/// </summary>
	private bool CheckMinimumClientVersion (string inMinVersion)
		{
		bool supports = Common.CompareVersionNumbers (GameController.Version, inMinVersion) < 0;
		return supports;
		}

	/// <summary>
	/// Pauses the pond and shows a stop alert; its OK opens the store page and shows this alert
	/// again, so the alert keeps coming back.
	/// </summary>
	public void ShowClientNeedsToBeUpdated ()
		{
		string title = Loc.T("New version available", "IDS_NEW_VERSION_TITLE");
		string body = string.Empty;

		body = Loc.T ("Please download the newest version from the Google Play Store.", "IDS_NEW_VERSION_ANDROID_GOOGLE_PLAY");

		AlertManager.ShowAlertOk (body, title, AlertClass.Type.ALERT_STOP, ShowAppUpdatePageForGame);
		PondClass.Paused = true;
		}
	
	private void ShowAppUpdatePageForGame()
		{
		string url = null;

		url = GOOGLE_PLAY_STORE_APP_URL;

		if (url != null)
		{
			OpenURL.OpenURLScheme(url);
		}

		ShowClientNeedsToBeUpdated();
		}
	
	/// <summary>
	/// Schedules the feedback panel 15 seconds later when the current fish has id 1, the app is not
	/// rated and at least 86400 seconds, one day, passed since the last ask.
	/// </summary>
	public void CheckCanAskForPlayerFeedback () 
		{
		//Check Fish Is A Default & Not Rated & At Least 1 Day Since Last Ask
		if (GameData.CurrentPondFish.Fid == 1 && !FlagAppRated && GameData.SecondsSinceLastAskPlayerRateUsTime >= 86400)
			{
			CoroutineUtility.DelayCall (15f, InfoPanelToAskForPlayerFeedback);
			}
		}

	private void InfoPanelToAskForPlayerFeedback ()
		{
		// The panel is unique, so repeated schedules do not stack copies.
		PondClass.Obj.InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelPlayerFeedbackClass), 3f);
		}
	
	// Asks if the player would like help or to rate us.
	public void AskForPlayerFeedback () 
		{
		AlertManager.ShowAlert((Loc.T ("Do you need any help, or would you like to rate us?", "IDS_GIVE_US_FEEDBACK_MESSAGE")), Loc.T ("Please give us your feedback", "IDS_GIVE_US_FEEDBACK_TITLE"), AlertClass.Type.ALERT_INFO, 
		                               	new ButtonSpecifier [] {new ButtonSpecifier(Loc.T ("Support", "IDS_HELP_SUPPORT"), OnSupportButtonTriggered), 
			new ButtonSpecifier(Loc.T ("Rate Us", "IDS_RATE_US"), RateGameHandler), 
			new ButtonSpecifier(Loc.T ("Cancel", "IDS_CANCEL"), null, true)});
		// The ask time is recorded when the alert opens, whatever button is chosen.
		GameData.SetNowAsLastAskPlayerRateUsTime();
		}

	/**
	 * Called when the "Support" button on the feedback alert is clicked.
	 */
	protected void OnSupportButtonTriggered()
		{
		//Report No Internet
		if (ServerPhp.ServerIsOffline)
		{
			AlertManager.ShowAlertOk(Loc.T("There is no connection to the Server at the moment. Please try again when you have a connection.", "IDS_SUPPORT_NO_CONNECTION_MESSAGE"));
		}
		
		else
		{
			// Opening support clears the new support messages flag.
			Obj.FlagNewSupportMessages = false;
			PopupSupportClass popupClass = GameController.Obj.GetPopup(typeof(PopupSupportClass)).GetComponent<PopupSupportClass>();
			popupClass.Show(0.401f);
		}
	}
	
	public void RateGameHandler ()
		{
		string url = null;

		url = GOOGLE_PLAY_STORE_APP_URL;
		
		if (url != null)
			{
			OpenURL.OpenURLScheme (url);
			// Marked rated once the store page is opened; the analytics value is the seconds since
			// the user was created, in server time.
			FlagAppRated = true;

			Obj.AnalyticsTrackFTUE ("appRated", null, Obj.ServerTimeNow - Obj.GameData.UserCreatedTime);
			}
	}
	
	//Check if the client needs to update the player's platform uid (e.g. if it was a Random number)
	//This is important pre-Facebook login, as we need to know the platform uid in the first instance 
	//when we're executing the game start call.
	private void UpdatePlayerUid ()
		{
		// Acts only when the device id differs from the stored PlatformId; then the profile takes
		// the current platform uid and device id and the server is told through SetPlayerInfo.
		UserProfileClass playerProfile = _gameData.PlayerProfile;
		string playerUid = PlatformInterfaceClass.Uid;
		string platformId = PlatformInterfaceClass.DeviceId;

		if (playerProfile != null && platformId != playerProfile.PlatformId)
		{
			string oldUid = playerProfile.Uid != null ? playerProfile.Uid : string.Empty;
			Common.OutputAppendText("Changing playerUid from " + oldUid + " to " + playerUid, 0x40u);
			playerProfile.Uid = playerUid;
			playerProfile.PlatformId = platformId;
			string platform = DeviceDetailsClass.Obj.Platform;
			SetPlayerInfo (playerUid, platformId, platform);
		}
	}

	private void SetPlayerInfo( string inPlayerUid, string inPlatformUid, string inPlatform )
		{
		// A null uid or platform uid is reported as a non-silent error, and the server is still
		// sent the values given.
		if ( inPlayerUid == null || inPlatformUid == null ) 
			HandleError( "ServerInterfaceClass.SetPlayerInfo received invalid data: inPlayerUid - " + inPlayerUid + " inPlayerPlatformUid - " + inPlatformUid );

		ServerPhp.SetPlayerInfo(inPlayerUid, inPlatformUid, inPlatform);
		}

	public void RegisterFeedsIveSent (string inPostId, string inShowFeedStoryId)
		{
		_serverPhp.RegisterFeedsIveSent( inPostId, inShowFeedStoryId );
		}
		
	public string RootURL
		{
		get
			{
			return ServerInterfaceClass.RootURL;
			}
		}
		
	public void RequestGameRefresh()
		{
		// The test client location skips refreshing entirely. Otherwise only the game start data
		// is fetched again; the file flags stay set, so its reply alone reaches
		// CheckForDataAndAssetsLoadComplete, which can proceed because the step is put back to 5
		// without the one-step check.
		if ( DeviceDetailsClass.Obj.ClientLocation != ServerInterfaceClass.TEST_CLIENT )
			{
			AlertManager.ShowWaitingForServerAlert(Loc.T ("Getting the latest data...", "IDS_WFS_GET_GAME_START_DATA"), null, DATA_LOAD_TIMEOUT_SECONDS);
			_currentCStep = 5; //hack to allow data we currently have to be used
			_completedLoadGameStartData = false;
			GetGameStartData();
			}
		}
		
	public bool InternetReachable
		{
		get
			{
			return _internetReachable;
			}
		}
		
	/// <summary>
	/// Every assignment is forwarded to the server, even when the value is unchanged.
	/// </summary>
	public bool Permissions
		{
		get
			{
			return _permissions;
			}
		set
			{
			_permissions = value;
			_serverPhp.UpdateUserPermissions(value);
			}
		}

	public int GetGameStartTime()
	{
		return _gameStartTime;
	}

	/// <summary>
	/// Pauses the pond, stops ticking, then wipes game data and the server message queue. Ticking
	/// is paused before the data is cleared, so the open session is closed while its data still
	/// exists.
	/// </summary>
	public static void PrepareForGameReset()
	{
		if (PondClass.Obj != null) PondClass.Paused = true;
		Obj.CommunicationsPauseTicking();
		Obj._gameData.ClearAllData (false);//so no old data gets reported later
		Obj.ServerPhp.ResetServerMessageQueue();
	}

	/// <summary>
	/// Resets local state, then waits for the player's OK before RequestGameRefresh fetches fresh
	/// data.
	/// </summary>
	public static void ServerResettingClient ()
		{
		PrepareForGameReset();

		string title = Loc.T ("New data is available and your game is being updated. Press 'OK' to continue.", "IDS_SERVER_RESET_BODY");
		AlertManager.ShowAlertOk(title, null, AlertClass.Type.ALERT_INFO, Obj.RequestGameRefresh);
		}

	/// <summary>
	/// Static so it can be handed as a delegate to the server interface and Facebook. The first ten
	/// messages since the last game start are also sent to the server; a non-silent error resets
	/// local state and shows an alert whose OK triggers RequestGameRefresh. Both kinds go to
	/// analytics with !inSilent as the second argument.
	/// </summary>
	public static void HandleError (string inMessage, bool inSilent = false)
	{
		// Errors raised before Obj exists are dropped entirely, not even logged.
		bool bInitialising = Obj == null;

		if (bInitialising)
		{
			return;
		}

		Common.OutputAppendText("\n " + inMessage, 0x10000);
		
		if ( Obj._serverPhp != null  && _liveReportErrorCount < LIVE_MAX_ERROR_COUNT )
			{
			_liveReportErrorCount++;
			Obj._serverPhp.ReportErrorRequest(Obj.GameData.PlayerProfile.Name, inMessage, string.Empty, inSilent);
			}
			
		if ( !inSilent )
			{
			PrepareForGameReset();
			string displayMessage = Loc.T ("We've encountered an error. We're going to fix it as soon as possible, but in the meantime, click 'ok' to refresh your game and take you back to the last saved state.", "IDS_CRASH_BODY");
			UnityAction dismissHandler = Obj.RequestGameRefresh;
			
			AlertManager.ShowAlertOk(displayMessage, null, AlertClass.Type.ALERT_ERROR, dismissHandler);
			}

		if (GameController.Obj != null && GameController.Obj.Analytics != null)
		{
			GameController.Obj.Analytics.LogException(inMessage, !inSilent);
		}
	}

	public int ServerTimeAtGameStart { get { return _serverTimeAtGameStart; } }

	public float ElapsedTimeInSecondsSinceGameStart { get { return Time.realtimeSinceStartup - _unityRealTimeAtStartup; } }
		
	/// <summary>
	/// Server time plus rounded realtime elapsed since the start data arrived; e.g. t = 1000 and
	/// 12.6 s later gives 1013.
	/// </summary>
	public int ServerTimeNow { get { return _serverTimeAtGameStart + Mathf.RoundToInt( ElapsedTimeInSecondsSinceGameStart ); } }
		
	/// <summary>
	/// Only a change in value acts: true mutes audio and pauses ticks, false restores audio from
	/// the preference flags and resumes ticks.
	/// </summary>
	public bool Deactivated
		{
		get{ return _deactivated; }
		set
			{
			if ( _deactivated == value )
				return;
				
			_deactivated = value;
		
			if ( value )
				OnStageDeactivated();
			else
				OnStageActivated();
			}
		}
		
	public bool IsPondCreated
		{
		get
			{
			return ( Obj._screenPond != null );
			}
		}


	/// <summary>
	/// Only the action reaches analytics, logged as a screen named FTUE_ plus the action; label and
	/// value are not passed on.
	/// </summary>
	public void AnalyticsTrackFTUE (string inAction, string inLabel = null, float inValue = float.NaN)
		{
		GameController.Obj.Analytics.LogScreen ("FTUE_" + inAction);
		}
		
	public static string BuildInfo
		{
		get
			{
			string bitLength = string.Empty;

			// Format is "v: " version, ", " content scale factor, ", u: " player uid and a
			// trailing space.
			return "v: " + GameController.Version + "" + ", " + DeviceDetailsClass.Obj.ContentScaleFactorAsString + bitLength + ", u: " + Obj.GameData.PlayerProfile.Uid + " "; 
			}
		}
		
	//Called Externally To Show Build Info
	public static void OnBuildInfoLabelTriggered()
		{
		// Uses the Android player activity through JNI and copies BuildInfo to the clipboard on
		// its UI thread, so it needs an Android runtime.
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = up.GetStatic<AndroidJavaObject> ("currentActivity");

		activity.Call ("runOnUiThread", new AndroidJavaRunnable (()=>{
			AndroidJavaObject clipboardManager = activity.Call<AndroidJavaObject>("getSystemService", "clipboard");
			AndroidJavaClass clipDataClass = new AndroidJavaClass ("android.content.ClipData");
			AndroidJavaObject clipDataShareText = clipDataClass.CallStatic<AndroidJavaObject> ("newPlainText", "Zen Koi", BuildInfo);
			clipboardManager.Call ("setPrimaryClip", clipDataShareText);
			}));
		}
		
	// *** Interstitials
	
	public bool TimeToShowInterstitial ()
		{
		// Intervals come from InterstitialTimeIntervals in the item data; without that key this
		// always returns false.
		if (_interstitialTimeIntervals == null)
			{
			if (ItemData.ContainsKey ("InterstitialTimeIntervals"))
				_interstitialTimeIntervals = ItemData ["InterstitialTimeIntervals"].AsArray;
			else
				return false;
			}
		
		// Whole seconds since this instance was constructed, from the getTimer difference divided
		// by 1000.
		int elapsedSeconds = (Common.getTimer() - _gameStartTime) / 1000;
		
		// The index is clamped so the last interval repeats once all earlier ones have been used.
		if (_currentInterstitialIntervalIndex > _interstitialTimeIntervals.Count - 1)
			_currentInterstitialIntervalIndex = _interstitialTimeIntervals.Count - 1;
		
		// E.g. intervals [60, 120] with nothing shown yet: true after 60 s; once
		// TryIncrementInterstitialIntervalIndex runs at 61 s, the next true comes after 181 s.
		if (elapsedSeconds > _timeInSecondsLastInterstitialShown + _interstitialTimeIntervals [_currentInterstitialIntervalIndex].AsInt)
			{
			return true;
			}
		
		return false;
		}
		
	public void TryIncrementInterstitialIntervalIndex()
		{
		if (_interstitialTimeIntervals != null)
			{
			int elapsedSeconds = (Common.getTimer() - _gameStartTime) / 1000;
			
			// Advances only when the same due condition holds, recording now as the last shown
			// time and moving to the next interval until the last.
			if (elapsedSeconds > _timeInSecondsLastInterstitialShown + _interstitialTimeIntervals [_currentInterstitialIntervalIndex].AsInt)
				{
				_timeInSecondsLastInterstitialShown = elapsedSeconds;
				
				if (_currentInterstitialIntervalIndex < _interstitialTimeIntervals.Count - 1)
					_currentInterstitialIntervalIndex++;
				}
			}
		}

	public void UpdateLocalNotifications()
	{
		UpdateEggReadyNotifications();
	}

	/// <summary>
	/// Rebuilds all egg notifications from scratch: every scheduled notification is cancelled, then
	/// positive hatch times are collected. One egg gives one all-ready notice; several give the
	/// earliest as about-to-hatch and the latest as all-ready; eggs with none pending give a single
	/// notice at 85800 seconds.
	/// </summary>
	private void UpdateEggReadyNotifications()
	{
		if (GameData != null && GameData.EggList != null)
		{
			_labelOrTitle = Loc.T ("Zen Koi", "IDS_LOCALNOTIFICATION_TITLE");
			EtceteraAndroid.cancelAllNotifications ();
			List<int> eggReadyTimeList = new List<int>();

			if (GameData.EggList != null)
			{	
				for (int i = GameData.EggList.Count - 1; i >= 0; --i)
				{
					var egg = GameData.EggList[i];
					// A null egg maps to -1 and is skipped with the already-hatched ones.
					int timeToHatch = (egg != null ? egg.ClientSecondsRemainingUntilHatch : -1);
					if (timeToHatch > 0)
					{
						eggReadyTimeList.Add (timeToHatch);
					}
				}
			}

			_notificationCount = 1;
			if (eggReadyTimeList.Count == 1) // no time intervals in this case
			{
				AddLocalEggReadyNotification(eggReadyTimeList[0], true);
			}
			else if (eggReadyTimeList.Count > 1) // we have multiple eggs so two messages with time intervals
			{
				// E.g. times [300, 120, 900] sort to [120, 300, 900]: notices at 120 s for one egg
				// and 900 s for all.
				eggReadyTimeList.Sort();
				AddLocalEggReadyNotification(eggReadyTimeList[0], false);
				AddLocalEggReadyNotification(eggReadyTimeList[eggReadyTimeList.Count - 1], true);
			}
			//Notification when eggs are full
			else if (GameData.EggList != null && GameData.EggList.Count > 0)
			{
				AddLocalEggReadyNotification(23 * 60 * 60 + 50 * 60, true); //23H50m before server reset
			}
		}
	}

	public void AddLocalEggReadyNotification(int inTime, bool isAllEggsReady, bool inSound = true, bool inVibrate = true)
	{
		AndroidNotificationConfiguration notification = new AndroidNotificationConfiguration(0, string.Empty, string.Empty, string.Empty);
		notification.title = _labelOrTitle;

		if (isAllEggsReady)
		{
			notification.subtitle = Loc.T ("All your eggs are ready to hatch!", "IDS_LOCALNOTIFICATION_EGG_READY");
		}
		else
		{
			notification.subtitle = Loc.T ("Your Koi egg is about to hatch!", "IDS_LOCALNOTIFICATION_EGG_READY");
		}

		notification.largeIcon = "app_icon";
		notification.smallIcon = "icon_notify_small";
		// Request codes run 1, 2, ... within one rebuild, and each notification passes the
		// previous code as cancelsNotificationId.
		notification.requestCode = _notificationCount;
		notification.cancelsNotificationId = _notificationCount - 1;
		notification.sound = inSound;
		notification.vibrate = inVibrate;
		notification.secondsFromNow = inTime;

		EtceteraAndroid.scheduleNotification (notification);
		_notificationCount++;
	}

	public static string[] ButtonSounds = new string[] { "Zen_UI_Button_1", "Zen_UI_Button_2", "Zen_UI_Button_3", "Zen_UI_Button_4", "Zen_UI_Button_5", "Zen_UI_Button_6" };
	public static string[] CraftingSounds = new string[] { "Zen_SFX_Craft_1", "Zen_SFX_Craft_2", "Zen_SFX_Craft_3", "Zen_SFX_Craft_4", "Zen_SFX_Craft_5", "Zen_SFX_Craft_6" };
	public static string[] BoundarySounds = new string[] { "Zen_SFX_Boundary_1", "Zen_SFX_Boundary_2", "Zen_SFX_Boundary_3", "Zen_SFX_Boundary_4", "Zen_SFX_Boundary_5" };

	public static void TraceClick(string inInput)
	{
	}

	public static string GetInputTrace()
	{
		return string.Empty;
	}

	public ServerInterfaceClass ServerPhp
		{
		get
			{
			return _serverPhp;
			}
		}

	public bool UsingLiveServer
		{
		get
			{
			return ServerPhp.ServerVersion == ZKGameInitialiser.LIVE;
			}
		}

	public bool ServerIsOffline
		{
		get
			{
			// A missing server interface counts as offline.
			return ServerPhp != null ? ServerPhp.ServerIsOffline : true;
			}
		}
	
	/// <summary>
	/// Each Flag property reads one bit of the game data's PreferenceFlags and writes it through
	/// SetFlag, so all of them need game data to exist.
	/// </summary>
	public bool FlagSound
		{
		get {return ((_gameData.PreferenceFlags & GameDataClass.SOUND_BIT) != 0);}
		set
			{
			_gameData.SetFlag(value, GameDataClass.SOUND_BIT);
			}
		}
	
	public bool FlagMusic
		{
		get {return ((_gameData.PreferenceFlags & GameDataClass.MUSIC_BIT) != 0);}
		set
			{
			_gameData.SetFlag(value, GameDataClass.MUSIC_BIT);
			}
		}

	public bool FlagAppRated
		{
		get {return ((_gameData.PreferenceFlags & GameDataClass.APP_RATED) != 0);}
		set
			{
			_gameData.SetFlag(value, GameDataClass.APP_RATED);
			}
		}

	public bool FlagStarterPackBought
		{
		get {return ((_gameData.PreferenceFlags & GameDataClass.STARTER_PACK_BOUGHT) != 0);}
		set
			{
			_gameData.SetFlag(value, GameDataClass.STARTER_PACK_BOUGHT);
			}
		}
		
	public bool FlagNewSupportMessages
		{
		get {return ((_gameData.PreferenceFlags & GameDataClass.NEW_SUPPORT_MESSAGES) != 0);}
		set
			{
			_gameData.SetFlag(value, GameDataClass.NEW_SUPPORT_MESSAGES);
			}
		}

	public bool FlagPayingPlayer
		{
		get {return ((_gameData.PreferenceFlags & GameDataClass.PAYING_BIT) != 0);}
		set
			{
			_gameData.SetFlag(value, GameDataClass.PAYING_BIT);
			}
		}
			
	public GameDataClass	GameData
		{
		get
			{
			return _gameData;
			}
		}

	public JSONNode PondData
		{
		get
			{
			return _pondData;
			}
		}

	public JSONNode GemsData
		{
		get
			{
			return _gemsData;
			}
		}

	public JSONNode ItemData
		{
		get
			{
			return _itemData;
			}
		}

	public JSONNode GameServicesData
		{
		get
			{
			return _gameServicesData;
			}
		}

	public string[] SlotPriceList
		{
		get
			{
			return _slotPriceList;
			}
		}

	/// <summary>
	/// Converts milliseconds to seconds for FrameUpdate, e.g. 90000 becomes 90, and restarts the
	/// countdown from now.
	/// </summary>
	public	void	CommunicationsStartTicking( int millisecondsBetweenTicks )
		{
		_communicationsTickInterval = millisecondsBetweenTicks / 1000f;
		_communicationsTickLast = Time.time;
		_communicationsTickEnabled = true;
		}
		
	/// <summary>
	/// Only acts when ticking is on, so repeated pauses close the session once. The current pond
	/// fish's session is stopped when there is one; otherwise the latest session is closed.
	/// </summary>
	public	void	CommunicationsPauseTicking()
		{
		if ( _communicationsTickEnabled )
			{
			_communicationsTickEnabled = false;
			
			if (_gameData.CurrentPondFish != null)
				_gameData.CurrentPondFish.StopSession();
			else
				_gameData.CloseLatestSession();//for errors generated before CurrentPondFish is set
			}
		}

	/// <summary>
	/// A new session is started only when a pond fish and the pond exist; ticking is re-enabled
	/// either way.
	/// </summary>
	public	void	CommunicationsResumeTicking()
		{
		if ( !_communicationsTickEnabled )
			{
			
			if ( _gameData.CurrentPondFish != null && PondClass.Obj != null )
				_gameData.CurrentPondFish.StartNewSession();
				
			_communicationsTickEnabled = true;
			}
		}

	//Forces a call to Handle Tick & Flushes Session If Needed
	public	void	CommunicationsTickCheck()
		{
		// Throttled to one forced tick per ten seconds, reusing DATA_LOAD_TIMEOUT_SECONDS as the
		// gap; the first queued message is then flushed at once.
		float time = Time.time;
		float shiftInterval = DATA_LOAD_TIMEOUT_SECONDS;
		
		//is the game paused?
		if ( time >= _lastExitOrPauseTriggered + shiftInterval )
			{
			_lastExitOrPauseTriggered = time;
			
			CommunicationsTickHandler();
			
			//flush first pending messages immediately
			_serverPhp.ForceFlushNextMessage();
			}
		}
		
	/// <summary>
	/// Sends every queued pond session in one request. Pausing first closes the open session before
	/// the queue is read, and the resume at the end starts a new one. Sent sessions wait in
	/// SentSessionQueue until CommunicationsTick_CompleteHandler sees their ids acknowledged.
	/// </summary>
	public	void	CommunicationsTickHandler()
		{
		// Returning here also skips updating _communicationsTickLast, which FrameUpdate's catch-up
		// loop handles.
		if (PondClass.Obj != null && PondClass.Obj.Fish == null)
			{
			//The fish isn't properly initialised yet, abort, we'll catch up later
			return;
			}
		
		_communicationsTickLast = Time.time;
		CommunicationsPauseTicking();
	
		if ( _gameData.SessionQueue != null && _gameData.SessionQueue.Count > 0 )
			{
			//type is NORMAL by default
			List<PondSessionClass> sessionList = _gameData.SessionQueue;
			
			//We take the max type of all sessions. So if a session is GUARANTEED, they should all be.
			ServerInterfaceClass.DeliveryType deliveryType = ServerInterfaceClass.DeliveryType.Normal;
			
			foreach( PondSessionClass session in sessionList )
				{
				// Rejects a session whose client start went backwards, or one with the same client
				// start that began before the previous session ended, or any session ending before
				// it starts. Such a case is reported as a non-silent error and the method returns
				// before either queue is touched.
				if ( session.clientStart < _lastClientStart
						// we only have one session per client-start-time, so add a new one if we've gone up in time
						|| ( session.clientStart == _lastClientStart 
						//  the above condition means we have a new session start, so we do the next check based on that
						&& ( session.StartTimeInMilliseconds < _lastSessionEnd ) || session.EndTimeInMilliseconds < session.StartTimeInMilliseconds ) )
					{
					HandleError("[CommunicationsTickHandler] Session time error." + "session.clientStart: " + session.clientStart + ", _lastClientStart: " + _lastClientStart + ", session.StartTimeInMilliseconds: " + session.StartTimeInMilliseconds + ", _lastSessionEnd: " + _lastSessionEnd + ", session.EndTimeInMilliseconds: " + session.EndTimeInMilliseconds + ", session.StartTimeInMilliseconds: " + session.StartTimeInMilliseconds );
					return; //to make sure none of our subsequent sessions are cancelled by this.
					} 

				_lastClientStart = session.clientStart;
				_lastSessionEnd = session.EndTimeInMilliseconds;
				
				// Delivery is Guaranteed if any single session asks for it, otherwise Normal.
				if ( deliveryType != ServerInterfaceClass.DeliveryType.Guaranteed && session.deliveryType == ServerInterfaceClass.DeliveryType.Guaranteed )
					{
					deliveryType = ServerInterfaceClass.DeliveryType.Guaranteed;
					}
				}

			string sessionListJson = PondSessionClass.toJSON( sessionList );

			// Sessions are copied to the sent queue before the pending queue is cleared, so
			// nothing is lost between the two.
			_gameData.SentSessionQueue.AddRange( sessionList );
			_gameData.SessionQueue.Clear();
			
			bool urgent = false;//For game debugging
			if ( _serverPhp.ServerVersion != ZKGameInitialiser.LIVE )
				Common.OutputAppendText ( "\n CommunicationsTick(): calling Php.CommunicationsTick().\n " + sessionListJson, 0x400000 );
			
			_serverPhp.CommunicationsTick( sessionListJson, deliveryType, urgent );
			}
			
		CommunicationsResumeTicking();//will be disabled and paused until we get a response
		}
		
	/// <summary>
	/// Applies a tick reply; nothing happens unless result is ok. Keys are handled in a fixed
	/// order: acknowledged sessions, social id update, flags, inbox, partner, MATE, EGG, treasure,
	/// BOUGHT_FISH, GEMS, CLAIM_FISH and achievements. A malformed MATE or EGG value throws,
	/// skipping every key after it.
	/// </summary>
	private void CommunicationsTick_CompleteHandler( object o, ServerResponseEventArgs e )
		{
		URLVariables result = e.data;
		
		int fish = -1;
		
		if ( result.getSingleValue("result") == "ok" )
			{
			//process the confirmed transactions
			string confirmedSessionsString = null;
			if ( result.tryGetSingleValue("sessions", out confirmedSessionsString ) )
				{
				// Session ids come separated by '~'; each removes at most one matching entry from
				// SentSessionQueue, searched from the end.
				string[] confirmedSessions = confirmedSessionsString.Split('~');

				foreach( string confirmedSessionId in confirmedSessions )
					{
					for ( int i = _gameData.SentSessionQueue.Count-1; i >= 0 ; i-- )
						{
						PondSessionClass session = _gameData.SentSessionQueue[i];
						
						if ( confirmedSessionId == session.SessionId )
							{
							//remove them from the sentSessionQ if we find them
							if ( _serverPhp.ServerVersion != ZKGameInitialiser.LIVE )
								Common.OutputAppendText("GameClass.as::CommunicationsTick_CompleteHandler: session " + confirmedSessionId + " acknowledged as received by server (session life cycle complete)", 0x400000 );
								
							_gameData.SentSessionQueue.RemoveAt( i );
							break;
							}
						}
					}
				}
				
			//handle a friend social id update
			string socialIDsString = result.getSingleValue("SOCIAL_ID_UPDATE", true);
			if ( socialIDsString != null && socialIDsString != string.Empty )
				{
				SetGameListAndShowRestoreGamePopup(socialIDsString);
				}
			
			//handle flags
			string flagsString = result.getSingleValue( "flags", true );
			int flags;
			// Only the new-support-messages bit is read; a clear bit leaves the stored flag as it
			// is.
			if ( flagsString != null && int.TryParse (flagsString, out flags ) )
				{
				//handle new-support-messages flag 
				if( ( flags & GameDataClass.NEW_SUPPORT_MESSAGES ) != 0 )
					{
					Obj.FlagNewSupportMessages = true;
					}
				}

				//handle inbox data
				string inboxData = result.getSingleValue("inboxData", true);
				if ( inboxData != null )
					{
					ProcessInboxData( inboxData );
					}

				//handle PARTNER response
				string partnerFish = result.getSingleValue("partner", true);
				if ( partnerFish != null) 
					{
					// Expected as url|fid; fewer than two parts are ignored. Any path that leaves
					// done false spurns the partner for that fid, including EggSlotsFull, a
					// missing pond, and a fid that is not the pond fish's.
					string[] partnerResult = partnerFish.Split('|');

					bool done = false;
					if (partnerResult != null && partnerResult.Length >= 2)
						{
						string resultURL = partnerResult[0];
						int fid = Int32.Parse(partnerResult[1]);

						if (resultURL == "EggSlotsFull")
							{
							if (IsPondCreated)
								_screenPond.DoNotAddPartnerFishBecauseEggSlotsAreFull();
							}
						else if (resultURL == "PossibleMissingSpurn")
							{
							// Counted as done only when the pond's own fish has this fid and
							// already has a partner.
							if (IsPondCreated && Obj._screenPond.Fish && Obj._screenPond.Fish.Genetics.Fid == fid && Obj._screenPond.PartnerFish != null)
								done = true;
							else
								done = false;
							}
						else if (IsPondCreated && _screenPond.Fish != null)
							{
							GeneticsClass gen = _screenPond.Fish.Genetics;
							if (gen.Gems.PortalCrafted && gen.Gems.PortalLevel == 8)
								done = false;//we're in the middle of breeding and already have a partner, do nothing!
							else if (gen.Fid == fid)
								done = _screenPond.TryAddPartnerFish(resultURL, fid);
							}


						if (!done) SpurnPartnerFor(fid);
						}
					}
				
				//handle MATE response
				List<string> mateActions = result.getValues("MATE");
				if (mateActions != null)
					{
					// Exactly one MATE value per reply is expected; two or more, or an empty list,
					// throw.
					if ( mateActions.Count == 1 )
						{
						ProcessMateAction ( mateActions[0], _screenPond );
						}
					else if ( mateActions.Count > 1 )
						{
						throw new System.Exception("GameClass::CommunicationsTick_CompleteHandler(): Error: We got more than one MATE action in the same tick.");					
						}
					else
						{
						throw new System.Exception("GameClass::CommunicationsTick_CompleteHandler(): empty object returned for MATE Action");
						}
					}
				//handle EGG responses
				List<string> eggHatchActions = result.getValues("EGG");
				if ( eggHatchActions != null )
					{
					if ( _serverPhp.ServerVersion != ZKGameInitialiser.LIVE )
						Common.OutputAppendText( "\n Game.as::CommunicationsTick_CompleteHandler: Hatch:2:eggHatchActions=" + eggHatchActions, 0x800000 );
					// Exactly one EGG value is processed; any other count logs and throws.
					if ( eggHatchActions.Count == 1 )
						{
						if ( _serverPhp.ServerVersion != ZKGameInitialiser.LIVE )
							Common.OutputAppendText( "\n Game.as::CommunicationsTick_CompleteHandler: Hatch:3:calling ProcessEggHatchAction", 0x800000 );
						ProcessEggHatchAction( eggHatchActions[0], _screenPond );
						}
					else
						{
						Common.OutputAppendText( "\n Game.as::CommunicationsTick_CompleteHandler(): ERROR unknown Object type returned for EGG Action", 0x10000 );
						throw new System.Exception("GameClass::CommunicationsTick_CompleteHandler(): unknown Object type returned for EGG Action");
						}
					}

				string treasure = result.getSingleValue("treasure");
				if (treasure != null)//treasureString contains treasure opportunity
					{
					if (_serverPhp.ServerVersion != ZKGameInitialiser.LIVE)
						Common.OutputAppendText("\n Game.as::CommunicationsTick_CompleteHandler(): Server Offer new/current Treasure: " + treasure, 0x1000000);
						
					//Does the client have an active treasure already awarded?
					if (TreasureManagerClass.Obj != null && TreasureManagerClass.Obj.UnclaimedTreasure == null)//no active treasure
						{
						// A treasure offer is taken only when the manager holds no unclaimed
						// treasure and the pond fish has not crafted its portal.
						GemProgressDataClass gem = PondClass.Obj.Fish.Genetics.Gems;
						if (!gem.PortalCrafted)
							{
							if (_serverPhp.ServerVersion != ZKGameInitialiser.LIVE)
								Common.OutputAppendText("\n Game.as::CommunicationsTick_CompleteHandler(): Setting Unclaimed Treasure", 0x1000000);
						
							TreasureManagerClass.Obj.UnclaimedTreasure = treasure;
							}
						}
					}

				string boughtFishResponse = result.getSingleValue( "BOUGHT_FISH", true );
				if( boughtFishResponse != null )
					{
					// Expected as error|genetics; only the SLOTS case adds the fish, and the
					// waiting alert is hidden for every BOUGHT_FISH reply.
					string[] bfr = boughtFishResponse.Split('|');
					if( bfr != null && bfr.Length == 2 )
						{
						string boughtFishError = bfr[0];
						GeneticsClass f = GeneticsClass.MakeFromString( bfr[1] );
						
						if( boughtFishError == "SLOTS" )
							{
							int type = AddNewFishToSlots( f );
							// A non-normal collection event is displayed, and a completed
							// collection also opens the rewards popup for that pattern and rarity.
							if (type != EggClass.NormalEggCollectionEvent)
								{
								DisplayFishCollectionEvent( type, f.SkinPatternIndex, f.ColourSpotIndex, f.ColourBaseIndex );
								if (type == EggClass.CollectionCompleteEvent || type == EggClass.CollectionCompleteRareEvent)
									{
									uint index = (uint) f.SkinPatternIndex;
									bool isRare = GeneticsClass.IsRareColour(f.ColourSpotIndex);
									PopupRewardsClass.ShowPopupRewardsForCollectionCompletion(false, index, isRare);
									}
								}
							}
						}

					AlertManager.HideWaitingForServerAlert();
					}

				string gemResponse = result.getSingleValue("GEMS", true);
				if (gemResponse != null)
				{
					// Expected as fid|gem data; the data goes to the matching fish, and the pond
					// reloads its gems when that fish is the current one.
					string[] gems = gemResponse.Split('|');
					fish = Int32.Parse(gems[0]);
					string gemData = gems[1];

					GeneticsClass theFish = GameData.GetFish(fish);
					if (theFish != null)
					{
						theFish.SVR_gems = gemData;
						if (GameData.CurrentPondFish == theFish)
							{
							// this is a hack, do something like the old datachanged
							PondClass.Obj.GemDataReinitialised();
							}
					}
				}

				string claimFishResponse = result.getSingleValue( "CLAIM_FISH", true );
			if( claimFishResponse != null )
				{
					string[] cfr = claimFishResponse.Split('|');
					// failed shows an alert; SLOTS with genetics in the second part adds the fish
					// like BOUGHT_FISH; anything else is reported as a non-silent error.
					if ( cfr[0] == "failed" )
					{
						AlertManager.ShowAlertOk(Loc.T("There was a problem processing the gift. Please try again later", "IDS_CLAIM_GIFT_FAILED"), null, AlertClass.Type.ALERT_ERROR);
					}
					else
					{
						if ( cfr[0] != "SLOTS" )
						{
							HandleError("We shouldn't have a gift coming from the inbox if there's no room in the SLOTS!");
						}
						else
						{
							string cleanResponse = cfr[1];
							var g = new GeneticsClass();
							g.InitialiseFromString( cleanResponse );
							
							int type = AddNewFishToSlots( g );
							if (type != EggClass.NormalEggCollectionEvent)
							{
								DisplayFishCollectionEvent( type, g.SkinPatternIndex, g.ColourSpotIndex, g.ColourBaseIndex );
								if (type == EggClass.CollectionCompleteEvent || type == EggClass.CollectionCompleteRareEvent)
								{
									uint index = (uint) g.SkinPatternIndex;
									bool isRare = GeneticsClass.IsRareColour(g.ColourSpotIndex);
									PopupRewardsClass.ShowPopupRewardsForCollectionCompletion(false, index, isRare);
								}
							}
						}
					}
				
					AlertManager.HideWaitingForServerAlert();
				}
				
				//ProcessAchievements of newly unlocked achievements
				string currentAchievementsResponse = result.getSingleValue("achievements", true);
				int newlyUnlockedAchievements;
				// The achievements value is parsed as an int and passed on only when parsing
				// succeeds.
				if (currentAchievementsResponse != null && int.TryParse(currentAchievementsResponse, out newlyUnlockedAchievements))
					{
					ProcessNewlyUnlockedAchievements(newlyUnlockedAchievements);
					}
			}
		}
	
	private void ProcessNewlyUnlockedAchievements(int inNewlyUnlockedAchievements)
	{
		GameData.AddNewlyUnlockedAchievements(inNewlyUnlockedAchievements, true);
	}

	/// <summary>
	/// Returns the collection event type from RegisterFishInCollection. If game data refuses the
	/// fish, a non-silent error is raised and the normal event is returned, so callers show nothing
	/// extra.
	/// </summary>
	public int	AddNewFishToSlots( GeneticsClass inGenetics )
		{
		if ( !_gameData.AddFishToSlots( inGenetics ) )
			{
			HandleError( "the server thinks we have room for this fish in SLOTS but we don't!" );
			return EggClass.NormalEggCollectionEvent;
			}

		int type = _gameData.RegisterFishInCollection( inGenetics );
		
		// The slots screen is refreshed only when it is the active screen and no transition is
		// running.
		var screenFishSlots = GameController.Obj.screenNavigator.activeScreen as ScreenFishSlotsClass;
		
		//If we are already on SlotsScreen, need to Refresh
		if ( screenFishSlots != null && !GameController.Obj.screenNavigator.IsInTransition)
			screenFishSlots.RefreshAfterNewFishAdded();
		
		return type;
		}
	
	public void	DisplayFishCollectionEvent( int inCollectionEventType, int inPatternIndex, int inColourSpot, int inColourBase )
		{
		if( inCollectionEventType == EggClass.CollectionCompleteEvent || inCollectionEventType == EggClass.CollectionCompleteRareEvent )
			{
			bool isRare = ( inCollectionEventType == EggClass.CollectionCompleteRareEvent );
			// The reward key is pattern, then Rare or Common, then the index zero-padded through
			// Common.ZeroPad with width 2.
			_gameData.GiveRewards( "pattern" + (isRare?"Rare":"Common") + Common.ZeroPad( inPatternIndex ,2));
			
			// Each pattern and rarity pair has one id, index*2 plus 1 when rare; e.g. pattern 7
			// gives 14 common and 15 rare. The id is added only once.
			if (Obj.GameData.CollectionsRecentlyCompleted.IndexOf(inPatternIndex*2 + (isRare?1:0)) < 0)
				{
				Obj.GameData.CollectionsRecentlyCompleted.Add(inPatternIndex*2 + (isRare?1:0));
				}
			}
		else
			{
			//collection meter
			if ( PondClass.Obj && PondClass.Obj.InfoPanelController && inCollectionEventType != EggClass.NormalEggCollectionEvent )
				{
				// Collection progress shows an info panel, only while the pond and its panel
				// controller exist.
				var alert = PrefabInstantiator.Obj.MakeInfoPanel ().AddComponent<InfoPanelCollectionAlertClass> ();
				alert.Initialise( inCollectionEventType, inPatternIndex, inColourSpot, inColourBase );
				}
			}
		}
	
	public void	SpurnPartnerFor( int inTriggerFid )
		{
		// The first spurn of fid 0 is tracked once in analytics; the flag is cleared on every
		// call.
		if (inTriggerFid == 0 && PondClass.Obj.Fid0NeverSpurnedOrMated == true)
			{
			Obj.AnalyticsTrackFTUE ("fid0_SpurnOrMate", "Spurn", Obj.ServerTimeNow - Obj.GameData.UserCreatedTime);
			}

		PondClass.Obj.Fid0NeverSpurnedOrMated = false;

		// The SPURN action goes to that fish's own session when it has one, otherwise to the
		// current session.
		GeneticsClass fish = _gameData.GetFish( inTriggerFid );
		if ( fish != null && fish.Session != null )
			{
			fish.Session.AddAction( "SPURN|" + inTriggerFid );
			}
		else //there's no valid session for the fish that requested the spurn
			_gameData.CurrentSession.AddAction( "SPURN|" + inTriggerFid );

		}
		
	/// <summary>
	/// Expects numEggs|pos|eggId|asset|eggData with exactly one egg; fewer than five parts or
	/// another egg count throws. The new egg is spawned in the pond when possible; otherwise it is
	/// stored in the egg list if that holds fewer than 8, and the pending egg references are
	/// cleared.
	/// </summary>
	private void	ProcessMateAction( string mateAction, PondClass PondScreen )
		{
		string[] tokens = mateAction.Split('|');
		
		if ( tokens != null && tokens.Length >= 5 )
			{
			int numEggs = Int32.Parse( tokens[0] );
			int pos = Int32.Parse( tokens[1] );

			if (numEggs != 1)
				throw new System.Exception("GameClass::ProcessMateAction(): Error: We got more than 1 egg in MATE action: " + mateAction);

			int eggId = Int32.Parse( tokens[2] );
			string asset = tokens[3];
			string eggData = tokens[4];

			EggDataClass newEgg = new EggDataClass(eggId, asset, eggData, pos);
			GameData.NewEgg = newEgg;

			bool EggSpawned = false;
			if ( PondScreen != null )
				EggSpawned = PondScreen.SpawnEggs( newEgg);

			if ( !EggSpawned )//could happen if low mem
				{
				if( GameData.EggList.Count < 8 )
					{
					GameData.AddEggToList( GameData.NewEgg );//no egg spawned, put it in list
					}
				else
					{
					HandleError( "ProcessMateAction() no egg spawn, and egg won't fit in list!!", true );
					}

				GameData.NewEgg = null;
				PondClass.Obj.Egg = null;
				}
			}
		else
			{
			throw new System.Exception("GameClass::ProcessMateAction(): Error: We have a malformed MATE action: " + mateAction);
			}
		}
		
	/// <summary>
	/// Only the second part, the hatched fish's genetics, is used. An empty value is reported and
	/// stops here; the fish is added to the slots, the pond egg takes its collection event type,
	/// and it hatches only when the pond is active and the egg is in HATCH_TO_FISH mode.
	/// </summary>
	private void	ProcessEggHatchAction( string eggHatchAction, PondClass PondScreen )
		{
		string[] tokens = eggHatchAction.Split('|');
		
		Common.OutputAppendText( "\n Game.as::ProcessEggHatchAction: Hatch:4:eggHatchActionPieces.length = " + tokens.Length, 0x800000 );
		
		if ( tokens != null && tokens.Length >= 2 )
			{
			if (tokens[1] == string.Empty)
				{
				HandleError( "ProcessEggHatchAction - Error - no fish data");
				return;
				}
				
			string geneticsString = tokens[1];
			
			GeneticsClass genetics = GeneticsClass.MakeFromString( geneticsString );
			// A null result is reported as a non-silent error but is still passed on below.
			if ( genetics == null )
				{
				HandleError( "The server sent us data that resulted in null Genetics! Data=" + eggHatchAction );
				}
				
			int eggHatchType = AddNewFishToSlots( genetics );

			if ( eggHatchType != EggClass.NormalEggCollectionEvent && PondClass.Obj.Egg != null )
				{
				PondClass.Obj.Egg.EggCollectionEventType = eggHatchType;
				}

			if ( PondClass.Obj.gameObject.activeInHierarchy && PondClass.Obj.Egg != null && PondClass.Obj.Egg.Mode == EggClass.EggMode.HATCH_TO_FISH )
				{
				PondClass.Obj.Egg.Hatch( genetics );
				}
			}
		}
		
	/// <summary>
	/// Updates the inbox from the server string and treats every index past the old length as new.
	/// NewGift is set when the inbox grew; among the new items, the first whose sender is non-empty
	/// and not the fixed test sender id opens one gift info panel.
	/// </summary>
	public void	ProcessInboxData( string inInboxData )
		{
		var inbox = _gameData.Inbox;
		
		var prevSize = inbox.length;
		inbox.FromString ( inInboxData );
		
		_gameData.NewGift = inbox.length > prevSize;//for lock screen hint panel
		
		for( int i = prevSize; i < inbox.length; ++i )
			{
			InboxItemClass item = inbox.ItemAt( i );
			
			string testSenderUid = "NORRATRA";
			if( item.SenderUid != string.Empty && item.SenderUid != testSenderUid  )
				{
				PondClass.Obj.InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelNewGiftClass), 3f);
				break;
				}
			}
			
		//update
		if( prevSize != inbox.length )
			{
			// A changed length refreshes the inbox screen, but only when it is the active screen.
			var inboxScreen = GameController.Obj.screenNavigator.activeScreen as ScreenInboxClass;
			if( inboxScreen != null ) inboxScreen.UpdateInboxScreen();
			}
		}

	public static bool allowTrace = true;
	}
