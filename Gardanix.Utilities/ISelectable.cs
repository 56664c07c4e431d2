namespace Gardanix.Utilities
{
	/// <summary>
	/// An object that can be selected, for example in a list.
	/// </summary>
	public interface ISelectable
	{
		bool IsSelected { get; set; }
	}
}
