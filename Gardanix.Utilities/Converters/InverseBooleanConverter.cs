/*
 * Flips a bool in both binding directions, ignoring targetType, parameter and culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Gardanix.Converters
{
	/// <summary>
	/// Inverts a boolean, both ways.
	/// </summary>
	public class InverseBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unboxing throws on null or any non-bool value.
			return !(bool)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(bool)value;
		}
	}
}
