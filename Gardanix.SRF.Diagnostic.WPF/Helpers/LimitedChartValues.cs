using LiveCharts;

namespace Gardanix.SRF.Diagnostic.WPF.Helpers
{
	/// <summary>
	/// Chart values that keep at most <see cref="Limit"/> points: adding past the limit drops the
	/// oldest points.
	/// </summary>
	/// <typeparam name="T">The type of the points.</typeparam>
	public class LimitedChartValues<T> : ChartValues<T>
	{
		/// <summary>
		/// Creates chart values that keep at most <paramref name="limit"/> points.
		/// </summary>
		/// <param name="limit">The largest number of points kept.</param>
		public LimitedChartValues(int limit)
		{
			this.Limit = limit;
		}

		/// <summary>
		/// Gets the largest number of points kept.
		/// </summary>
		public int Limit { get; }

		/// <inheritdoc />
		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);

			while (this.Count > this.Limit)
			{
				this.RemoveAt(0);
			}
		}
	}
}
