using System;

namespace Gardanix.Utilities
{
	/// <summary>
	/// A <see cref="RelayCommand{T}"/> whose parameter is any object.
	/// </summary>
	public class RelayCommand : RelayCommand<object>
	{
		public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
			: base(execute, canExecute)
		{
		}
	}
}
