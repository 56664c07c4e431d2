using System;
using System.ComponentModel;

namespace Gardanix.Utilities
{
	/// <summary>
	/// A <see cref="RelayCommand"/> with a bindable <see cref="Text"/>, e.g. a button caption.
	/// </summary>
	public class NotifyingRelayCommand : RelayCommand, INotifyPropertyChanged
	{
		private string text;

		public NotifyingRelayCommand(Action<object> execute, Func<object, bool> canExecute)
			: base(execute, canExecute)
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public string Text
		{
			get { return this.text; }
			set
			{
				if (string.Equals(this.text, value, StringComparison.Ordinal))
					return;

				this.text = value;
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Text)));
			}
		}
	}
}
