using System.ComponentModel;
using System.Windows.Controls;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Names automatically generated DataGrid columns after the [DisplayName] of their property.
	/// </summary>
	public static class DataGridColumnAutoNamer
	{
		public static void DataGridAutoGeneratingColumnEventHandler(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			var displayName = (e.PropertyDescriptor as PropertyDescriptor)?.Attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute;
			if (!string.IsNullOrEmpty(displayName?.DisplayName))
				e.Column.Header = displayName.DisplayName;
		}
	}
}
