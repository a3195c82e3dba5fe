/*
 * Holds static helpers shared across the game: console logging behind two switches, delay and
 * timestamp formatting, easing curves, small string, angle, bit and version helpers, list dedup
 * and shuffle, and a guess at the device locale. The delay formatters clamp negative seconds to
 * zero and split them with integer division. Apart from the two output switches, the helpers share
 * no state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace lib.utils
{
public static class Common
{
	public enum Transitions
	{
		LINEAR,
		EASE_IN,
		EASE_OUT,
		EASE_IN_OUT,
		EASE_IN_BACK,
		EASE_OUT_BACK,
		EASE_OUT_BOUNCE
	}

	// trace channels, named after their bit
	public enum TraceCodes : uint
	{
		TRACE_800_KOI_AND_CELLS = 0x800,
		TRACE_1000_PERFORMANCE_TIME = 0x1000
	}

	public enum TextOutput
	{
		Web
	}

	public enum logOutputs
	{
		Debug
	}

	public const uint eAppend_ServerComms = 0x2000;
	public const uint eAppend_ServerCommsLoaded = 0x4000;

	// plain debug text (no flags) and flagged trace text can be silenced separately
	public static bool allowDebug = true;
	public static bool allowTrace = true;

	private const float BACK_OVERSHOOT = 1.70158f;
	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	#region Output
	/// <summary>
	/// A flag of 0 marks debug text, gated by allowDebug. Any other value is trace text, gated by
	/// allowTrace and prefixed with its flags in hex, so 0x800 prints "[0x800] text".
	/// </summary>
	public static void OutputAppendText(string inText, uint inFlags = 0)
	{
		if (inFlags == 0 ? allowDebug : allowTrace)
		{
			WriteLine(inFlags == 0 ? inText : "[0x" + inFlags.ToString("X") + "] " + inText);
		}
	}

	/// <summary>
	/// Web-target text counts as trace and is tagged with the enum name, as "[Web] text".
	/// </summary>
	public static void OutputAppendText(string inText, TextOutput inOutput)
	{
		if (allowTrace)
		{
			WriteLine("[" + inOutput + "] " + inText);
		}
	}

	/// <summary>
	/// Text sent to logOutputs counts as debug and gets no prefix.
	/// </summary>
	public static void OutputAppendText(string inText, logOutputs inOutput)
	{
		if (allowDebug)
		{
			WriteLine(inText);
		}
	}

	private static void WriteLine(string inText)
	{
		// Leading newlines and spaces are dropped, and null prints as the word null.
		UnityEngine.Debug.Log(inText == null ? "null" : inText.TrimStart('\n', '\r', ' '));
	}
	#endregion

	#region Time
	// milliseconds since the game started
	public static int getTimer()
	{
		// realtimeSinceStartup keeps counting while timeScale is 0. The int range covers about
		// 24.8 days of milliseconds.
		return (int)(Time.realtimeSinceStartup * 1000f);
	}

	public static int ConvertToUnixTimestampInt(DateTime inDate)
	{
		return (int)ConvertToUnixTimestampDouble(inDate);
	}

	// dates without a kind are taken as UTC, like the server's
	public static double ConvertToUnixTimestampDouble(DateTime inDate)
	{
		// Only Local dates are converted; Utc and Unspecified dates are used as they are.
		// Math.Floor keeps whole seconds and rounds times before the epoch down, so -0.5 s gives
		// -1.
		if (inDate.Kind == DateTimeKind.Local)
		{
			inDate = inDate.ToUniversalTime();
		}
		return Math.Floor((inDate - UNIX_EPOCH).TotalSeconds);
	}

	// "3 days", "1 hour", "5 minutes", "20 seconds"
	public static string DelayToString(int inSeconds)
	{
		// Only the largest whole unit is kept, so 90061 gives "1 day", and negative input gives "0
		// seconds".
		inSeconds = Math.Max(0, inSeconds);
		if (inSeconds >= 86400) return Plural(inSeconds / 86400, "day");
		if (inSeconds >= 3600) return Plural(inSeconds / 3600, "hour");
		if (inSeconds >= 60) return Plural(inSeconds / 60, "minute");
		return Plural(inSeconds, "second");
	}

	// the two largest units: "2d 5h", "5h 12m", "12m 5s", "5s"
	public static string DelayToShortString(int inSeconds)
	{
		int[] parts = SplitDelay(inSeconds);
		string[] units = { "d", "h", "m", "s" };
		int first = 0;
		// Leading zero units are skipped, stopping at seconds, so 0 gives "0s". The following unit
		// is shown even when zero: 3600 gives "1h 0m".
		while (first < 3 && parts[first] == 0)
		{
			first++;
		}
		string result = parts[first] + units[first];
		if (first < 3)
		{
			result += " " + parts[first + 1] + units[first + 1];
		}
		return result;
	}

	// every unit from the largest one used: "1d 2h 3m 4s", "15m 30s"
	public static string DelayToFullString(int inSeconds)
	{
		int[] parts = SplitDelay(inSeconds);
		string[] units = { "d", "h", "m", "s" };
		string result = null;
		for (int i = 0; i < 4; i++)
		{
			// Zero units are skipped only until one is non-zero or seconds are reached, so 86405
			// gives "1d 0h 0m 5s".
			if (result == null && parts[i] == 0 && i < 3)
			{
				continue;
			}
			result = (result == null ? "" : result + " ") + parts[i] + units[i];
		}
		return result;
	}

	// "MM:SS", or "H:MM:SS" from one hour on
	public static string DelayToTimeCode(int inSeconds)
	{
		inSeconds = Math.Max(0, inSeconds);
		int hours = inSeconds / 3600;
		// Hours don't wrap at 24 and aren't padded: 3725 gives "1:02:05", and 125 gives "02:05".
		string minutesSeconds = ZeroPad(inSeconds / 60 % 60, 2) + ":" + ZeroPad(inSeconds % 60, 2);
		return hours > 0 ? hours + ":" + minutesSeconds : minutesSeconds;
	}

	private static int[] SplitDelay(int inSeconds)
	{
		inSeconds = Math.Max(0, inSeconds);
		// Days are not capped; hours, minutes and seconds wrap at 24, 60 and 60, so 93784 gives
		// [1, 2, 3, 4].
		return new int[] { inSeconds / 86400, inSeconds / 3600 % 24, inSeconds / 60 % 60, inSeconds % 60 };
	}

	private static string Plural(int inCount, string inUnit)
	{
		// Only exactly 1 stays singular, so 0 gives "0 seconds".
		return inCount + " " + inUnit + (inCount == 1 ? "" : "s");
	}
	#endregion

	#region Transitions
	// value at inTime of a move from inStart to inEnd that takes inDuration
	public static float Transition(float inTime, float inStart, float inEnd, float inDuration, Transitions inTransition)
	{
		// A zero or negative duration jumps to the end. The ratio is clamped, so times outside the
		// move give inStart or inEnd, though back easings still overshoot in between.
		float ratio = inDuration <= 0f ? 1f : Mathf.Clamp01(inTime / inDuration);
		return inStart + (inEnd - inStart) * TransitionRaw(ratio, inTransition);
	}

	// eased progress for a ratio from 0 to 1
	public static float TransitionRaw(float inRatio, Transitions inTransition)
	{
		// LINEAR and any unlisted value reach the default and return the ratio unchanged.
		float t = inRatio;
		switch (inTransition)
		{
		case Transitions.EASE_IN:
			return t * t * t;
		case Transitions.EASE_OUT:
			return EaseOut(t);
		case Transitions.EASE_IN_OUT:
			// Each half is a cubic squeezed into half the range, and the halves meet at 0.5. For
			// example, t=0.25 gives 0.0625, and t=0.75 gives 0.5+0.5*0.875=0.9375.
			return t < 0.5f ? 4f * t * t * t : 0.5f + 0.5f * EaseOut(2f * t - 1f);
		case Transitions.EASE_IN_BACK:
			// Dips below 0 before rising: t=0.5 gives 0.25*(1.35079-1.70158), about -0.0877.
			return t * t * ((BACK_OVERSHOOT + 1f) * t - BACK_OVERSHOOT);
		case Transitions.EASE_OUT_BACK:
			t -= 1f;
			// The mirror of EASE_IN_BACK: it passes 1 near the end and lands on exactly 1 at t=1.
			return t * t * ((BACK_OVERSHOOT + 1f) * t + BACK_OVERSHOOT) + 1f;
		case Transitions.EASE_OUT_BOUNCE:
			return EaseOutBounce(t);
		default:
			return t;
		}
	}

	private static float EaseOut(float inRatio)
	{
		float u = inRatio - 1f;
		return u * u * u + 1f;
	}

	private static float EaseOutBounce(float inRatio)
	{
		const float s = 7.5625f;
		const float p = 2.75f;
		// Four parabolas split at 1/p, 2/p and 2.5/p. Because s equals p squared, each arc reaches
		// exactly 1 at its ends and dips to 0.75, 0.9375 and 0.984375 between them.
		if (inRatio < 1f / p)
		{
			return s * inRatio * inRatio;
		}
		if (inRatio < 2f / p)
		{
			inRatio -= 1.5f / p;
			return s * inRatio * inRatio + 0.75f;
		}
		if (inRatio < 2.5f / p)
		{
			inRatio -= 2.25f / p;
			return s * inRatio * inRatio + 0.9375f;
		}
		inRatio -= 2.625f / p;
		return s * inRatio * inRatio + 0.984375f;
	}
	#endregion

	#region Text and numbers
	public static string SafeSubstring(this string inString, int inStart, int inLength)
	{
		// Null, a start past the end or a non-positive length gives an empty string instead of
		// throwing. A negative start is moved to 0 without shortening the length, so ("hello", -2,
		// 3) gives "hel".
		if (string.IsNullOrEmpty(inString) || inStart >= inString.Length || inLength <= 0)
		{
			return string.Empty;
		}
		inStart = Math.Max(0, inStart);
		return inString.Substring(inStart, Math.Min(inLength, inString.Length - inStart));
	}

	public static string ZeroPad(int inValue, int inDigits)
	{
		// A digit count below 1 acts as 1, and the sign goes ahead of the padding, so -5 with 2
		// gives "-05".
		return inValue.ToString("D" + Math.Max(1, inDigits));
	}

	// wraps an angle into (-PI, PI]
	public static float NormaliseAngleRadians(this float inAngle)
	{
		float twoPi = Mathf.PI * 2f;
		// C#'s % keeps the dividend's sign, leaving (-2PI, 2PI); one shift then folds the angle
		// into range, so 3PI/2 becomes -PI/2.
		inAngle %= twoPi;
		if (inAngle > Mathf.PI)
		{
			inAngle -= twoPi;
		}
		else if (inAngle <= -Mathf.PI)
		{
			inAngle += twoPi;
		}
		return inAngle;
	}

	public static int NumberOfSetBits(uint inValue)
	{
		int count = 0;
		while (inValue != 0)
		{
			// Each pass clears the lowest set bit, so the loop runs once per set bit: 0x2800 gives
			// 2.
			inValue &= inValue - 1;
			count++;
		}
		return count;
	}

	// compares "1.10.9" with "1.2.0" number by number: <0, 0 or >0
	public static int CompareVersionNumbers(string inVersionA, string inVersionB)
	{
		// Null counts as empty, and a missing part counts as 0, so "1.2" equals "1.2.0".
		string[] a = (inVersionA ?? "").Split('.');
		string[] b = (inVersionB ?? "").Split('.');
		for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
		{
			int partA = i < a.Length ? LeadingNumber(a[i]) : 0;
			int partB = i < b.Length ? LeadingNumber(b[i]) : 0;
			if (partA != partB)
			{
				return partA < partB ? -1 : 1;
			}
		}
		return 0;
	}

	private static int LeadingNumber(string inPart)
	{
		int value = 0;
		foreach (char c in inPart.Trim())
		{
			if (c < '0' || c > '9')
			{
				break;
			}
			// The part is trimmed and read up to its first non-digit, so "10-beta" gives 10 and
			// "rc1" gives 0.
			value = value * 10 + (c - '0');
		}
		return value;
	}
	#endregion

	#region Lists
	// keeps the first of each value, in order
	public static void RemoveDuplicates<T>(ref List<T> ioList)
	{
		if (ioList == null)
		{
			return;
		}
		// Uses the type's default equality, so for reference types without an override only the
		// same instance counts as a duplicate.
		HashSet<T> seen = new HashSet<T>();
		List<T> result = new List<T>(ioList.Count);
		foreach (T item in ioList)
		{
			if (seen.Add(item))
			{
				result.Add(item);
			}
		}
		// The same list object is refilled rather than replaced, so every reference to it sees the
		// result.
		ioList.Clear();
		ioList.AddRange(result);
	}

	public static void ShuffleList<T>(List<T> ioList)
	{
		// Fisher-Yates: each index, from the end down, swaps with a random index at or below it.
		// The int overload of Random.Range excludes its max, hence i + 1.
		for (int i = ioList.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = ioList[i];
			ioList[i] = ioList[j];
			ioList[j] = temp;
		}
	}
	#endregion

	#region Device
	// the device locale as Android gives it ("en_US", "zh_Hans_CN"...)
	public static string GetAndroidLocaleLanguage()
	{
		// The .NET UI culture comes first. Only when its name is empty are LC_ALL and then LANG
		// read, cut at '.' or '@', so "en_US.UTF-8" gives "en_US".
		string locale = System.Globalization.CultureInfo.CurrentUICulture.Name;
		if (string.IsNullOrEmpty(locale))
		{
			locale = Environment.GetEnvironmentVariable("LC_ALL");
			if (string.IsNullOrEmpty(locale))
			{
				locale = Environment.GetEnvironmentVariable("LANG");
			}
			if (!string.IsNullOrEmpty(locale))
			{
				int cut = locale.IndexOfAny(new char[] { '.', '@' });
				locale = cut >= 0 ? locale.Substring(0, cut) : locale;
			}
		}
		// An empty result or the C and POSIX locales fall back to "en". Hyphens become
		// underscores, so "en-US" gives "en_US".
		if (string.IsNullOrEmpty(locale) || locale == "C" || locale == "POSIX")
		{
			return "en";
		}
		return locale.Replace('-', '_');
	}
	#endregion
}
}
