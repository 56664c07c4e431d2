using System;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Extensions for <see cref="double"/>.
	/// </summary>
	public static class DoubleExtensions
	{
		/// <summary>
		/// Tells whether <paramref name="value"/> is a whole number, such as 3.0 but not 2.5.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns><c>true</c> for a whole number, otherwise <c>false</c>.</returns>
		public static bool IsWholeNumber(this double value)
		{
			return !double.IsInfinity(value) && Math.Truncate(value) == value;
		}
	}
}
