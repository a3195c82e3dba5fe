// Stands in for the Facebook SDK for Unity (Facebook.Unity): a machine without Facebook, so the SDK initialises
// but a login never succeeds ("Facebook is not available") and the user has no friends. Only a test's own calls change that:
// FB.SucceedNextLoginForTest makes the next login succeed, FB.AddFriendForTest gives the logged-in user a friend.
// The Graph API answers "/me" and "/me/friends" from those (ids and names, no pictures); app requests are kept in FB.AppRequests.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result);

	public interface ILoginResult
	{
		string Error { get; }
		bool Cancelled { get; }
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		private List<string> _permissions = new List<string>();

		internal AccessToken(string inUserId)
		{
			UserId = inUserId;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }

		public IEnumerable<string> Permissions
		{
			get { return _permissions; }
		}

		internal void Grant(IEnumerable<string> inPermissions)
		{
			foreach (string permission in inPermissions)
			{
				if (!_permissions.Contains(permission))
				{
					_permissions.Add(permission);
				}
			}
		}
	}

	public interface IGraphResult
	{
		string Error { get; }
		string RawResult { get; }
	}

	public interface IAppRequestResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public enum HttpMethod
	{
		GET
	}

	internal class LoginResult : ILoginResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
	}

	internal class Result : IGraphResult, IAppRequestResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
	}

	public static class FB
	{
		private static string _nextLoginUserId;
		private static readonly Dictionary<string, string> _friends = new Dictionary<string, string>();

		// the app requests sent (message, title)
		public static readonly List<string[]> AppRequests = new List<string[]>();

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		/// <summary>
		/// Init finishes and calls onInit before it returns here, while the real SDK initialises
		/// asynchronously.
		/// </summary>
		public static void Init(Action onInit)
		{
			IsInitialized = true;
			if (onInit != null)
			{
				onInit();
			}
		}

		/// <summary>
		/// No login dialog is shown, and every permission asked for is granted at once; in the real
		/// SDK the user may cancel or decline permissions.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LoginResult result = new LoginResult();
			if (!IsLoggedIn && _nextLoginUserId != null)
			{
				AccessToken.CurrentAccessToken = new AccessToken(_nextLoginUserId);
				_nextLoginUserId = null;
			}
			if (IsLoggedIn)
			{
				if (permissions != null)
				{
					AccessToken.CurrentAccessToken.Grant(permissions);
				}
				result.AccessToken = AccessToken.CurrentAccessToken;
			}
			else
			{
				result.Error = "Facebook is not available";
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			_friends.Clear();
		}

		// The Graph API: "/me" gives the user's id, "/me/friends" their friends' ids and names; a query's other fields and other paths are not served.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			// The method argument is ignored here, while the real SDK sends the request with that
			// method.
			Result result = new Result();
			string path = query.Split('?')[0].TrimStart('/');
			if (!IsLoggedIn)
			{
				result.Error = "not logged in";
			}
			else if (path == "me")
			{
				result.RawResult = JsonSerializer.Serialize(new Dictionary<string, string> { { "id", AccessToken.CurrentAccessToken.UserId } });
			}
			else if (path == "me/friends")
			{
				List<Dictionary<string, string>> data = new List<Dictionary<string, string>>();
				foreach (KeyValuePair<string, string> friend in _friends)
				{
					data.Add(new Dictionary<string, string> { { "id", friend.Key }, { "name", friend.Value } });
				}
				result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object> { { "data", data } });
			}
			else
			{
				result.Error = "unknown path " + path;
			}
			callback(result);
		}

		// The request dialog: no one is here to pick the friends, so the request is kept and the dialog answers cancelled.
		public static void AppRequest(string message, string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Result result = new Result();
			if (IsLoggedIn)
			{
				AppRequests.Add(new string[] { message, title });
				result.Cancelled = true;
			}
			else
			{
				result.Error = "not logged in";
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		// Test hook: the next login succeeds, as this user.
		public static void SucceedNextLoginForTest(string inUserId)
		{
			_nextLoginUserId = inUserId;
		}

		// Test hook: the logged-in user has this friend on Facebook (until they log out).
		public static void AddFriendForTest(string inId, string inName)
		{
			_friends[inId] = inName;
		}
	}
}
