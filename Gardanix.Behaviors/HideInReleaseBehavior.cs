/*
 * Hides a UIElement while its attached IsEnabled flag is true, and HiddenVisibility picks
 * Collapsed or Hidden. Both change callbacks call UpdateVisibility, which reads both current
 * values, so the order in which they are set does not matter.
 */
using System.Windows;
using System.Windows.Controls;

namespace Gardanix.Behaviors
{
    public static class HideInReleaseBehavior
    {
		public enum HiddenVisibility
        {
			Collapsed,
			Hidden
        }

		public static readonly DependencyProperty IsEnabledProperty =
			DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(HideInReleaseBehavior), new PropertyMetadata(false, IsEnabled_Changed));

		public static bool GetIsEnabled(UIElement element)
		{
			return (bool)element.GetValue(IsEnabledProperty);
		}

		public static void SetIsEnabled(UIElement element, bool value)
		{
			element.SetValue(IsEnabledProperty, value);
		}

		public static readonly DependencyProperty HiddenVisibilityProperty =
			DependencyProperty.RegisterAttached("HiddenVisibility", typeof(HiddenVisibility), typeof(HideInReleaseBehavior), new PropertyMetadata(HiddenVisibility.Collapsed, HiddenVisibility_Changed));

		public static HiddenVisibility GetHiddenVisibility(UIElement element)
		{
			return (HiddenVisibility)element.GetValue(HiddenVisibilityProperty);
		}

		public static void SetHiddenVisibility(UIElement element, HiddenVisibility value)
		{
			element.SetValue(HiddenVisibilityProperty, value);
		}

		/// <summary>
		/// Overwrites Visibility outright, so clearing the flag always gives Visible, not the
		/// element's earlier value. If neither property is ever set, no callback runs and
		/// Visibility is left alone.
		/// </summary>
		private static void UpdateVisibility(UIElement element)
		{
			if (HideInReleaseBehavior.GetIsEnabled(element))
				element.Visibility = (HideInReleaseBehavior.GetHiddenVisibility(element) == HiddenVisibility.Hidden) ? Visibility.Hidden : Visibility.Collapsed;
			else
				element.Visibility = Visibility.Visible;
		}

		private static void IsEnabled_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UpdateVisibility((UIElement)d);
		}

		/// <summary>
		/// If IsEnabled is false, a change here just sets Visible again.
		/// </summary>
		private static void HiddenVisibility_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UpdateVisibility((UIElement)d);
		}
	}
}
