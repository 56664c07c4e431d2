namespace Gardanix.Utilities
{
	/// <summary>
	/// An object that can be selected, for example in a list.
	/// </summary>
	public interface ISelectable
	{
		/// <summary>
		/// Gets or sets whether the object is selected.
		/// </summary>
		bool IsSelected { get; set; }
	}
}
