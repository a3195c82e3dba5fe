// Stands in for Unity's UnityEngine.Social and the local user of UnityEngine.SocialPlatforms: no sign-in service is here, so nobody is signed in unless a test calls EngineHost.SignInForTest.
// The achievement progress a signed-in user reports and the service's screens the game asks for are kept, for the host and tests to read.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
		void Authenticate(Action<bool> callback);
	}

	internal sealed class StandInLocalUser : ILocalUser
	{
		internal string _signInId;

		public bool authenticated { get; private set; }
		public string id { get { return authenticated ? _signInId : ""; } }
		public string userName { get { return authenticated ? "Player " + _signInId : ""; } }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = _signInId != null;
			if (callback != null)
			{
				callback(authenticated);
			}
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		internal static readonly StandInLocalUser _localUser = new StandInLocalUser();

		public static ILocalUser localUser { get { return _localUser; } }

		public static readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();
		public static string ShownUI;

		/// <summary>
		/// Keeps no score, unlike Unity, which posts it to the service; only the callback runs.
		/// </summary>
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(_localUser.authenticated);
			}
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (_localUser.authenticated)
			{
				ReportedProgress[achievementID] = progress;
			}
			if (callback != null)
			{
				callback(_localUser.authenticated);
			}
		}

		public static void ShowLeaderboardUI()
		{
			ShownUI = "leaderboard";
		}

		public static void ShowAchievementsUI()
		{
			ShownUI = "achievements";
		}
	}
}
