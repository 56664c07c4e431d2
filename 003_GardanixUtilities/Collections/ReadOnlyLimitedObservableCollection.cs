namespace System.Collections.ObjectModel
{
	/// <summary>
	/// A read-only view of a <see cref="LimitedObservableCollection{T}"/> that passes on its
	/// change notifications.
	/// </summary>
	/// <typeparam name="T">The type of the items.</typeparam>
	public class ReadOnlyLimitedObservableCollection<T> : ReadOnlyObservableCollection<T>
	{
		/// <summary>
		/// Creates a read-only view of <paramref name="list"/>.
		/// </summary>
		/// <param name="list">The collection to show.</param>
		public ReadOnlyLimitedObservableCollection(LimitedObservableCollection<T> list)
			: base(list)
		{
		}
	}
}
