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
			var displayNameAttribute = (e.PropertyDescriptor as PropertyDescriptor)?.Attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute;
			if (!string.IsNullOrEmpty(displayNameAttribute?.DisplayName))
				e.Column.Header = displayNameAttribute.DisplayName;
		}
	}
}
