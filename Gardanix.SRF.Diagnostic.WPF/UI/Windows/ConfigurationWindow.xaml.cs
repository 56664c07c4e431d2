using System.Windows;

namespace Gardanix.SRF.Diagnostic.WPF.UI.Windows
{
	/// <summary>
	/// Shows and edits the device configuration; its DataContext is a ConfigurationWindowViewModel.
	/// </summary>
	public partial class ConfigurationWindow : Window
	{
		public ConfigurationWindow()
		{
			this.InitializeComponent();
		}
	}
}
