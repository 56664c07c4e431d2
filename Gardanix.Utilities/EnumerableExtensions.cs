/*
 * Keeps the last count items of a sequence, oldest first.
 */
using System.Collections.Generic;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Extensions for <see cref="IEnumerable{T}"/>.
	/// </summary>
	public static class EnumerableExtensions
	{
		public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int count)
		{
			var last = new Queue<T>();
			// A zero or negative count returns empty without enumerating source.
			if (count <= 0)
				return last;

			foreach (T item in source)
			{
				// A full queue drops its oldest item: count 2 over 1, 2, 3 keeps 2, 3.
				if (last.Count == count)
					last.Dequeue();
				last.Enqueue(item);
			}

			return last;
		}
	}
}
