using Gardanix.Utilities;

namespace System.Windows.Controls
{
	/// <summary>
	/// Extensions for <see cref="ItemsControl"/>.
	/// </summary>
	public static class ItemsControlExtensions
	{
		/// <summary>
		/// Scrolls the ScrollViewer inside <paramref name="itemsControl"/> to the end. Does nothing
		/// while the control's visual tree holds no ScrollViewer.
		/// </summary>
		/// <param name="itemsControl">The control to scroll.</param>
		public static void ScrollToBottom(this ItemsControl itemsControl)
		{
			VisualTreeFinder.GetChild<ScrollViewer>(itemsControl, false)?.ScrollToEnd();
		}
	}
}
