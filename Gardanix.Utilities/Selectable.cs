namespace Gardanix.Utilities
{
	/// <summary>
	/// Wraps a value so that it can be selected, for example with a check box.
	/// </summary>
	public class Selectable<T> : ObservableObject, ISelectable
	{
		private T value;

		private bool isSelected;

		public Selectable()
		{
		}

		public Selectable(T value)
		{
			this.value = value;
		}

		public T Value
		{
			get { return this.value; }
			set { this.SetProperty(ref this.value, value); }
		}

		public bool IsSelected
		{
			get { return this.isSelected; }
			set { this.SetProperty(ref this.isSelected, value); }
		}
	}
}
