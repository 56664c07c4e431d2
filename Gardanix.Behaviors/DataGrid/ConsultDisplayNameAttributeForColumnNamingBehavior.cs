/*
 * Lets XAML turn a DataGrid's AutoGeneratingColumn handling on or off with an attached IsEnabled
 * flag. Setting it true subscribes
 * DataGridColumnAutoNamer.DataGridAutoGeneratingColumnEventHandler to the grid's
 * AutoGeneratingColumn event, and setting it false removes that subscription.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Gardanix.Utilities;

namespace Gardanix.Behaviors.DataGrid
{
	public static class ConsultDisplayNameAttributeForColumnNamingBehavior
    {
		// Using a DependencyProperty as the backing store for IsEnabled.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty IsEnabledProperty =
			DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ConsultDisplayNameAttributeForColumnNamingBehavior), new PropertyMetadata(false, IsEnabledProperty_Changed));

		public static void SetIsEnabled(System.Windows.Controls.DataGrid grid, bool value)
		{
			grid.SetValue(IsEnabledProperty, value);
		}

		public static bool GetIsEnabled(System.Windows.Controls.DataGrid grid)
		{
			return (bool)grid.GetValue(IsEnabledProperty);
		}

		private static void IsEnabledProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			System.Windows.Controls.DataGrid dataGrid = d as System.Windows.Controls.DataGrid;

			// Any object other than a DataGrid is ignored, so the flag has no effect there.
			if (dataGrid != null)
			{
				// WPF calls this only when the value changes, so setting true twice does not add
				// the handler twice.
				if ((bool)e.NewValue)
				{
					dataGrid.AutoGeneratingColumn += DataGridColumnAutoNamer.DataGridAutoGeneratingColumnEventHandler;
				}
				else
					dataGrid.AutoGeneratingColumn -= DataGridColumnAutoNamer.DataGridAutoGeneratingColumnEventHandler;
			}
		}
    }
}
