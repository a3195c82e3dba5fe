// Stands in for the Google Analytics V4 Unity plugin: keeps what it is asked to log in Logged
// ("event|category|action|label|value", "screen|title", "exception|description|fatal") and sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public enum DebugMode
	{
		ERROR,
		WARNING,
		INFO,
		VERBOSE
	}

	public string androidTrackingCode;
	public string IOSTrackingCode;
	public string otherTrackingCode;
	public string productName;
	public string bundleIdentifier;
	public string bundleVersion;
	public int dispatchPeriod;
	public int sampleFrequency;
	public DebugMode logLevel;
	public bool anonymizeIP;
	public bool UncaughtExceptionReporting;
	public bool sendLaunchEvent;
	public bool dryRun;
	public int sessionTimeout;
	public bool enableAdId;

	public List<string> Logged = new List<string>();

	/// <summary>
	/// Does nothing here; the plugin starts a tracking session.
	/// </summary>
	public void StartSession()
	{
	}

	public void LogScreen(string title)
	{
		Logged.Add("screen|" + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Logged.Add("event|" + eventCategory + "|" + eventAction + "|" + eventLabel + "|" + value);
	}

	public void LogException(string exceptionDescription, bool isFatal)
	{
		Logged.Add("exception|" + exceptionDescription + "|" + isFatal);
	}
}
