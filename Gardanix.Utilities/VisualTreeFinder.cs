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
		/// Finds the first <typeparamref name="T"/> below <paramref name="parent"/>, depth first.
		/// </summary>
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
