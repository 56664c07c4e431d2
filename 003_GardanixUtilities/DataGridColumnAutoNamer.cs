using System.ComponentModel;
using System.Windows.Controls;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Names automatically generated DataGrid columns after the [DisplayName] of their property.
	/// </summary>
	public static class DataGridColumnAutoNamer
	{
		/// <summary>
		/// Handler for <see cref="DataGrid.AutoGeneratingColumn"/>: sets the header of the
		/// generated column to the property's <see cref="DisplayNameAttribute"/>, if it has one.
		/// </summary>
		/// <param name="sender">The DataGrid.</param>
		/// <param name="e">The event data.</param>
		public static void DataGridAutoGeneratingColumnEventHandler(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			var displayName = (e.PropertyDescriptor as PropertyDescriptor)?.Attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute;
			if (!string.IsNullOrEmpty(displayName?.DisplayName))
				e.Column.Header = displayName.DisplayName;
		}
	}
}
