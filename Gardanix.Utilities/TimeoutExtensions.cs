using System;
using System.Threading;
using System.Threading.Tasks;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Gives tasks a deadline.
	/// </summary>
	public static class TimeoutExtensions
	{
		/// <summary>
		/// Waits for the task, throwing <see cref="TimeoutException"/> after <paramref name="timeout"/>.
		/// </summary>
		public static async Task TimeoutAfter(this Task task, TimeSpan timeout)
		{
			using (var cancellation = new CancellationTokenSource())
			{
				if (await Task.WhenAny(task, Task.Delay(timeout, cancellation.Token)).ConfigureAwait(false) != task)
					throw new TimeoutException();

				cancellation.Cancel();
			}

			await task.ConfigureAwait(false);
		}

		public static async Task<T> TimeoutAfter<T>(this Task<T> task, TimeSpan timeout)
		{
			await ((Task)task).TimeoutAfter(timeout).ConfigureAwait(false);
			return task.Result;
		}
	}
}
