/*
 * Builds fish display names from three indices: a base colour prefix, a spot colour suffix and a
 * pattern name taken from the JSON array given to Initialize, which must run before any pattern
 * lookup. Example: base 1 and spot 2 give "Kidai" followed by a space and the pattern name. The
 * string form expects "pattern~base~spot".
 */
using SimpleJSON;
using System;

public class FishNamesClass
{
	static JSONArray _patternNames = null;
	static string[] _baseColourNames = { "Shi", "Ki", "Aka", "Ku" };
	static string[] _spotColourSuffix = { "shiro", "niro", "dai", "kuro", "mura", "hisui", "mido", "ao" };

	public static void Initialize(JSONArray inPatternNames)
	{
		FishNamesClass._patternNames = inPatternNames;
	}

	public static string Name(string inPatternString)
	{
		if (inPatternString.Contains("~"))
		{
			// int.Parse throws on a non-numeric part. A count other than three falls through to
			// the error and "???".
			int[] nameIndices = Array.ConvertAll(inPatternString.Split('~'), int.Parse);
			if (nameIndices.Length == 3)
			{
				return Name(nameIndices[0], nameIndices[1], nameIndices[2]);
			}
		}
		GameClass.HandleError("Invalid inPatternString(= " + inPatternString + ") supplied to PatternName()", true);
		return "???";
	}

	public static string Name(int inPatternIndex, int inBaseColourIndex, int inSpotColourIndex)
	{
		// The base and spot indices are not range-checked, so out-of-range values throw, while a
		// bad pattern index returns "???".
		return _baseColourNames[inBaseColourIndex] + _spotColourSuffix[inSpotColourIndex] + " " + PatternName(inPatternIndex);
	}

	public static string PatternName(int inPatternIndex)
	{
		if (inPatternIndex < 0 || inPatternIndex >= _patternNames.Count)
		{
			GameClass.HandleError("Invalid inPatternIndex(= " + inPatternIndex.ToString() + ") supplied to PatternName()", true);
			return "???";
		}
		return _patternNames[inPatternIndex].Value;
	}
}
