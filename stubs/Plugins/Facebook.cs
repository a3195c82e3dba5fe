// Stands in for the Facebook SDK for Unity (Facebook.Unity): a machine without Facebook, so the SDK initialises
// but a login never succeeds ("Facebook is not available"). Only a test's own FB.LogInForTest(...) logs a user in.
using System;
using System.Collections.Generic;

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

	internal class LoginResult : ILoginResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(Action onInit)
		{
			IsInitialized = true;
			if (onInit != null)
			{
				onInit();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LoginResult result = new LoginResult();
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
		}

		// Test hook: a user is logged in, with the permissions given.
		public static void LogInForTest(string inUserId, params string[] inPermissions)
		{
			AccessToken token = new AccessToken(inUserId);
			token.Grant(inPermissions);
			AccessToken.CurrentAccessToken = token;
		}
	}
}
