using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Gardanix.Behaviors
{
	/// <summary>
	/// Run a command when a Control is clicked.
	/// </summary>
    public class ExecuteCommandOnClickBehavior
    {
		/// <summary>
		/// Per-element click counter; Count resets whenever the gap since LastActionTimestamp
		/// exceeds TimeToClick.
		/// </summary>
		private class ClickState
		{
			public int Count { get; set; }

			public DateTime LastActionTimestamp { get; set; }
		}

		// Map the clickable Control to the ClickState. The maps hold their keys weakly, so an
		// element of a closed window is released although IsEnabled is still true.
		private readonly static ConditionalWeakTable<UIElement, ClickState> _elementClickStateMap =
			new ConditionalWeakTable<UIElement, ClickState>();

		// Map the substitutional clickable Control to the real UIElement.
		private readonly static ConditionalWeakTable<UIElement, UIElement> _substitutionalElementMap =
			new ConditionalWeakTable<UIElement, UIElement>();

		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ExecuteCommandOnClickBehavior));

		public static readonly DependencyProperty CommandParameterProperty =
			DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(ExecuteCommandOnClickBehavior));

		public static readonly DependencyProperty ClickCountProperty =
			DependencyProperty.RegisterAttached("ClickCount", typeof(int), typeof(ExecuteCommandOnClickBehavior), new PropertyMetadata(1));

		public static readonly DependencyProperty IsEnabledProperty =
			DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ExecuteCommandOnClickBehavior), new PropertyMetadata(false, IsEnabledProperty_Changed));

		/// <summary>
		/// Uses the system double-click interval. For example, with 500 ms a ClickCount of 3 needs
		/// each press and release within 500 ms of the previous press or release.
		/// </summary>
		private static TimeSpan TimeToClick { get; set; } = TimeSpan.FromMilliseconds(System.Windows.Forms.SystemInformation.DoubleClickTime);

		public static ICommand GetCommand(UIElement element)
		{
			return (ICommand)element.GetValue(CommandProperty);
		}

		public static void SetCommand(UIElement element, ICommand value)
		{
			element.SetValue(CommandProperty, value);
		}

		public static object GetCommandParameter(UIElement element)
		{
			return element.GetValue(CommandParameterProperty);
		}

		public static void SetCommandParameter(UIElement element, object value)
		{
			element.SetValue(CommandParameterProperty, value);
		}

		public static int GetClickCount(UIElement element)
		{
			return (int)element.GetValue(ClickCountProperty);
		}

		public static void SetClickCount(UIElement element, int value)
		{
			element.SetValue(ClickCountProperty, value);
		}

		public static bool GetIsEnabled(UIElement element)
		{
			return (bool)element.GetValue(IsEnabledProperty);
		}

		public static void SetIsEnabled(UIElement element, bool value)
		{
			element.SetValue(IsEnabledProperty, value);
		}

		/// <summary>
		/// Disabling removes the ClickState of either the element or its substitute, so enabling
		/// again can Add it afresh without a duplicate-key exception.
		/// </summary>
		private static void IsEnabledProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UIElement element = (UIElement)d;

			if ((bool)e.NewValue)
			{
				// If the Element is a FrameworkElement, we need to hook up the behavior
				// only once the element is loaded (ensure its Visual Tree is built).
				if (element is FrameworkElement)
				{
					var frameworkElement = (FrameworkElement)element;
					// Hooking up before the element is loaded would find no ScrollViewer for a
					// ListView, because its visual tree is not built yet.
					if (frameworkElement.IsLoaded)
						HookUpBehavior(frameworkElement);
					else
						frameworkElement.Loaded += FrameworkElement_Loaded;
				}
				else
					HookUpBehavior(element);
			}
			else
			{
				// If disabled before Loaded fires, the pending Loaded handler is removed, so the
				// behavior is not hooked up later.
				if (element is FrameworkElement)
					((FrameworkElement)element).Loaded -= FrameworkElement_Loaded;
				element.PreviewMouseLeftButtonDown -= Element_PreviewMouseLeftButtonDown;
				element.PreviewMouseLeftButtonUp -= Element_PreviewMouseLeftButtonUp;

				// Remove ClickState from map.
				if (_substitutionalElementMap.TryGetValue(element, out UIElement substitutionalElement))
				{
					_substitutionalElementMap.Remove(element);
					_elementClickStateMap.Remove(substitutionalElement);
				}
				else
				{
					_elementClickStateMap.Remove(element);
				}
			}
		}

		/// <summary>
		/// Hook up the behavior for the mouse events.
		/// </summary>
		/// <param name="element"></param>
		private static void HookUpBehavior(UIElement element)
		{
			UIElement substitutionalElement = null;

			// Find a substitutional element which will be used to detect clicks.
			// For example with a ListView, we need to use the ScrollViewer if we bind to
			// the ListView to prevent bad behavior where empty zones on the ListView
			// are invisble to the mouse events.
			if (element is ListView)
				substitutionalElement = Utilities.VisualTreeFinder.GetChild<ScrollViewer>(element, false);

			// Set ClickState for the element.
			if ((substitutionalElement != null) && (element != substitutionalElement))
			{
				// The ClickState is keyed by the substitute, while the substitutional map is keyed
				// by the real element. The mouse handlers then translate the sender into the
				// substitute before the lookup.
				_elementClickStateMap.Add(substitutionalElement, new ClickState());
				_substitutionalElementMap.Add(element, substitutionalElement);
			}
			else
				_elementClickStateMap.Add(element, new ClickState());

			// Hook up mouse events.
			element.PreviewMouseLeftButtonDown += Element_PreviewMouseLeftButtonDown;
			element.PreviewMouseLeftButtonUp += Element_PreviewMouseLeftButtonUp;
		}

		private static void FrameworkElement_Loaded(object sender, RoutedEventArgs e)
		{
			// Once the element is loaded, we need to hook up the behavior.
			((FrameworkElement)sender).Loaded -= FrameworkElement_Loaded;
			// Unsubscribes first, so a repeated Loaded event does not hook up the behavior a
			// second time.
			HookUpBehavior((FrameworkElement)sender);
		}

		private static void Element_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			UIElement element = (UIElement)sender;

			// Find the real element associated to the event.
			if (_substitutionalElementMap.TryGetValue(element, out UIElement substitute))
				element = substitute;

			// Grab the event only if the real Element is the original source
			// to avoid triggering the event if a subelement of the element is clicked.
			if (e.OriginalSource != element)
				return;

			// The press only refreshes the timestamp, resetting Count after a long pause; counting
			// happens on release.
			_elementClickStateMap.TryGetValue(element, out ClickState state);

			DateTime now = DateTime.Now;

			if ((now - state.LastActionTimestamp) > TimeToClick)
				state.Count = 0;

			state.LastActionTimestamp = now;

			// Marking the press handled stops the element's own handling of the left-button press.
			e.Handled = true;
		}

		private static void Element_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// originalSource keeps the element that carries the attached properties, because
			// element may be replaced by its substitute.
			UIElement originalSource = (UIElement)sender;
			UIElement element = originalSource;

			// Find the real element associated to the event.
			if (_substitutionalElementMap.TryGetValue(element, out UIElement substitute))
				element = substitute;

			// Grab the event only if the real Element is the original source
			// to avoid triggering the event if a subelement of the element is clicked.
			if (e.OriginalSource != element)
				return;

			_elementClickStateMap.TryGetValue(element, out ClickState state);

			DateTime now = DateTime.Now;

			// If the delay between to clicks doesn't reach the TimeToClick constant,
			// run the command.
			if ((now - state.LastActionTimestamp) <= TimeToClick)
			{
				state.Count++;

				// Equality, not >=, so a ClickCount of 0 or below never runs the command.
				if (state.Count == GetClickCount(originalSource))
				{
					ICommand command = GetCommand(originalSource);
					object parameter = GetCommandParameter(originalSource);

					// Run the command.
					if (command != null)
					{
						if (command is RoutedCommand)
						{
							RoutedCommand routedCommand = (RoutedCommand)command;

							// CanExecute targets the element carrying the properties, but Execute
							// targets the substitute when there is one.
							if (routedCommand.CanExecute(parameter, originalSource))
								routedCommand.Execute(parameter, element);
						}
						else
							if (command.CanExecute(parameter))
								command.Execute(parameter);
					}

					// Resetting after a run means, for example, that six quick clicks with
					// ClickCount 3 run the command twice.
					state.Count = 0;
				}
			}
			// Otherwise, restart from the first click.
			else
				state.Count = 0;

			state.LastActionTimestamp = now;
			e.Handled = true;
		}
	}
}
