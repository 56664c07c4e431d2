using System.Windows;
using System.Windows.Controls;
using Gardanix.Utilities;

namespace Gardanix.SRF.Diagnostic.WPF.UI.Windows
{
	/// <summary>
	/// Shows the error log; its DataContext is an ErrorDataWindowViewModel.
	/// </summary>
	public partial class ErrorDataWindow : Window
	{
		public ErrorDataWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Leaves out the columns of the view model base class, which are no error data.
		/// </summary>
		private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			if (e.PropertyName == nameof(BaseViewModel.Title) || e.PropertyName == nameof(BaseViewModel.IsBusy))
			{
				e.Cancel = true;
			}
		}
	}
}
