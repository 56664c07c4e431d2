using Gardanix.Utilities;

namespace System.Windows.Controls
{
	/// <summary>
	/// Extensions for <see cref="ItemsControl"/>.
	/// </summary>
	public static class ItemsControlExtensions
	{
		/// <summary>
		/// Scrolls the inner ScrollViewer to the end; does nothing if there is none.
		/// </summary>
		public static void ScrollToBottom(this ItemsControl itemsControl)
		{
			VisualTreeFinder.GetChild<ScrollViewer>(itemsControl, false)?.ScrollToEnd();
		}
	}
}
