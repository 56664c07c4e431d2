using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Writes log entries through <see cref="Trace"/>, naming the calling type and member.
	/// </summary>
	public static class LogExtensions
	{
		public static void Log(this object source, LogLevel level, string message, [CallerMemberName] string callerName = null)
		{
			Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {source?.GetType().Name}.{callerName}: {message}", level.ToString());
		}

		public static void Log(this object source, Exception exception, LogLevel level = LogLevel.Error, [CallerMemberName] string callerName = null)
		{
			source.Log(level, exception.ToDetailledString(), callerName);
		}
	}
}
