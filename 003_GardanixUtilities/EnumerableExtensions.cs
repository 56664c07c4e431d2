using System.Collections.Generic;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Extensions for <see cref="IEnumerable{T}"/>.
	/// </summary>
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Returns the last <paramref name="count"/> elements, or all elements if there are fewer.
		/// </summary>
		/// <typeparam name="T">The type of the elements.</typeparam>
		/// <param name="source">The elements.</param>
		/// <param name="count">The number of elements to return.</param>
		/// <returns>The last elements, in their order.</returns>
		public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int count)
		{
			var last = new Queue<T>();
			if (count <= 0)
				return last;

			foreach (T item in source)
			{
				if (last.Count == count)
					last.Dequeue();
				last.Enqueue(item);
			}

			return last;
		}
	}
}
