/*
 * Renders an exception tree as text. Each exception gives its message, full type name and stack
 * trace, then its inner exceptions recursively, each level indented two more spaces.
 */
using System;
using System.Text;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Extensions for <see cref="Exception"/>.
	/// </summary>
	public static class ExceptionExtensions
	{
		/// <summary>
		/// Message, type and stack trace of the exception and, indented, of all inner exceptions.
		/// </summary>
		public static string ToDetailledString(this Exception exception)
		{
			var builder = new StringBuilder();
			Append(builder, exception, 0);
			return builder.ToString();
		}

		private static void Append(StringBuilder builder, Exception exception, int depth)
		{
			// Depth 2 gives four spaces; the stack trace lines themselves are not indented.
			string indent = new string(' ', depth * 2);
			builder.AppendLine(indent + exception.Message);
			builder.AppendLine(indent + "Type: " + exception.GetType().FullName);
			// Null for an exception that was never thrown, so that section is skipped.
			if (exception.StackTrace != null)
				builder.AppendLine(indent + "Stack trace:" + Environment.NewLine + exception.StackTrace);

			// An aggregate lists every inner exception; any other exception follows only its
			// single InnerException.
			if (exception is AggregateException aggregateException)
			{
				foreach (Exception innerException in aggregateException.InnerExceptions)
				{
					builder.AppendLine(indent + "Inner exception:");
					Append(builder, innerException, depth + 1);
				}
			}
			else if (exception.InnerException != null)
			{
				builder.AppendLine(indent + "Inner exception:");
				Append(builder, exception.InnerException, depth + 1);
			}
		}
	}
}
