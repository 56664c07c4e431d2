using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Writes log entries through <see cref="Trace"/>, each naming the type and the member that
	/// wrote it.
	/// </summary>
	public static class LogExtensions
	{
		/// <summary>
		/// Writes a message.
		/// </summary>
		/// <param name="source">The object that writes the entry.</param>
		/// <param name="level">The severity.</param>
		/// <param name="message">The message.</param>
		/// <param name="callerName">The member that writes the entry.</param>
		public static void Log(this object source, LogLevel level, string message, [CallerMemberName] string callerName = null)
		{
			Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {source?.GetType().Name}.{callerName}: {message}", level.ToString());
		}

		/// <summary>
		/// Writes an exception with its details.
		/// </summary>
		/// <param name="source">The object that writes the entry.</param>
		/// <param name="exception">The exception.</param>
		/// <param name="level">The severity.</param>
		/// <param name="callerName">The member that writes the entry.</param>
		public static void Log(this object source, Exception exception, LogLevel level = LogLevel.Error, [CallerMemberName] string callerName = null)
		{
			source.Log(level, exception.ToDetailledString(), callerName);
		}
	}
}
