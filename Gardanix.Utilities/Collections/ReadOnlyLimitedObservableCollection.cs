namespace System.Collections.ObjectModel
{
	/// <summary>
	/// A read-only view of a <see cref="LimitedObservableCollection{T}"/>.
	/// </summary>
	public class ReadOnlyLimitedObservableCollection<T> : ReadOnlyObservableCollection<T>
	{
		public ReadOnlyLimitedObservableCollection(LimitedObservableCollection<T> list)
			: base(list)
		{
		}
	}
}
