/*
 * Holds fixed build constants: version, revision, server and mode names, an app id, and one
 * settings key name.
 */
using System;

public class VersionClass
{
	public const string Version = "1.10.9";
	public const string P4V_REVISION = "7814";
	public const string Server = "live";
	public const string AppId = "YOUR_APP_ID";
	public const string CLIENT_MODE = "live";
	
	public const string MIN_CLIENT_VERSION_KEY = "minClientVersion";
	
	public VersionClass()
	{
	}
}
