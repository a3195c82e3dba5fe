/*
 * Wraps Unity's Social API in static state. Initialise makes one silent sign-in attempt. Connect
 * authenticates the local user, one attempt at a time, and passes the outcome to
 * ConnectionComplete, which raises an event and then calls the optional callback. Disconnect only
 * sets a local flag that hides Social's authenticated state, so Authenticated, Id and the report
 * methods act as signed out until the next Connect. The achievement and leaderboard screens sign
 * in on demand, and progress and scores are dropped while not authenticated.
 */
using System;
using UnityEngine;

public static class GameServicesClass
{
	private static bool _initialised;
	private static bool _connecting;
	private static bool _signedOut;

	public static event EventHandler ServiceConnectedEvent;
	public static event EventHandler ServiceConnectionFailedEvent;
	public static event EventHandler ServiceDisconnectedEvent;

	public static bool Initialised
	{
		get { return _initialised; }
	}

	public static bool Connecting
	{
		get { return _connecting; }
	}

	public static bool Authenticated
	{
		get { return !_signedOut && Social.localUser.authenticated; }
	}

	public static string Id
	{
		get { return Authenticated ? Social.localUser.id : string.Empty; }
	}

	public static void Initialise()
	{
		if (!_initialised)
		{
			_initialised = true;
			Connect(null, true);
		}
	}

	public static void Connect(Action<bool> inCallback = null, bool inSilent = false)
	{
		// A call made during a pending sign-in returns at once, and its callback is never called.
		if (_connecting)
		{
			return;
		}

		// Clears an earlier Disconnect. If Social still counts the user as authenticated, success
		// is reported at once without a new sign-in.
		_signedOut = false;
		if (Social.localUser.authenticated)
		{
			ConnectionComplete(true, inCallback, inSilent);
			return;
		}

		_connecting = true;
		Social.localUser.Authenticate(success =>
		{
			_connecting = false;
			ConnectionComplete(success, inCallback, inSilent);
		});
	}

	private static void ConnectionComplete(bool inSuccess, Action<bool> inCallback, bool inSilent)
	{
		if (inSuccess)
		{
			Debug.Log("GameServicesClass: signed in as " + Id);
			Raise(ServiceConnectedEvent);
		}
		else
		{
			// Silent only hides the log line; the failure event fires either way.
			if (!inSilent)
			{
				Debug.Log("GameServicesClass: sign-in failed");
			}
			Raise(ServiceConnectionFailedEvent);
		}

		if (inCallback != null)
		{
			inCallback(inSuccess);
		}
	}

	public static void Disconnect()
	{
		_signedOut = true;
		Raise(ServiceDisconnectedEvent);
	}

	public static void ShowAchievements()
	{
		if (Authenticated)
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			Connect(success => { if (success) Social.ShowAchievementsUI(); });
		}
	}

	public static void ShowLeaderboard()
	{
		if (Authenticated)
		{
			Social.ShowLeaderboardUI();
		}
		else
		{
			Connect(success => { if (success) Social.ShowLeaderboardUI(); });
		}
	}

	public static void UnlockAchievement(string inAchievementId)
	{
		UpdateAchievementProgress(inAchievementId, 1f);
	}

	public static void UpdateAchievementProgress(string inAchievementId, float inProgress)
	{
		if (Authenticated)
		{
			// Progress comes in as 0..1 and is reported as a percentage, so 0.5 becomes 50 and
			// UnlockAchievement's 1 becomes 100.
			Social.ReportProgress(inAchievementId, inProgress * 100.0, success => ReportResult("achievement " + inAchievementId, success));
		}
	}

	public static void UpdateLeaderboardScore(string inLeaderboardId, float inScore)
	{
		if (Authenticated)
		{
			// The score is truncated to a long, so 12.9 reports 12.
			Social.ReportScore((long)inScore, inLeaderboardId, success => ReportResult("leaderboard " + inLeaderboardId, success));
		}
	}

	private static void ReportResult(string inWhat, bool inSuccess)
	{
		if (!inSuccess)
		{
			Debug.Log("GameServicesClass: could not report " + inWhat);
		}
	}

	private static void Raise(EventHandler inEvent)
	{
		if (inEvent != null)
		{
			inEvent(null, EventArgs.Empty);
		}
	}
}
