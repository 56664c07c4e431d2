using System;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Extensions for <see cref="double"/>.
	/// </summary>
	public static class DoubleExtensions
	{
		public static bool IsWholeNumber(this double value)
		{
			return !double.IsInfinity(value) && Math.Truncate(value) == value;
		}
	}
}
