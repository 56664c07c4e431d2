// Stand-in for WPF's CommandManager, which Mono lacks: copied beside the tests only, so the view
// models that ask WPF to re-query their commands run under Mono. On Windows the real assembly wins.
namespace System.Windows.Input
{
	/// <summary>
	/// Tells the commands' listeners that their CanExecute may have changed.
	/// </summary>
	public static class CommandManager
	{
		public static event EventHandler RequerySuggested;

		public static void InvalidateRequerySuggested() => RequerySuggested?.Invoke(null, EventArgs.Empty);
	}
}
