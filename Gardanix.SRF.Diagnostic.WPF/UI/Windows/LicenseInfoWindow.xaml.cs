using System.Windows;

namespace Gardanix.SRF.Diagnostic.WPF.UI.Windows
{
	/// <summary>
	/// Shows the licences of the third-party components; its DataContext is a LicenseInfoWindowViewModel.
	/// </summary>
	public partial class LicenseInfoWindow : Window
	{
		public LicenseInfoWindow()
		{
			this.InitializeComponent();
		}
	}
}
