using System.Windows.Controls;

namespace Gardanix.SRF.Diagnostic.WPF.UI.Panels
{
	/// <summary>
	/// Lets the user choose the language; its DataContext is a LanguageSelectionViewModel.
	/// </summary>
	public partial class LanguageSelection : UserControl
	{
		public LanguageSelection()
		{
			this.InitializeComponent();
		}
	}
}
