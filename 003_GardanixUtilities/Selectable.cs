namespace Gardanix.Utilities
{
	/// <summary>
	/// Wraps a value so that it can be selected, for example with a check box.
	/// </summary>
	/// <typeparam name="T">The type of the value.</typeparam>
	public class Selectable<T> : ObservableObject, ISelectable
	{
		private T value;

		private bool isSelected;

		/// <summary>
		/// Creates an unselected instance without a value.
		/// </summary>
		public Selectable()
		{
		}

		/// <summary>
		/// Creates an unselected instance for <paramref name="value"/>.
		/// </summary>
		/// <param name="value">The value.</param>
		public Selectable(T value)
		{
			this.value = value;
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public T Value
		{
			get { return this.value; }
			set { this.SetProperty(ref this.value, value); }
		}

		/// <inheritdoc/>
		public bool IsSelected
		{
			get { return this.isSelected; }
			set { this.SetProperty(ref this.isSelected, value); }
		}
	}
}
