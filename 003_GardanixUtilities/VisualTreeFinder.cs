using System.Windows;
using System.Windows.Media;

namespace Gardanix.Utilities
{
	/// <summary>
	/// Searches the visual tree.
	/// </summary>
	public static class VisualTreeFinder
	{
		/// <summary>
		/// Finds the first element of type <typeparamref name="T"/> below
		/// <paramref name="parent"/>, searching depth first.
		/// </summary>
		/// <typeparam name="T">The type of the element to find.</typeparam>
		/// <param name="parent">The element whose visual tree is searched.</param>
		/// <param name="includeSelf">Whether <paramref name="parent"/> itself may be the result.</param>
		/// <returns>The element found, or <c>null</c>.</returns>
		public static T GetChild<T>(DependencyObject parent, bool includeSelf)
			where T : DependencyObject
		{
			if (includeSelf && parent is T self)
				return self;

			int count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++)
			{
				T child = GetChild<T>(VisualTreeHelper.GetChild(parent, i), true);
				if (child != null)
					return child;
			}

			return null;
		}
	}
}
