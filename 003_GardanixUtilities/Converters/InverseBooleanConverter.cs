using System;
using System.Globalization;
using System.Windows.Data;

namespace Gardanix.Converters
{
	/// <summary>
	/// Converts <c>true</c> to <c>false</c> and <c>false</c> to <c>true</c>, both ways.
	/// </summary>
	public class InverseBooleanConverter : IValueConverter
	{
		/// <inheritdoc/>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(bool)value;
		}

		/// <inheritdoc/>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(bool)value;
		}
	}
}
