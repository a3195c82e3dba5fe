/*
 * Opens addresses through Unity's Application.OpenURL; the three helpers append a page id or user
 * name to a fixed social-site prefix.
 */
using UnityEngine;

namespace lib.utils
{
public static class OpenURL
{
	public static void OpenURLScheme(string inUrl)
	{
		// A null or empty address opens nothing.
		if (!string.IsNullOrEmpty(inUrl))
		{
			Application.OpenURL(inUrl);
		}
	}

	public static void OpenFacebookPage(string inPageId)
	{
		OpenURLScheme("https://www.facebook.com/" + inPageId);
	}

	public static void OpenTwitterUserPage(string inUserName)
	{
		OpenURLScheme("https://twitter.com/" + inUserName);
	}

	public static void OpenInstagramUserPage(string inUserName)
	{
		OpenURLScheme("https://www.instagram.com/" + inUserName + "/");
	}
}
}
