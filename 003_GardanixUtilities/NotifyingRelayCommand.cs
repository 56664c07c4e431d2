using System;
using System.ComponentModel;

namespace Gardanix.Utilities
{
	/// <summary>
	/// A <see cref="RelayCommand"/> with a <see cref="Text"/>, for example a button caption, that
	/// notifies bindings when it changes.
	/// </summary>
	public class NotifyingRelayCommand : RelayCommand, INotifyPropertyChanged
	{
		private string text;

		/// <summary>
		/// Creates a command.
		/// </summary>
		/// <param name="execute">Runs when the command is executed.</param>
		/// <param name="canExecute">Tells whether the command can be executed.</param>
		public NotifyingRelayCommand(Action<object> execute, Func<object, bool> canExecute)
			: base(execute, canExecute)
		{
		}

		/// <inheritdoc/>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Gets or sets the text that describes the command.
		/// </summary>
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
