/*
 * Builds form-encoded requests for named server scripts, sends them with URLLoader, and routes
 * each reply through a name-to-handler table into one shared completion handler, which checks the
 * reply and raises a per-request event. Some requests must arrive in order, chosen by script name
 * or by Guaranteed delivery, and these go into an outgoing queue. Only the queue head is scheduled
 * at a time: it is stamped with the queue's sequence id, and FrameUpdate sends it one second after
 * the last response. A reply whose seq matches the head removes the head and schedules the next
 * one. AwaitingQueuedMessageResponse gates this and arms a delayed retry. ServerIsOffline is set
 * by load failures or "ok_databaseOffline" and cleared by any completed reply, and ChangeEvent
 * reports these state changes.
 */
using lib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using URLLoaderNameSpace;
using URLVariablesNameSpace;
using lib.utils;

/// <summary>
/// ServerInterfaceClass
/// 
/// This class is the interface between the client and the various data storage systems.
/// </summary>
public class ServerInterfaceClass
{
	#region Versioning 

	/// <summary>
	/// Only compared against eVersionLive to decide whether debug text is written. GetServerVersion
	/// returns eVersionLive, so the non-live logging branches in this class are not taken as the
	/// code stands.
	/// </summary>
	public const int eVersionLive = 1;
	public const int eVersionTest = 2;
	public const int eVersionCode = 3;
	public const int eVersionDev = 4;
	public const int eVersionDev2 = 5;
	public const int eVersionLocalHost = 6;
	public const uint TEST_CLIENT = DeviceDetailsClass.ON_LOCAL_DEBUG;

	/// <summary>
	/// Dead and Invalid share the value 0. ConnectionState only ever returns Refreshing, Off or On.
	/// </summary>
	public enum Communications : int
	{
		Invalid,
		Dead = Invalid,
		Off,
		On,
		Refreshing,
	}

	public int ServerVersion
	{
		get { return _serverVersion; }
	}
	/// <summary>
	/// Read once, when the type is first used. The value "offline" makes RootURL null, which
	/// disables the connection test and the CDN URL. An unset variable falls back to the built-in
	/// root.
	/// </summary>
	private static string _rootUrl = Environment.GetEnvironmentVariable("ZENKOI_ROOT_URL");
	private const bool LOSSY_NETWORK = false;

	#endregion

	/// <summary>
	/// Two-deep history of request URLs and response bodies, so each holds the latest and the one
	/// before it. ReportErrorRequest attaches this history to error reports. ReportError traffic is
	/// never recorded, so that a report does not overwrite the history it is sending.
	/// </summary>
	private string _lastMessageSent = string.Empty;
	private string _previousMessageSent = string.Empty;
	private string _lastMessageReceived = string.Empty;
	private string _previousMessageReceived = string.Empty;

	/// <summary>
	/// Listener and loader for the one-shot connection test started by Initialise.
	/// OnServerUpTestHandler clears both after the first callback.
	/// </summary>
	private URLLoader.CallbackDelegate	_serverUpTestListener;
	private URLLoader					_serverUpTestLoader;

	/// <summary>
	/// Maps an event name to the completion handler that is attached to a loader's success event. A
	/// request with a null event name, or a name not in this table, gets no success handler, so its
	/// reply is never parsed.
	/// </summary>
	private Dictionary<string, EventHandler> _callbackLookup;

	#region ServerLocation 

	private int _serverVersion = eVersionLive;
	/// <summary>
	/// When non-null, Fb_appURL returns this value instead of deriving a URL from the client
	/// location.
	/// </summary>
	private static string _fb_appURL;

	#endregion
	/// <summary>
	/// Sent as var1 and var2 on every request. They are set by SetPlayerInfo and stay null until it
	/// is called.
	/// </summary>
	private string _playerPlatformUid;
	private string _playerPlatform;
	/// <summary>
	/// Stays empty until the first GetGameStartData call, so any request built before that sends an
	/// empty var3.
	/// </summary>
	private string _hash = string.Empty;

	protected HandleErrorDelegate HandleErrorFunction;
	protected OutputAppendTextDelegate OutputDebugFunction;

	/// <summary>
	/// Starts true. Until some reply completes, CommonServerRequest only tries to push the queue
	/// head, and a request that is not queued is not sent at all.
	/// </summary>
	private bool _serverIsOffline = true;
	private ServerMessageQueueClass _outgoingMessageQueue;
	/// <summary>
	/// True from the moment SendFirstQueuedMessage schedules the head until a matching reply, a
	/// server reset or an offline transition. While it is true, SendFirstQueuedMessage refuses to
	/// pick another message.
	/// </summary>
	private bool _awaitingQueuedMessageResponse = false;
	/// <summary>
	/// Handle of the pending delayed retry. Null means none is scheduled, which stops retries from
	/// stacking.
	/// </summary>
	private IEnumerator _retrySendFirstMessageCoroutine;
	/// <summary>
	/// Unscaled time at which AwaitingQueuedMessageResponse last went false. The next head is sent
	/// one second after it.
	/// </summary>
	private float _lastServerResponseRecievedTime;
	/// <summary>
	/// float.MaxValue means nothing is scheduled. FrameUpdate sends the active message once
	/// unscaled time exceeds this value.
	/// </summary>
	private float _nextMessageSendTime = float.MaxValue;
	/// <summary>
	/// Head message chosen by SendFirstQueuedMessage and waiting for FrameUpdate or
	/// ForceFlushNextMessage to actually send it.
	/// </summary>
	private QueuedServerMessageClass _activeQueuedServerMessage;

	/// <summary>
	/// Guaranteed forces a request into the outgoing queue and passes true as the queued message's
	/// final constructor argument. Normal requests are queued only if their script name is in
	/// MessageNeedsToBeQueued.
	/// </summary>
	public enum DeliveryType
	{
		Normal,
		Guaranteed,
	}

