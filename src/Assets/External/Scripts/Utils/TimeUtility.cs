/// <summary>
/// Named time constants: seconds in a day and milliseconds in a second.
/// </summary>
public static class TimeUtility
{
	public const int TIME_IN_ONE_DAY_IN_SECS = 86400;
	public const float TIME_IN_ONE_SECOND_IN_MILLISECONDS = 1000f;
}
