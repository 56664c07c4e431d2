namespace System.Collections.ObjectModel
{
	/// <summary>
	/// An <see cref="ObservableCollection{T}"/> that holds at most <see cref="Limit"/> items:
	/// adding beyond it removes the oldest (first) items.
	/// </summary>
	/// <typeparam name="T">The type of the items.</typeparam>
	public class LimitedObservableCollection<T> : ObservableCollection<T>
	{
		/// <summary>
		/// Creates an empty collection.
		/// </summary>
		/// <param name="limit">The largest number of items.</param>
		public LimitedObservableCollection(int limit)
		{
			this.Limit = limit;
		}

		/// <summary>
		/// Gets the largest number of items.
		/// </summary>
		public int Limit { get; }

		/// <summary>
		/// Inserts the item, then removes the first items while there are more than
		/// <see cref="Limit"/>.
		/// </summary>
		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);

			while (this.Count > this.Limit)
				this.RemoveItem(0);
		}
	}
}