	/// <summary>
	/// ServerInterfaceClass constructor
	/// </summary>
	public ServerInterfaceClass(HandleErrorDelegate inHandleErrorFunction, OutputAppendTextDelegate inOutputDebugFunction)
	{
		HandleErrorFunction = inHandleErrorFunction;
		OutputDebugFunction = inOutputDebugFunction;

		// Each key must equal the event name that the request methods pass to CommonServerRequest.
		// Dictionary.Add throws if a key is added twice.
		_callbackLookup = new Dictionary<string, EventHandler>();

		_callbackLookup.Add("GetGameStartData", new EventHandler(GetGameStartData_CompleteHandler));
		_callbackLookup.Add("UpdateServerFriendsData", new EventHandler(UpdateServerFriendsData_CompleteHandler));
		_callbackLookup.Add("SendGiftRequest", new EventHandler(SendGiftRequest_CompleteHandler));
		_callbackLookup.Add("GetServerFriendsData", new EventHandler(GetServerFriendsData_CompleteHandler));
		_callbackLookup.Add("CommunicationsTick", new EventHandler(CommunicationsTick_CompleteHandler));
		_callbackLookup.Add("ProcessInAppPurchase", new EventHandler(ProcessInAppPurchase_CompleteHandler));
		_callbackLookup.Add("ResetAccount", new EventHandler(ResetAccount_CompleteHandler));
		_callbackLookup.Add("RestoreGameOverExistingID", new EventHandler(RestoreGameOverExistingID_CompleteHandler));
		_callbackLookup.Add("GetGamesMatchingSocialIDs", new EventHandler(GetGamesMatchingSocialIDs_CompleteHandler));
		_callbackLookup.Add("SetPreferenceLanguage", new EventHandler(SetPreferenceLanguage_CompleteHandler));
		_callbackLookup.Add("SendSupportMessage", new EventHandler(SendSupportMessage_CompleteHandler));
		_callbackLookup.Add("GetSupportHistory", new EventHandler(GetSupportHistory_CompleteHandler));

        _serverVersion = GetServerVersion();

		_outgoingMessageQueue = new ServerMessageQueueClass();
		// Has no effect here, because the setter acts only when the value changes and the field
		// already starts false. No ChangeEvent and no retry are produced.
		AwaitingQueuedMessageResponse = false;
	}

	/// <summary>
	/// Returns the App ID registered at Facebook.
	/// </summary>
	public static string GetAppId()
	{
		return "YOUR_FACEBOOK_APP_ID";
	}

	public static int GetServerVersion()
	{
		// Fixed, so _serverVersion is always eVersionLive.
		return eVersionLive;
	}

	/// <summary>
	/// Raised when ServerIsOffline or AwaitingQueuedMessageResponse changes value, and on every
	/// assignment to InternetReachableNow.
	/// </summary>
	public event EventHandler ChangeEvent;

	/// <summary>
	/// Prepares the specified callback method to be triggered when the server connection verification request is successful.
	/// </summary>
	public void Initialise(URLLoader.CallbackDelegate serverConnectResponseHandler)
	{
		// In offline mode the handler is called at once with a null loader. With a root URL but no
		// handler, nothing is requested.
		if (RootURL != null)
		{
			_serverUpTestListener = serverConnectResponseHandler;
			if (_serverUpTestListener != null)
			{
				_serverUpTestLoader = URLLoader.Make();
				// The same handler is attached for success and for failure, so the listener must
				// inspect the loader to tell the two apart.
				_serverUpTestLoader.LoadSucceededEvent += OnServerUpTestHandler;
				_serverUpTestLoader.LoadFailedEvent += OnServerUpTestHandler;
				_serverUpTestLoader.Load(RootCDN_URL + 
					"cache/VersionLookup.json", 
					URLLoader.PostVarType.FormString, 
					0f, 
					15, 
					null, 
					true);
			}
		}
		else if (serverConnectResponseHandler != null)
		{
			serverConnectResponseHandler(null);
		}
	}

	public static string Protocol
	{
		get { return "https:"; }
	}

	public static string RootURL
	{
		get 
		{ 
			// The "offline" value turns RootURL into null, which also makes RootCDN_URL null.
			if (_rootUrl == "offline") return null; 
			return _rootUrl ?? Protocol + "//game-backend.example/Carpe/"; 
		}
	}

	public bool WaitingForGuaranteedMessageResponse
	{
		get
		{
			// True if any queued message has Priority set, including messages not yet sent. Scan
			// direction does not matter for this any-match test.
			for (int i = _outgoingMessageQueue.Messages.Count - 1; i >= 0; --i)
			{
				QueuedServerMessageClass message = _outgoingMessageQueue.Messages[i];
				if (message.Priority)
				{
					return true;
				}
			}

			return false;
		}
	}

	public static string RootCDN_URL
	{
		get 
		{
			return RootURL != null ? RootURL + "CDN/" : null;
		}
	}

	public string FullDomain
	{
		get
		{
			// Maps ClientLocation codes to a host. Any code not listed here gives null.
			switch(DeviceDetailsClass.Obj.ClientLocation)
			{
				case 1u:
				case 3u:
				case 7u:
					return "127.0.0.1:8080";
				case 2u:
				case 5u:
				case 6u:
				case 4u:
				case 8u:
				case 9u:
					return "studio-site.example";
			}
			return null;
		}
	}

	public string Fb_appURL
	{
		get 
		{
			// The cached override comes first. Location code 1 gets a local server path, and every
			// other code gets the Facebook canvas URL built from Fb_appNamespace.
			if (_fb_appURL != null) return _fb_appURL;
			switch(DeviceDetailsClass.Obj.ClientLocation)
			{
				case 1u:
				return Protocol + "//127.0.0.1:8080/ServerCode/";
			}
			return Protocol + "//apps.facebook.com/" + Fb_appNamespace + "/";
		}
	}
	
	public string Fb_appNamespace
	{
		get 
		{
			return "zen-koi";
		}
	}

	#region Server Interactions

