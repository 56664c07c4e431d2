using System;
using System.Windows.Input;

namespace Gardanix.Utilities
{
	/// <summary>
	/// A command that delegates to an action and a predicate. WPF re-queries
	/// <see cref="CanExecute"/> whenever <see cref="CommandManager.RequerySuggested"/> is raised,
	/// for example after <see cref="CommandManager.InvalidateRequerySuggested"/>.
	/// </summary>
	public class RelayCommand : ICommand
	{
		private readonly Action<object> execute;

		private readonly Func<object, bool> canExecute;

		/// <summary>
		/// Creates a command.
		/// </summary>
		/// <param name="execute">Runs when the command is executed.</param>
		/// <param name="canExecute">Tells whether the command can be executed.</param>
		public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

		/// <inheritdoc/>
		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		/// <inheritdoc/>
		public bool CanExecute(object parameter)
		{
			return this.canExecute(parameter);
		}

		/// <inheritdoc/>
		public void Execute(object parameter)
		{
			this.execute(parameter);
		}
	}
}
