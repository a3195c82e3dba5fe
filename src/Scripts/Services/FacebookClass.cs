/*
 * Wraps the Facebook Unity SDK in a lazily made single instance. Initialise stores an error
 * callback and starts FB.Init. Connect logs in with read permissions, initialising the SDK first
 * if needed; the login callback then raises one of the public events and, on success, asks the
 * Graph API for the player's picture. GetFriendProfiles clears both friend lists and refills them
 * from one Graph call, then raises FriendProfilesReceived. Disconnect logs out and empties the
 * cached picture and lists. Results arrive through SDK callbacks, so callers wait on the events
 * rather than on return values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;
using SimpleJSON;
using lib.locale;

public class FacebookClass
{
	private static readonly string[] READ_PERMISSIONS = { "public_profile", "user_friends" };

	/// <summary>
	/// Created on first read of Obj, without locking.
	/// </summary>
	private static FacebookClass _obj;

	private HandleErrorDelegate _errorHandler;
	/// <summary>
	/// Set as soon as Initialise runs, before FB.Init finishes; FB.IsInitialized tells whether the
	/// SDK is ready.
	/// </summary>
	private bool _initialised;
	/// <summary>
	/// True from Connect until the login callback; a second Connect in that window does nothing.
	/// </summary>
	private bool _connecting;
	private string _myPictureUrl = string.Empty;
	private readonly List<string> _friendsPlatformUids = new List<string>();
	private readonly List<UserProfileClass> _friendsSocialDataList = new List<UserProfileClass>();

	public event EventHandler FacebookConnectedHandler;
	public event EventHandler FacebookConnectionCancelled;
	public event EventHandler FacebookConnectionFailedGeneric;
	public event EventHandler FacebookDisconnected;
	public event EventHandler FriendProfilesReceived;

	public static FacebookClass Obj
	{
		get
		{
			if (_obj == null)
			{
				_obj = new FacebookClass();
			}
			return _obj;
		}
	}

	public bool Initialised
	{
		get { return _initialised; }
	}

	public bool Connecting
	{
		get { return _connecting; }
	}

	public bool Connected
	{
		// Needs a live access token as well as the logged-in flag. Uid and HasPermission check it
		// before touching CurrentAccessToken.
		get { return FB.IsInitialized && FB.IsLoggedIn && AccessToken.CurrentAccessToken != null; }
	}

	public string Uid
	{
		get { return Connected ? AccessToken.CurrentAccessToken.UserId : string.Empty; }
	}

	public string SocialPlatformUid
	{
		get { return Uid; }
	}

	public string MyPictureURL
	{
		get { return _myPictureUrl; }
	}

	public List<string> FriendsPlatformUids
	{
		get { return _friendsPlatformUids; }
	}

	public List<UserProfileClass> FriendsSocialDataList
	{
		get { return _friendsSocialDataList; }
	}

	public void Initialise(HandleErrorDelegate inErrorHandler)
	{
		_errorHandler = inErrorHandler;
		_initialised = true;
		if (!FB.IsInitialized)
		{
			FB.Init(InitCompleteHandler);
		}
	}

	private void InitCompleteHandler()
	{
		Debug.Log("FacebookClass: initialised, logged in: " + FB.IsLoggedIn);
	}

	public bool HasPermission(string inPermission)
	{
		return Connected && AccessToken.CurrentAccessToken.Permissions != null && AccessToken.CurrentAccessToken.Permissions.Contains(inPermission);
	}

	public void Connect()
	{
		if (_connecting)
		{
			return;
		}

		_connecting = true;
		if (FB.IsInitialized)
		{
			LogIn();
		}
		else
		{
			// LogIn is passed as the Init callback, so login waits for the SDK to finish
			// initialising.
			FB.Init(LogIn);
		}
	}

	private void LogIn()
	{
		FB.LogInWithReadPermissions(READ_PERMISSIONS, LoginResultHandler);
	}

	private void LoginResultHandler(ILoginResult inResult)
	{
		// Cleared first, so Connect can be tried again after any outcome, including a failure.
		_connecting = false;

		// A cancel is kept apart from a failure and doesn't reach the error handler.
		if (inResult != null && inResult.Cancelled)
		{
			Debug.Log("FacebookClass: login cancelled");
			Raise(FacebookConnectionCancelled);
		}
		else if (inResult == null || !string.IsNullOrEmpty(inResult.Error) || !Connected)
		{
			// A login that reports no error but leaves no usable token is handled as a failure
			// too.
			string error = (inResult == null) ? "no result" : inResult.Error;
			Debug.Log("FacebookClass: login failed: " + error);
			if (_errorHandler != null)
			{
				_errorHandler("FacebookClass login failed: " + error, true);
			}
			Raise(FacebookConnectionFailedGeneric);
		}
		else
		{
			Debug.Log("FacebookClass: connected as " + Uid);
			// The picture request goes out before the connected event but is answered later, so
			// MyPictureURL can still be empty while the handlers run.
			FB.API("/me?fields=picture", HttpMethod.GET, MyPictureResultHandler);
			Raise(FacebookConnectedHandler);
		}
	}

	private void MyPictureResultHandler(IGraphResult inResult)
	{
		if (string.IsNullOrEmpty(inResult.Error))
		{
			// Reads picture.data.url from the Graph reply; on an error the field is left as it
			// was.
			_myPictureUrl = JSON.Parse(inResult.RawResult)["picture"]["data"]["url"].Value;
		}
	}

	public void Disconnect()
	{
		if (FB.IsInitialized)
		{
			FB.LogOut();
		}
		_myPictureUrl = string.Empty;
		_friendsPlatformUids.Clear();
		_friendsSocialDataList.Clear();
		Raise(FacebookDisconnected);
	}

	public void GetFriendProfiles()
	{
		// The lists are emptied even when not connected, and then no request is made and no event
		// fires.
		_friendsPlatformUids.Clear();
		_friendsSocialDataList.Clear();
		if (Connected)
		{
			FB.API("/me/friends?fields=id,name,picture", HttpMethod.GET, FriendProfilesResultHandler);
		}
	}

	private void FriendProfilesResultHandler(IGraphResult inResult)
	{
		if (!string.IsNullOrEmpty(inResult.Error))
		{
			// On an error the lists stay empty and FriendProfilesReceived is not raised.
			Debug.Log("FacebookClass: could not get the friends: " + inResult.Error);
			return;
		}

		foreach (JSONNode friend in JSON.Parse(inResult.RawResult)["data"].Children)
		{
			UserProfileClass profile = new UserProfileClass();
			// The friend's id fills both Uid and PlatformId, so the two lists stay index-aligned.
			profile.Uid = profile.PlatformId = friend["id"].Value;
			profile.Name = friend["name"].Value;
			profile.PictureUrl = friend["picture"]["data"]["url"].Value;
			_friendsPlatformUids.Add(profile.PlatformId);
			_friendsSocialDataList.Add(profile);
		}
		Raise(FriendProfilesReceived);
	}

	public void ShowFriendInvite()
	{
		// Does nothing when not connected.
		if (Connected)
		{
			FB.AppRequest(Loc.T("Come and play Zen Koi with me!", "IDS_FB_INVITE_MESSAGE"), title: Loc.T("Invite friends", "IDS_FB_INVITE_TITLE"), callback: InviteResultHandler);
		}
	}

	private void InviteResultHandler(IAppRequestResult inResult)
	{
		Debug.Log("FacebookClass: friend invite " + (inResult.Cancelled ? "cancelled" : !string.IsNullOrEmpty(inResult.Error) ? "failed: " + inResult.Error : "sent"));
	}

	private void Raise(EventHandler inEvent)
	{
		if (inEvent != null)
		{
			inEvent(this, EventArgs.Empty);
		}
	}
}
