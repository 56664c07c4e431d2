using System;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Extensions for <see cref="string"/>.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Replaces the last occurrence of <paramref name="oldValue"/>, for example to turn
		/// "a, b, c" into "a, b &amp; c".
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="oldValue">The text to replace.</param>
		/// <param name="newValue">The replacement.</param>
		/// <returns>The text with the replacement, or <paramref name="text"/> if it does not contain <paramref name="oldValue"/>.</returns>
		public static string ReplaceLast(this string text, string oldValue, string newValue)
		{
			int index = text.LastIndexOf(oldValue, StringComparison.Ordinal);
			if (index < 0)
				return text;

			return text.Substring(0, index) + newValue + text.Substring(index + oldValue.Length);
		}
	}
}
