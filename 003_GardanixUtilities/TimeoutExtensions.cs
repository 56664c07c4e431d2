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
		/// Waits for <paramref name="task"/> at most <paramref name="timeout"/>.
		/// </summary>
		/// <param name="task">The task.</param>
		/// <param name="timeout">The longest time to wait.</param>
		/// <returns>A task that completes as <paramref name="task"/> does.</returns>
		/// <exception cref="TimeoutException">When <paramref name="task"/> has not completed in time.</exception>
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

		/// <summary>
		/// Waits for <paramref name="task"/> at most <paramref name="timeout"/>.
		/// </summary>
		/// <typeparam name="T">The type of the result.</typeparam>
		/// <param name="task">The task.</param>
		/// <param name="timeout">The longest time to wait.</param>
		/// <returns>The result of <paramref name="task"/>.</returns>
		/// <exception cref="TimeoutException">When <paramref name="task"/> has not completed in time.</exception>
		public static async Task<T> TimeoutAfter<T>(this Task<T> task, TimeSpan timeout)
		{
			await ((Task)task).TimeoutAfter(timeout).ConfigureAwait(false);
			return task.Result;
		}
	}
}
