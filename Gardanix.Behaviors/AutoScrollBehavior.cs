using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Gardanix.Behaviors
{
	/// <summary>
	/// Attached IsEnabled for a TextBox or ItemsControl keeps it scrolled to its newest content.
	/// Any other control accepts the value but gets no handlers.
	/// </summary>
	public static class AutoScrollBehavior
	{
		public static void SetIsEnabled(Control control, bool value)
		{
			control.SetValue(IsEnabledProperty, value);
		}

		public static bool GetIsEnabled(Control control)
		{
			return (bool)control.GetValue(IsEnabledProperty);
		}

		// Using a DependencyProperty as the backing store for IsEnabled.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty IsEnabledProperty =
			DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(AutoScrollBehavior), new PropertyMetadata(false, IsEnabled_Changed));

		/// <summary>
		/// Only true subscribes and only false unsubscribes, so setting true twice on a TextBox
		/// attaches the handler twice.
		/// </summary>
		private static void IsEnabled_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextBox textBox = d as TextBox;
			if (textBox != null)
			{
				if ((bool)e.NewValue)
					textBox.TextChanged += TextBox_TextChanged;
				else
					textBox.TextChanged -= TextBox_TextChanged;
			}
			else
			{
				ItemsControl itemsControl = d as ItemsControl;
				if (itemsControl != null)
				{
					INotifyCollectionChanged items = itemsControl.Items;
					if (items != null)
					{
						if ((bool)e.NewValue)
						{
							// Add throws if the same Items collection is already mapped, so
							// enabling twice without disabling in between fails here.
							_collectionControlMap.Add(items, itemsControl);
							// Scrolls once when enabling, so content that is already present is
							// shown from its end before any further changes arrive.
							itemsControl.ScrollToBottom();
							items.CollectionChanged += ItemsCollection_CollectionChanged;
						}
						else
						{
							items.CollectionChanged -= ItemsCollection_CollectionChanged;
							_collectionControlMap.Remove(items);
						}
					}
				}
			}
		}

		private static void TextBox_TextChanged(object sender, TextChangedEventArgs args)
		{
			TextBox textBox = (TextBox)sender;
			textBox.ScrollToEnd();
		}

		private static void ItemsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			// The map entry is made before the subscription, so every sender is found.
			_collectionControlMap.TryGetValue((INotifyCollectionChanged)sender, out ItemsControl itemsControl);
			itemsControl.ScrollToBottom();
		}

		// Map a ControlItems.Items (which has no reference to his ItemsControl)
		// to the ItemsControl. Held weakly, so an unloaded control is released with its Items.
		private readonly static ConditionalWeakTable<INotifyCollectionChanged, ItemsControl> _collectionControlMap =
			new ConditionalWeakTable<INotifyCollectionChanged, ItemsControl>();
	}
}
