using System.Windows;

namespace Gardanix.SRF.Diagnostic.WPF.UI.Windows
{
	/// <summary>
	/// Shows the teach-in history; its DataContext is a TeachDataWindowViewModel.
	/// </summary>
	public partial class TeachDataWindow : Window
	{
		public TeachDataWindow()
		{
			this.InitializeComponent();
		}
	}
}
