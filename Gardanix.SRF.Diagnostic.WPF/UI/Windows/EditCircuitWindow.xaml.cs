using System.Windows;

namespace Gardanix.SRF.Diagnostic.WPF.UI.Windows
{
	/// <summary>
	/// Edits the texts of a circuit and its sensors; its DataContext is an EditCircuitViewModel.
	/// </summary>
	public partial class EditCircuitWindow : Window
	{
		public EditCircuitWindow()
		{
			this.InitializeComponent();
		}
	}
}
