using Gardanix.Utilities;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	/// <summary>
	/// The state of a progress bar: its text, its value and whether it is shown. The scale of
	/// <see cref="Progress"/> is the caller's (0 to 1 or 0 to 100); the view sets the maximum.
	/// </summary>
	internal class ProgressViewModel : ObservableObject
	{
		private string text;

		private double progress;

		private bool isVisible;

		public string Text
		{
			get { return this.text; }
			set { this.SetProperty(ref this.text, value); }
		}

		public double Progress
		{
			get { return this.progress; }
			set { this.SetProperty(ref this.progress, value); }
		}

		public bool IsVisible
		{
			get { return this.isVisible; }
			set { this.SetProperty(ref this.isVisible, value); }
		}
	}
}
