using System;

namespace Gardanix.Utilities
{
	/// <summary>
	/// A <see cref="RelayCommand{T}"/> whose parameter is any object.
	/// </summary>
	public class RelayCommand : RelayCommand<object>
	{
		/// <summary>
		/// Creates a command.
		/// </summary>
		/// <param name="execute">Runs when the command is executed.</param>
		/// <param name="canExecute">Tells whether the command can be executed.</param>
		public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
			: base(execute, canExecute)
		{
		}
	}
}
