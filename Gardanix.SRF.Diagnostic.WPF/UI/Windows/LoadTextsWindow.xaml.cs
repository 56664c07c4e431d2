using System.Windows;

namespace Gardanix.SRF.Diagnostic.WPF.UI.Windows
{
	/// <summary>
	/// Loads texts from a saved file into the device; its DataContext is a LoadTextsWindowViewModel.
	/// </summary>
	public partial class LoadTextsWindow : Window
	{
		public LoadTextsWindow()
		{
			this.InitializeComponent();
		}
	}
}
