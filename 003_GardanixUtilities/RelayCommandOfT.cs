using System;
using System.Windows.Input;

namespace Gardanix.Utilities
{
	/// <summary>
	/// A command with a parameter of type <typeparamref name="T"/> that delegates to an action
	/// and a predicate. WPF re-queries <see cref="CanExecute"/> whenever
	/// <see cref="CommandManager.RequerySuggested"/> is raised.
	/// </summary>
	/// <typeparam name="T">The type of the command parameter.</typeparam>
	public class RelayCommand<T> : ICommand
	{
		private readonly Action<T> execute;

		private readonly Func<T, bool> canExecute;

		/// <summary>
		/// Creates a command.
		/// </summary>
		/// <param name="execute">Runs when the command is executed.</param>
		/// <param name="canExecute">Tells whether the command can be executed.</param>
		public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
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
			return this.canExecute((T)parameter);
		}

		/// <inheritdoc/>
		public void Execute(object parameter)
		{
			this.execute((T)parameter);
		}
	}
}
