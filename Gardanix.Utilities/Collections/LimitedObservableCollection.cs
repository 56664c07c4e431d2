namespace System.Collections.ObjectModel
{
	/// <summary>
	/// An <see cref="ObservableCollection{T}"/> that drops the oldest items past <see cref="Limit"/>.
	/// </summary>
	public class LimitedObservableCollection<T> : ObservableCollection<T>
	{
		public LimitedObservableCollection(int limit)
		{
			this.Limit = limit;
		}

		public int Limit { get; }

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);

			while (this.Count > this.Limit)
				this.RemoveItem(0);
		}
	}
}
