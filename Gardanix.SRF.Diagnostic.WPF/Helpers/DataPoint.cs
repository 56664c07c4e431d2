namespace Gardanix.SRF.Diagnostic.WPF.Helpers
{
	/// <summary>
	/// A value with the key it was recorded under, for example a time.
	/// </summary>
	/// <typeparam name="TKey">The type of the key.</typeparam>
	/// <typeparam name="TValue">The type of the value.</typeparam>
	public class DataPoint<TKey, TValue>
	{
		/// <summary>
		/// Creates a data point.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		public DataPoint(TKey key, TValue value)
		{
			this.Key = key;
			this.Value = value;
		}

		/// <summary>
		/// Gets the key.
		/// </summary>
		public TKey Key { get; }

		/// <summary>
		/// Gets the value.
		/// </summary>
		public TValue Value { get; }
	}
}
