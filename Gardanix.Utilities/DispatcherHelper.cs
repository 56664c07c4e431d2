using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Runs code on the UI thread.
	/// </summary>
	public static class DispatcherHelper
	{
		public static Dispatcher UIDispatcher { get; private set; }

		/// <summary>
		/// Must be called once on the UI thread, e.g. at start-up.
		/// </summary>
		public static void Initialize()
		{
			UIDispatcher = Dispatcher.CurrentDispatcher;
		}

		/// <summary>
		/// Runs at once without a UI dispatcher or on the UI thread, otherwise queues without waiting.
		/// </summary>
		public static void CheckBeginInvokeOnUI(Action action)
		{
			if (UIDispatcher == null || UIDispatcher.CheckAccess())
				action();
			else
				UIDispatcher.BeginInvoke(action);
		}

		/// <summary>
		/// Runs on the UI thread, or at once without a UI dispatcher or on the UI thread.
		/// </summary>
		public static Task RunAsync(Func<Task> action)
		{
			if (UIDispatcher == null || UIDispatcher.CheckAccess())
				return action();

			return InvokeOnUIAsync(action);
		}

		/// <summary>
		/// Kept apart so that running at once needs no dispatcher types.
		/// </summary>
		private static Task InvokeOnUIAsync(Func<Task> action)
		{
			return UIDispatcher.InvokeAsync(action).Task.Unwrap();
		}
	}
}