	/// <summary>
	/// Deliver a request to download game start details.
	/// </summary>
	public void GetGameStartData()
	{
		// Generated once per instance. BitConverter yields text like "3F-A0-…" from the 16 random
		// bytes; removing the dashes and lowercasing leaves 32 hex characters.
		if (string.IsNullOrEmpty(_hash))
		{
			byte[] hashBytes = new byte[16];
			new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(hashBytes);
			_hash = BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLowerInvariant();
		}
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		// Device string and current language, joined by " ^ ".
		urlVars.AddField("var4", PlatformInterfaceClass.DeviceString + " ^ " + lib.locale.Loc.Language);
		urlVars.AddField("clientVersion", GameController.Version);
		// Local offset from UTC in seconds, for example "7200" at UTC+2 or "-18000" at UTC-5.
		urlVars.AddField("var5", (System.DateTime.Now - System.DateTime.UtcNow).TotalSeconds.ToString());
		// GetGameStartData is in the queued set, so this request always goes through the queue and
		// can be sent before the pond exists.
		CommonServerRequest(urlVars, "GetGameStartData", "GetGameStartData");
	}

	/// <summary>
	/// CommunicationsTick is always queued by name, so inDeliveryType only decides whether the
	/// queued message is flagged as Guaranteed.
	/// </summary>
	public void CommunicationsTick(string inTickData, DeliveryType inDeliveryType, bool inDebug = false)
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		urlVars.AddField("var4", inTickData);
		urlVars.AddField("var5", "live");
		urlVars.AddField("clientVersion", GameController.Version);
		if (inDebug)
			urlVars.AddField("XDEBUG_SESSION_START", string.Empty);
		CommonServerRequest(urlVars, "CommunicationsTick", "CommunicationsTick", inDeliveryType);
	}

	public void ProcessInAppPurchase(string inPurchaseType, string inTransactionData)
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		urlVars.AddField("var4", inPurchaseType);
		urlVars.AddField("var5", inTransactionData);
		urlVars.AddField("clientVersion", GameController.Version);
		// Queued both by name and by Guaranteed delivery, so it waits its turn behind earlier
		// queued messages.
		CommonServerRequest(urlVars, "ProcessInAppPurchase", "ProcessInAppPurchase", DeliveryType.Guaranteed);
	}

	/// <summary>
	/// The add and remove variants share one script. Add fills var5 and leaves var4 empty; remove
	/// does the opposite; var6 names the action.
	/// </summary>
	public void UpdateServerFriendsDataAdd(string inFriendsFacebookId)
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		urlVars.AddField("var4", string.Empty);
		urlVars.AddField("var5", inFriendsFacebookId);
		urlVars.AddField("var6", "add");
		urlVars.AddField("clientVersion", GameController.Version);
		// Not queued, so when the server is online it is sent at once, outside the sequence.
		CommonServerRequest(urlVars, "UpdateServerFriendsData", "UpdateServerFriendsData");
	}

	public void UpdateServerFriendsDataRemove(string inFriendsUid)
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		urlVars.AddField("var4", inFriendsUid);
		urlVars.AddField("var5", string.Empty);
		urlVars.AddField("var6", "remove");
		urlVars.AddField("clientVersion", GameController.Version);
		CommonServerRequest(urlVars, "UpdateServerFriendsData", "UpdateServerFriendsData");
	}

	public void SendGiftRequest(string inFriendsFbid, uint inFid)
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		urlVars.AddField("var4", inFriendsFbid);
		urlVars.AddField("var5", inFid.ToString());
		urlVars.AddField("clientVersion", GameController.Version);
		CommonServerRequest(urlVars, "SendGiftRequest", "SendGiftRequest", DeliveryType.Guaranteed);
	}

	public void GetServerFriendsData()
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		urlVars.AddField("clientVersion", GameController.Version);
		CommonServerRequest(urlVars, "GetServerFriendsData", "GetServerFriendsData");
	}

	public void RegisterFeedsIveSent(string inPostId, string inStoryId)
	{
		URLVariables scriptVars = new URLVariables();
		scriptVars.AddField("var1", _playerPlatformUid);
		scriptVars.AddField("var2", _playerPlatform);
		scriptVars.AddField("var3", Hash);
		scriptVars.AddField("var4", "register");
		scriptVars.AddField("var5", inStoryId);
		scriptVars.AddField("var6", inPostId);
		// A null event name means no success handler is attached, so the reply is neither parsed
		// nor raised as an event. Unlike most requests, no clientVersion field is sent.
		CommonServerRequest(scriptVars, "RegisterFeeds", null);
	}

	public void UpdateUserPermissions(bool inGranted)
	{
		URLVariables scriptVars = new URLVariables();
		scriptVars.AddField("var1", _playerPlatformUid);
		scriptVars.AddField("var2", _playerPlatform);
		scriptVars.AddField("var3", Hash);
		scriptVars.AddField("var4", inGranted ? "1" : "0");
		CommonServerRequest(scriptVars, "UpdateUserPermissions", null);
	}

	public void ResetAccount()
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		urlVars.AddField("var4", "###");
		CommonServerRequest(urlVars, "ResetAccount", "ResetAccount");
	}

	public void RestoreGameOverExistingID(string inUid)
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		urlVars.AddField("var4", inUid);
		// A reply carrying seqReset is accepted for this event, and it resets the queue's sequence
		// id.
		CommonServerRequest(urlVars, "RestoreGameOverExistingID", "RestoreGameOverExistingID");
		// Logs the identifiers and the target uid but not the hash.
		UnityEngine.Debug.Log(string.Format("var1={0}&var2={1}&var4={2}", _playerPlatformUid, _playerPlatform, inUid));
	}

	public void GetGamesMatchingSocialIDs()
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		// Guaranteed and also queued by name, so it is sent in order with the seq field and
		// flagged as Guaranteed.
		CommonServerRequest(urlVars, "GetGamesMatchingSocialIDs", "GetGamesMatchingSocialIDs", DeliveryType.Guaranteed);
	}

	public void SetPreferenceLanguage(string inLanguage)
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		urlVars.AddField("var4", inLanguage);
		CommonServerRequest(urlVars, "SetPreferenceLanguage", "SetPreferenceLanguage");
	}

	public void SendSupportMessage(string inEmail, string inMessage)
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		// Email and message are Base64-encoded before being added to the form.
		urlVars.AddField("var4", Base64.encode(inEmail, true));
		urlVars.AddField("var5", Base64.encode(inMessage, true));
		urlVars.AddField("clientVersion", GameController.Version);
		CommonServerRequest(urlVars, "SendSupportMessage", "SendSupportMessage");
	}

	public void GetSupportHistory()
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		CommonServerRequest(urlVars, "GetSupportHistory", "GetSupportHistory");
	}

	public void ReportErrorRequest(string inName, string inErrorText, string inLastScreenshotName, bool inSilent)
	{
		URLVariables urlVars = new URLVariables();
		urlVars.AddField("var1", _playerPlatformUid);
		urlVars.AddField("var2", _playerPlatform);
		urlVars.AddField("var3", Hash);
		urlVars.AddField("var4", inName);
		// Error text is cut to 4000 characters and each stored message to 1024*10 = 10240
		// characters, which bounds the size of the report.
		urlVars.AddField("var5", "v=" + GameController.Version + ", " + inErrorText.SafeSubstring(0, 4000));
		urlVars.AddField("var6", _lastMessageSent.SafeSubstring(0, 1024*10));
		urlVars.AddField("var7", _previousMessageSent.SafeSubstring(0, 1024*10));
		urlVars.AddField("var8", _lastMessageReceived.SafeSubstring(0, 1024*10));
		urlVars.AddField("var9", inLastScreenshotName);
		urlVars.AddField("var10", inSilent ? "silent" : string.Empty);
		urlVars.AddField("var11", _previousMessageReceived.SafeSubstring(0, 1024*10));
		// ReportError is neither queued nor recorded. While the server is offline,
		// CommonServerRequest drops it without sending anything or pushing the queue.
		CommonServerRequest(urlVars, "ReportError", null);
	}

	/// <summary>
	/// Generic Server Request
	/// </summary>
	private void CommonServerRequest(URLVariables inScriptVars, string inCorePhpName, string inCoreEventName, DeliveryType inDeliveryType = DeliveryType.Normal, string inRootUrl = null)
	{
		if (ServerVersion != eVersionLive)
		{
			OutputDebugFunction("CommonServerRequest: " + inCorePhpName + ".php?" + inScriptVars.ToString(), Common.eAppend_ServerComms);
		}

		bool needToQueue = false;

		// A request is queued if its script name is in the fixed list or it asks for Guaranteed
		// delivery. Queued messages are sent only through SendFirstQueuedMessage, never directly.
		if ((MessageNeedsToBeQueued(inCorePhpName)) ||
			(inDeliveryType == DeliveryType.Guaranteed))
		{
			needToQueue = true;
			QueuedServerMessageClass queuedMsg = new QueuedServerMessageClass(inScriptVars, inCorePhpName, inCoreEventName, null, inRootUrl, inDeliveryType == DeliveryType.Guaranteed);
			_outgoingMessageQueue.QueueMessage(queuedMsg);
		}

		// While offline, the current request is sent only if it was queued and is at the head.
		// Otherwise this call just tries to advance the queue.
		if (_serverIsOffline)
		{
			if (inCorePhpName != "ReportError")
			{
				SendFirstQueuedMessage();
			}
		}
		else if (needToQueue)
		{
			// Pushes the queue head, which may be an earlier message. Nothing is sent if a queued
			// reply is still awaited.
			SendFirstQueuedMessage();
		}
		else
		{
			// Only the direct-send path checks for a null script name.
			if (inCorePhpName == null)
			{
				GameClass.HandleError("CommonServerRequest:  inCorePhpName == null!", inSilent: false);
				return;
			}

			SendServerRequest(inScriptVars, inCorePhpName, inCoreEventName, inRootUrl);
		}
	}
	
	/// <summary>
	/// Sends a server request.
	/// </summary>
	private void SendServerRequest(URLVariables inScriptVars, string inCorePhpName,
		string inCoreEventName, string inRootUrl = null)
	{
		if (ServerVersion != eVersionLive)
		{
			var bnn = ServerIsOffline ? "Try calling" : "Calling";
			Common.OutputAppendText(bnn + " Php file: " + inCorePhpName + ".php data: " + inScriptVars.ToString(), Common.eAppend_ServerCommsLoaded);
		}

		// A null root falls back to RootURL at send time, so queued messages pick up the root that
		// is current when they are sent.
		inRootUrl = inRootUrl ?? RootURL;

		URLLoader myMessageLoader = URLLoader.Make();
		// Any load failure marks the server offline through ErrorHandler.
		myMessageLoader.LoadFailedEvent += new EventHandler(ErrorHandler);
		
		if (inCoreEventName != null)
		{
			EventHandler worker;
			if (_callbackLookup.TryGetValue(inCoreEventName, out worker))
			{
				myMessageLoader.LoadSucceededEvent += worker;
			}
		}

		float loadTimeout = 30;

		// Posts the form to root + script name + ".php".
		myMessageLoader.Load(inRootUrl + inCorePhpName + ".php",
			URLLoader.PostVarType.FormString, 0f, loadTimeout, inScriptVars.wwwForm, false);

		// Recorded after Load is issued. The previous last-sent entry shifts down, so the history
		// holds only the two most recent requests.
		if (MessageNeedsToBeLogged(inCorePhpName))
		{
			_previousMessageSent = _lastMessageSent;
			_lastMessageSent = ((inRootUrl != null) ? inRootUrl : string.Empty) + inCorePhpName + ".php?" + inScriptVars.ToString();
		}
	}
	
	/// <summary>
	/// Common_CompleteHandler wrapper to catch errors in release build.
	/// </summary>
	private void Common_CompleteHandler(string inEventName, URLLoader inEvent)
	{
		// When not running in release, we want to let the exception go through
		// so that it shows up in the debug log.
		if (!DeviceDetailsClass.Obj.InReleaseMode)
		{
			// Outside release mode, exceptions from reply handling propagate. In release they are
			// reported through HandleError instead.
			Common_CompleteHandler_call(inEventName, inEvent);
		}
		else 
		{
			// Catch Errors in release
			try
			{
				Common_CompleteHandler_call(inEventName, inEvent);
			}
			catch (Exception e)
			{
				GameClass.HandleError("[catch Common_CompleteHandler] Error " + 
					e.GetType() + ", stacktrace:" + e.StackTrace + ", " + e.Message, false);
			}
		}
	}

	/// <summary>
	/// Common actions when any server transaction completes.
	/// </summary>
	private void Common_CompleteHandler_call(string inEventName, URLLoader loader)
	{
		// Any reply that reaches here, even one rejected below, counts as proof that the server is
		// online.
		if (ServerIsOffline)
		{
			ServerIsOffline = false;
		}
		// Saves the older history so it can be restored if the reply is rejected. Example: history
		// (P, L) with reply C becomes (L, C); on rejection it returns to (P, L). If P was empty, C
		// stays as the last reply and the previous entry becomes empty.
		string tempPreviousMessageRecieved = string.Empty;
		if (MessageNeedsToBeLogged(inEventName))
		{
			tempPreviousMessageRecieved = _previousMessageReceived;
			_previousMessageReceived = _lastMessageReceived;
			_lastMessageReceived = loader.www.text;
		}

		string loaderText = loader.www.text;
		// Parsing starts at "result=", and anything before it in the body is ignored. A body
		// without it is rejected.
		int loaderResultsIndex = loaderText.IndexOf("result=");		
		if (loaderResultsIndex < 0)
		{
			if (tempPreviousMessageRecieved != string.Empty)
			{
				_lastMessageReceived = _previousMessageReceived;
			}
			_previousMessageReceived = tempPreviousMessageRecieved;
			GameClass.HandleError("ServerInterfaceClass.Common_CompleteHandler_call Error: result= is missing! " + 
				UnityEngine.WWW.UnEscapeURL(loaderText), inSilent: false);
			return;
		}

		URLVariables data = new URLVariables(loaderText.Substring(loaderResultsIndex));
		string data_result = data.getSingleValue("result", true);
		// A seqReset value is accepted only for RestoreGameOverExistingID, or for GetGameStartData
		// when that message is still the queue head. Any other case is reported with the silent
		// flag and goes no further. uint.Parse throws on a non-numeric value.
		if (data.data.ContainsKey("seqReset"))
		{
			if (inEventName == "RestoreGameOverExistingID")
			{
				_outgoingMessageQueue.ResetSequenceId(uint.Parse(data.getSingleValue("seqReset", true)));
			}
			else if (inEventName == "GetGameStartData")
			{
				if (_outgoingMessageQueue.IsEmpty)
				{
					GameClass.HandleError("ServerInterfaceClass::Common_CompleteHandler_call() " +
						"seqReset included response, but the _outgoingMessageQueue IsEmpty: " + 
						data.ToString(), true);
					return;
				}
				if (_outgoingMessageQueue.FirstQueuedMessage.CoreEventName != "GetGameStartData")
				{
					GameClass.HandleError("ServerInterfaceClass::Common_CompleteHandler_call() " +
						"seqReset included response, but FirstQueuedMessage.CoreEventName != GetGameStartData: " + 
						data.ToString(), true);
					return;
				}
				_outgoingMessageQueue.ResetSequenceId(uint.Parse(data.getSingleValue("seqReset", true)));
			}
			else
			{
				GameClass.HandleError("ServerInterfaceClass::Common_CompleteHandler_call() " +
					"seqReset included in a non-GetGameStartData response: " + 
					data.ToString(), true);
				return;
			}
		}
		else if (data.seq != null && data.seq != _outgoingMessageQueue.SequenceId)
		{
			if (tempPreviousMessageRecieved != string.Empty)
			{
				_lastMessageReceived = _previousMessageReceived;
			}
			_previousMessageReceived = tempPreviousMessageRecieved;
			GameClass.HandleError("ServerInterfaceClass::Common_CompleteHandler_call() " +
				"ResponseSequence(" + data.seq +
				") != _outgoingMessageQueue.SequenceId(" + _outgoingMessageQueue.SequenceId.ToString() + ")" + 
				data.ToString(), inSilent: false);
			return;
		}

		// Clears the waiting flag but leaves the head in the queue.
		if (data_result == "serverResettingClient")
		{
			AwaitingQueuedMessageResponse = false;
			GameClass.ServerResettingClient();
			return;
		}

		// Any result beginning with "ok" passes, including the "ok_…" variants handled just below.
		if (!data_result.StartsWith("ok"))
		{
			if (tempPreviousMessageRecieved != string.Empty)
			{
				_lastMessageReceived = _previousMessageReceived;
			}
			_previousMessageReceived = tempPreviousMessageRecieved;

			GameClass.HandleError("ServerInterfaceClass.Common_CompleteHandler_call Error: result is NOT ok " + 
				UnityEngine.WWW.UnEscapeURL(data.ToString()), inSilent: false);
			return;
		}

		Common.OutputAppendText("ServerInterfaceClass.Common_CompleteHandler_call Received " +
			loaderText, Common.eAppend_ServerCommsLoaded);

		if (data_result == "ok_databaseOffline")
		{
			// Going offline also clears AwaitingQueuedMessageResponse. The head stays queued and
			// no response event is raised.
			ServerIsOffline = true;
			return;
		}

		if (data_result == "ok_outdatedClient")
		{
			GameClass.Obj.ShowClientNeedsToBeUpdated();
			return;
		}

		if (inEventName != null)
		{
			// Subscribers see the reply before the queue advances.
			FireServerResponseEvent(inEventName, data);
		}

		// The queue advances only while a queued reply is awaited, and only if this reply is
		// either a seqReset for the head's event or carries the head's seq. Example: head sent
		// with seq 5 and a reply with seq 5 removes the head and schedules the next.
		bool queueRefreshResponse = data.data.ContainsKey("seqReset") && inEventName == FirstQueuedMessageEventName;
		bool matchesFirstQueuedMessageResponse = _outgoingMessageQueue.FirstQueuedMessage != null &&
			(data.seq != null && data.seq == _outgoingMessageQueue.FirstQueuedMessage.ScriptVars.seq);
		if (AwaitingQueuedMessageResponse && (queueRefreshResponse || matchesFirstQueuedMessageResponse))
		{
			AwaitingQueuedMessageResponse = false;
			_outgoingMessageQueue.RemoveFirstQueuedMessage();
			SendFirstQueuedMessage();
		}
	}
	
	
	#region Response Handlers 
	
	/// <summary>
	/// Custom event to manage completion of the 'GetGameStartData' server transaction.
	/// </summary>
	private void GetGameStartData_CompleteHandler(object o, EventArgs e)
	{
		// Every completion handler casts its sender to URLLoader, so it must be raised by the
		// loader itself.
		Common_CompleteHandler("GetGameStartData", (URLLoader)o);
	}
	
	/// <summary>
	/// Custom event to manage completion of the 'UpdateServerFriendsData' server transaction.
	/// </summary>
	private void UpdateServerFriendsData_CompleteHandler(object o, EventArgs e)
	{
		Common_CompleteHandler("UpdateServerFriendsData", (URLLoader)o);
	}

	/// <summary>
	/// Custom event to manage completion of the 'SendGiftRequest' server transaction.
	/// </summary>
	private void SendGiftRequest_CompleteHandler(object o, EventArgs e)
	{
		Common_CompleteHandler("SendGiftRequest", (URLLoader)o);
	}

	/// <summary>
	/// Custom event to manage completion of the 'GetServerFriendsData' server transaction.
	/// </summary>
	private void GetServerFriendsData_CompleteHandler(object o, EventArgs e)
	{
		Common_CompleteHandler("GetServerFriendsData", (URLLoader)o);
	}
	
	/// <summary>
	/// Custom event to manage completion of the 'CommunicationsTick' server transaction.
	/// </summary>
	private void CommunicationsTick_CompleteHandler(object o, EventArgs e)
	{
		Common_CompleteHandler("CommunicationsTick", (URLLoader)o);
	}

	private void ProcessInAppPurchase_CompleteHandler(object o, EventArgs e)
	{
		Common_CompleteHandler("ProcessInAppPurchase", (URLLoader)o);
	}
	
	/// <summary>
	/// Custom event to manage completion of the 'ResetAccount' server transaction.
	/// </summary>
	private void ResetAccount_CompleteHandler(object o, EventArgs e)
	{
		Common_CompleteHandler("ResetAccount", (URLLoader)o);
	}

	private void RestoreGameOverExistingID_CompleteHandler(object o, EventArgs e)
	{
		Common_CompleteHandler("RestoreGameOverExistingID", (URLLoader)o);
	}

	/// <summary>
	/// Server response to a GetGamesMatchingSocialIDs request.
	/// </summary>
	private void GetGamesMatchingSocialIDs_CompleteHandler(object o, EventArgs e)
	{
		Common_CompleteHandler("GetGamesMatchingSocialIDs", (URLLoader)o);
	}

	private void SetPreferenceLanguage_CompleteHandler(object o, EventArgs e)
	{
		Common_CompleteHandler("SetPreferenceLanguage", (URLLoader)o);
	}

	private void SendSupportMessage_CompleteHandler(object o, EventArgs e)
	{
		Common_CompleteHandler("SendSupportMessage", (URLLoader)o);
	}

	private void GetSupportHistory_CompleteHandler(object o, EventArgs e)
	{
		Common_CompleteHandler("GetSupportHistory", (URLLoader)o);
	}

	/// <summary>
	/// Diagnostics event emitted when the connection to the server is opened.
	/// </summary>
	private void OpenHandler(object o, EventArgs e)
	{
		URLLoader loader = ((URLLoader)o);
		if (ServerVersion != eVersionLive)
		{
            OutputDebugFunction("OpenHandler: " + loader, 2048u);
        }
	}
	
	/// <summary>
	/// Custom event emitted when the connection to the server cannot be opened.
	/// </summary>
	private void ErrorHandler(object o, EventArgs e)
	{
		URLLoader loader = ((URLLoader)o);
		if (ServerVersion != eVersionLive)
		{
            OutputDebugFunction("ErrorHandler: " + loader, 2048u);            
        }
		// Clears AwaitingQueuedMessageResponse through the ServerIsOffline setter, so the head can
		// be picked again on the next push or retry.
		ServerIsOffline = true;
	}

	/// <summary>
	/// Event emitted when the connection to the server has been verified.
	/// </summary>
	private void OnServerUpTestHandler(object o, EventArgs e)
	{
		// Invoked once, for either outcome, before the fields are cleared. This makes the
		// connection test one-shot.
		_serverUpTestListener((URLLoader)o);

		_serverUpTestLoader = null;
		_serverUpTestListener = null;
	}

	#endregion

	#endregion

	public void SetPlayerInfo(string inPlayerUid, string inPlayerPlatformUid, string inPlayerPlatform)
	{
		// Null values are reported but still stored. inPlayerUid is checked but not kept.
		if (inPlayerUid == null || inPlayerPlatformUid == null)
		{
			GameClass.HandleError("ServerInterfaceClass.SetPlayerInfo received invalid data: inPlayerUid - " +
				inPlayerUid + " inPlayerPlatformUid - " + inPlayerPlatformUid, inSilent: false);
		}
		_playerPlatformUid = inPlayerPlatformUid;
		_playerPlatform = inPlayerPlatform;
	}
	
	public string Hash
	{
		get { return _hash; }
	}

	public bool InternetReachableNow
	{
		// The assigned value is ignored; any assignment just raises ChangeEvent.
		set
		{
			if (ChangeEvent != null)
			{
				ChangeEvent(this, new EventArgs());
			}
		}
	}

	public bool ServerIsOffline
	{
		get { return _serverIsOffline; }
		set
		{
			// ChangeEvent fires only on a real change, but every assignment of true clears the
			// waiting flag.
			if (value != _serverIsOffline)
			{
				_serverIsOffline = value;
				if (ChangeEvent != null)
				{
					ChangeEvent(this, new EventArgs());
				}
			}

			if (_serverIsOffline)
			{
				AwaitingQueuedMessageResponse = false;
			}
		}
	}

	public bool AwaitingQueuedMessageResponse
	{
		get { return _awaitingQueuedMessageResponse; }
		private set
		{
			// Acts only on a change. Going false stamps the response time used to space sends.
			// Going true schedules RetrySendFirstQueuedMessage through
			// CoroutineUtility.DelayCall(8, …) unless a retry is already pending.
			if (AwaitingQueuedMessageResponse != value)
			{
				if (!value)
				{
					_lastServerResponseRecievedTime = UnityEngine.Time.unscaledTime;
				}
				_awaitingQueuedMessageResponse = value;
				if (ChangeEvent != null)
				{
					ChangeEvent(this, new EventArgs());
				}
				if (_awaitingQueuedMessageResponse && _retrySendFirstMessageCoroutine == null)
				{
					_retrySendFirstMessageCoroutine = CoroutineUtility.DelayCall(8, RetrySendFirstQueuedMessage);
				}
			}
		}
	}

	private void RetrySendFirstQueuedMessage()
	{
		// Cleared first so that a new retry can be scheduled from within this call.
		_retrySendFirstMessageCoroutine = null;

		if (_outgoingMessageQueue.IsEmpty)
		{
			return;
		}

		// While a reply is still awaited this returns false at once, and the retry is rescheduled.
		// It therefore keeps polling and resends only after the flag has been cleared by a reply,
		// a reset or going offline.
		bool buildRequestSuccess = SendFirstQueuedMessage();
		if (!buildRequestSuccess)
		{
			if (_awaitingQueuedMessageResponse && _retrySendFirstMessageCoroutine == null)
			{
				_retrySendFirstMessageCoroutine = CoroutineUtility.DelayCall(8, RetrySendFirstQueuedMessage);
			}
		}
	}

	private void FireServerResponseEvent(string inCoreEventName, URLVariables data)
	{
		// Event arguments carry the name "ServerResponse" plus the event name. An unknown name
		// raises nothing.
		switch(inCoreEventName)
		{
		case "GetGameStartData":
			if (ServerResponseGetGameStartData != null)
				ServerResponseGetGameStartData(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		case "UpdateServerFriendsData":
			if (ServerResponseUpdateServerFriendsData != null)
				ServerResponseUpdateServerFriendsData(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		case "SendGiftRequest":
			if (ServerResponseSendGiftRequest != null)
				ServerResponseSendGiftRequest(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		case "GetServerFriendsData":
			if (ServerResponseGetServerFriendsData != null)
				ServerResponseGetServerFriendsData(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		case "CommunicationsTick":
			if (ServerResponseCommunicationsTick != null)
				ServerResponseCommunicationsTick(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		case "ProcessInAppPurchase":
			if (ServerResponseProcessInAppPurchase != null)
				ServerResponseProcessInAppPurchase(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		case "ResetAccount":
			if (ServerResponseResetAccount != null)
				ServerResponseResetAccount(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		case "RestoreGameOverExistingID":
			if (ServerResponseRestoreGameOverExistingID != null)
				ServerResponseRestoreGameOverExistingID(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		case "GetGamesMatchingSocialIDs":
			if (ServerResponseGetGamesMatchingSocialIDs != null)
				ServerResponseGetGamesMatchingSocialIDs(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		case "SetPreferenceLanguage":
			if (ServerResponseSetPreferenceLanguage != null)
				ServerResponseSetPreferenceLanguage(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		case "SendSupportMessage":
			if (ServerResponseSendSupportMessage != null)
				ServerResponseSendSupportMessage(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		case "GetSupportHistory":
			if (ServerResponseGetSupportHistory != null)
				ServerResponseGetSupportHistory(this, new ServerResponseEventArgs("ServerResponse"+inCoreEventName, data));
			break;
		}
	}

	private bool MessageNeedsToBeLogged(string inPhpName)
	{
		// Only ReportError is left out of the sent and received history.
		switch (inPhpName)
		{
		case "ReportError":
			return false;
		default:
			return true;
		}
	}

	public delegate void ServerResponseEventHandler(object sender, ServerResponseEventArgs e);
	public event ServerResponseEventHandler ServerResponseGetGameStartData;
	public event ServerResponseEventHandler ServerResponseUpdateServerFriendsData;
	public event ServerResponseEventHandler ServerResponseSendGiftRequest;
	public event ServerResponseEventHandler ServerResponseGetServerFriendsData;
	public event ServerResponseEventHandler ServerResponseCommunicationsTick;
	public event ServerResponseEventHandler ServerResponseProcessInAppPurchase;
	public event ServerResponseEventHandler ServerResponseResetAccount;
	public event ServerResponseEventHandler ServerResponseRestoreGameOverExistingID;
	public event ServerResponseEventHandler ServerResponseGetGamesMatchingSocialIDs;
	public event ServerResponseEventHandler ServerResponseSetPreferenceLanguage;
	public event ServerResponseEventHandler ServerResponseSendSupportMessage;
	public event ServerResponseEventHandler ServerResponseGetSupportHistory;

	private bool MessageNeedsToBeQueued(string inPhpName)
	{
		// Names in this list always go through the ordered queue, whatever DeliveryType is given.
		switch (inPhpName)
		{
		case "CommunicationsTick":
		case "GetGameStartData":
		case "ProcessInAppPurchase":
		case "SendGiftRequest":
		case "VerifyVungleAdViewed":
		case "GetGamesMatchingSocialIDs":
			return true;
		}
		return false;
	}

	/// <summary>
	/// Server interface per-frame handling method.  
	/// </summary>
	/// <remarks>
	/// Sends any outgoing queued messages which are now ready to be sent
	/// </remarks>
	public void FrameUpdate()
	{
		// Example: last response at 10.0 s, so the head goes out on the first frame after 11.0 s.
		// Resetting the time and clearing the active message makes sure it is sent only once.
		if (_activeQueuedServerMessage != null && UnityEngine.Time.unscaledTime > _nextMessageSendTime)
		{
			_nextMessageSendTime = float.MaxValue;
			SendServerRequest(_activeQueuedServerMessage.ScriptVars,
				_activeQueuedServerMessage.CorePhpName,
				_activeQueuedServerMessage.CoreEventName,
				_activeQueuedServerMessage.RootUrl);
			_activeQueuedServerMessage = null;
		}
	}

	/// <summary>
	/// Sends the scheduled head at once, skipping the one-second spacing. If a reply is still
	/// awaited and nothing is active, nothing is sent.
	/// </summary>
	public void ForceFlushNextMessage()
	{
		if (_outgoingMessageQueue != null)
		{
			if (_activeQueuedServerMessage == null)
			{
				// Try to make another one
				SendFirstQueuedMessage();
			}
			if (_activeQueuedServerMessage != null)
			{
				// Send it with immediate effect
				_nextMessageSendTime = float.MaxValue;
				SendServerRequest(_activeQueuedServerMessage.ScriptVars,
					_activeQueuedServerMessage.CorePhpName,
					_activeQueuedServerMessage.CoreEventName,
					_activeQueuedServerMessage.RootUrl);
				_activeQueuedServerMessage = null;
			}
		}
	}

	public bool SendFirstQueuedMessage()
	{
		if (AwaitingQueuedMessageResponse)
		{
			return false;
		}
		QueuedServerMessageClass queuedServerMessage = _outgoingMessageQueue.FirstQueuedMessage;
		// Only GetGameStartData may leave before GameClass reports the pond as created. Any other
		// head waits.
		if (queuedServerMessage == null || 
			(queuedServerMessage.CorePhpName != "GetGameStartData" && 
			!GameClass.Obj.IsPondCreated))
		{
			return false;
		}
		if (queuedServerMessage.ScriptVars == null)
		{
			GameClass.HandleError("SendFirstQueuedMessage:  queuedServerMessage.ScriptVars == null!", inSilent: false);
			return false;
		}
		
		if (ServerIsOffline)
		{
			// Adds an "offline" field to the head's own form, so the flag travels with the
			// message.
			queuedServerMessage.ScriptVars.AddField("offline", string.Empty);
		}
		if (ServerVersion != eVersionLive)
		{
			Common.OutputAppendText("ServerInterfaceClass: Sending message at head of queue " + queuedServerMessage.CorePhpName +
				" data: " + queuedServerMessage.ScriptVars.ToString(), Common.eAppend_ServerComms);
		}

		// Every attempt, including resends, stamps the queue's current sequence id.
		queuedServerMessage.ScriptVars.seq = _outgoingMessageQueue.SequenceId;
		if (queuedServerMessage.CorePhpName == null)
		{
			GameClass.HandleError("SendFirstQueuedMessage:  CorePhpName == null!", inSilent: false);
			return false;
		}
		// checkSeq must equal the seq just assigned. Otherwise the mismatch is reported and the
		// head is not scheduled.
		if (queuedServerMessage.ScriptVars.checkSeq != queuedServerMessage.ScriptVars.seq)
		{
			GameClass.HandleError("SendFirstQueuedMessage:  Wrong sequenceId: " +
				queuedServerMessage.ScriptVars.seq + ", should be: " +
				queuedServerMessage.ScriptVars.checkSeq, inSilent: false);
			return false;
		}
		_activeQueuedServerMessage = queuedServerMessage;
		// If no response has ever been stamped, the time is 0, so the first head is sent on the
		// first frame after 1 s of unscaled time.
		_nextMessageSendTime = _lastServerResponseRecievedTime + 1;


		// Set before the request actually leaves in FrameUpdate, so later pushes are blocked from
		// this point on.
		AwaitingQueuedMessageResponse = true;
		if (ServerVersion != eVersionLive)
		{
			Common.OutputAppendText("SendFirstQueuedMessage() returning true. " +
				"_awaitingQueuedMessageResponse = " + AwaitingQueuedMessageResponse.ToString(),
				Common.eAppend_ServerComms);
		}

		return true;
	}

	private string FirstQueuedMessageEventName
	{
		get
		{
			var message = _outgoingMessageQueue.FirstQueuedMessage;
			return message != null ? message.CoreEventName : null;
		}
	}

	public int QueuedMessagesCount
	{
		get
		{
			return _outgoingMessageQueue.QueuedMessagesCount;
		}
	}

	public void ResetServerMessageQueue()
	{
		if (ServerVersion != eVersionLive)
		{
			Common.OutputAppendText("ServerInterfaceClass.ResetServerMessageQueue",
				Common.eAppend_ServerComms);
		}
		_outgoingMessageQueue.ResetMessageQueue();
		// Also stamps the response time if a reply was awaited, so the next head is spaced from
		// this reset.
		AwaitingQueuedMessageResponse = false;
	}

	public Communications ConnectionState
	{
		get
		{
			// Checked in order: a pending queued reply shows as Refreshing, then no internet or an
			// offline server shows as Off.
			if (AwaitingQueuedMessageResponse)
			{
				return Communications.Refreshing;
			}
			if (!GameClass.Obj.InternetReachable)
			{
				return Communications.Off;
			}
			if (_serverIsOffline)
			{
				return Communications.Off;
			}
			return Communications.On;
		}
	}
}
