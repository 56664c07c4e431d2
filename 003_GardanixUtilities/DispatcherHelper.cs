using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Runs code on the UI thread. The start of the program calls <see cref="Initialize"/> on the
	/// UI thread; until then, and on the UI thread itself, code runs at once.
	/// </summary>
	public static class DispatcherHelper
	{
		/// <summary>
		/// Gets the dispatcher of the UI thread, or <c>null</c> before <see cref="Initialize"/>.
		/// </summary>
		public static Dispatcher UIDispatcher { get; private set; }

		/// <summary>
		/// Takes the dispatcher of the calling thread as <see cref="UIDispatcher"/>. Call it once
		/// on the UI thread, for example in the application's start-up.
		/// </summary>
		public static void Initialize()
		{
			UIDispatcher = Dispatcher.CurrentDispatcher;
		}

		/// <summary>
		/// Runs <paramref name="action"/> at once when there is no UI dispatcher or the caller is
		/// on the UI thread, otherwise queues it on the UI thread without waiting.
		/// </summary>
		/// <param name="action">The code to run.</param>
		public static void CheckBeginInvokeOnUI(Action action)
		{
			if (UIDispatcher == null || UIDispatcher.CheckAccess())
				action();
			else
				UIDispatcher.BeginInvoke(action);
		}

		/// <summary>
		/// Runs the asynchronous <paramref name="action"/> on the UI thread, or at once when there
		/// is no UI dispatcher or the caller is on the UI thread.
		/// </summary>
		/// <param name="action">The asynchronous code to run.</param>
		/// <returns>A task that completes when the task of <paramref name="action"/> has completed.</returns>
		public static Task RunAsync(Func<Task> action)
		{
			if (UIDispatcher == null || UIDispatcher.CheckAccess())
				return action();

			return InvokeOnUIAsync(action);
		}

		/// <summary>
		/// Kept apart from <see cref="RunAsync"/>, so that running at once needs no dispatcher types.
		/// </summary>
		private static Task InvokeOnUIAsync(Func<Task> action)
		{
			return UIDispatcher.InvokeAsync(action).Task.Unwrap();
		}
	}
}
