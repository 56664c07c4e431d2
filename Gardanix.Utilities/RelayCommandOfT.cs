using System;
using System.Windows.Input;

namespace Gardanix.Utilities
{
	/// <summary>
	/// A command that delegates to an action and a predicate. WPF re-queries
	/// <see cref="CanExecute"/> on <see cref="CommandManager.RequerySuggested"/>.
	/// </summary>
	public class RelayCommand<T> : ICommand
	{
		private readonly Action<T> execute;

		private readonly Func<T, bool> canExecute;

		public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public bool CanExecute(object parameter)
		{
			return this.canExecute((T)parameter);
		}

		public void Execute(object parameter)
		{
			this.execute((T)parameter);
		}
	}
}
