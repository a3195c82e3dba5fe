// Stands in for Unity's UnityEngine.Debug, StackTraceUtility and Unity's exception types: log lines go to stdout with a prefix and into EngineHost.LogLines.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public sealed class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { EngineHost.WriteLog(LogType.Log, ToText(message)); }
		public static void LogWarning(object message) { EngineHost.WriteLog(LogType.Warning, ToText(message)); }
		public static void LogError(object message) { EngineHost.WriteLog(LogType.Error, ToText(message)); }
		public static void LogException(Exception exception) { EngineHost.WriteLog(LogType.Exception, exception == null ? "null" : exception.ToString()); }

		private static string ToText(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}

	public class StackTraceUtility
	{
		public static string ExtractStackTrace()
		{
			// Returns the .NET stack text in .NET's own format rather than Unity's.
			return Environment.StackTrace;
		}
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}
}
