/*
 * Replaces only the last ordinal match of a substring.
 */
using System;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Extensions for <see cref="string"/>.
	/// </summary>
	public static class StringExtensions
	{
		public static string ReplaceLast(this string text, string oldValue, string newValue)
		{
			int index = text.LastIndexOf(oldValue, StringComparison.Ordinal);
			if (index < 0)
				return text;

			// E.g. "a.b.c" with "." to "-": index 3 gives "a.b-c".
			return text.Substring(0, index) + newValue + text.Substring(index + oldValue.Length);
		}
	}
}
