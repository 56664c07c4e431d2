/*
 * Two attached booleans on a Window that disable or re-enable its maximize and minimize buttons
 * through the window's DisableMaximizeButton, EnableMaximizeButton and matching minimize calls. If
 * a property is set to true before the window is initialized, the change is deferred: a
 * SourceInitialized handler is attached, which detaches itself, then checks both properties and
 * applies each one that is true. Otherwise the change is applied at once, and false re-enables the
 * button.
 */
using System;
using System.Windows;
using Gardanix.Converters;
using Gardanix.SRF.Diagnostic.WPF.Controls;
using LiveCharts.Definitions.Charts;
using LiveCharts.Helpers;
using LiveCharts.Wpf;

namespace Gardanix.SRF.Diagnostic.WPF.Behaviors
{
    public static class WindowButtonsBehavior
    {
        public static readonly DependencyProperty DisableMaximizeButtonProperty = DependencyProperty.RegisterAttached(
            "DisableMaximizeButton",
            typeof(bool),
            typeof(WindowButtonsBehavior),
            new PropertyMetadata(DisableMaximizeButton_Changed)
        );

        public static bool GetDisableMaximizeButton(
            Window window
        )
        {
            return (bool)window.GetValue(DisableMaximizeButtonProperty);
        }

        public static void SetDisableMaximizeButton(
            Window window,
            bool value
        )
        {
            window.SetValue(DisableMaximizeButtonProperty, value);
        }

        private static void DisableMaximizeButton_Changed(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e
        )
        {
            // Both casts assume a Window target and a bool value; any other target throws
            // InvalidCastException.
            Window window       = (Window)d;
            bool   disableValue = (bool)e.NewValue;

            // Only a true value is deferred. False on an uninitialized window falls through to
            // EnableMaximizeButton at once.
            if(! window.IsInitialized & disableValue)
            {
                window.SourceInitialized += Window_SourceInitialized;

                return;
            }

            if(disableValue)
            {
                window.DisableMaximizeButton();
            }
            else
            {
                window.EnableMaximizeButton();
            }
        }

        public static readonly DependencyProperty DisableMinimizeButtonProperty = DependencyProperty.RegisterAttached(
            "DisableMinimizeButton",
            typeof(bool),
            typeof(WindowButtonsBehavior),
            new PropertyMetadata(DisableMinimizeButton_Changed)
        );

        public static bool GetDisableMinimizeButton(
            Window window
        )
        {
            return (bool)window.GetValue(DisableMinimizeButtonProperty);
        }

        public static void SetDisableMinimizeButton(
            Window window,
            bool value
        )
        {
            window.SetValue(DisableMinimizeButtonProperty, value);
        }

        private static void DisableMinimizeButton_Changed(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e
        )
        {
            Window window       = (Window)d;
            bool   disableValue = (bool)e.NewValue;

            // Same deferral rule as for maximize: only true waits for SourceInitialized.
            if(! window.IsInitialized & disableValue)
            {
                window.SourceInitialized += Window_SourceInitialized;

                return;
            }

            if(disableValue)
            {
                window.DisableMinimizeButton();
            }
            else
            {
                window.EnableMinimizeButton();
            }
        }

        /// <summary>
        /// Checks both properties on each run, so whichever button was requested before
        /// initialization is disabled.
        /// </summary>
        private static void Window_SourceInitialized(object sender, EventArgs e)
        {
            Window window = (Window)sender;

            // Detaching first keeps a later SourceInitialized from applying the settings again.
            window.SourceInitialized -= Window_SourceInitialized;

            if(GetDisableMaximizeButton(window))
            {
                window.DisableMaximizeButton();
            }

            if(GetDisableMinimizeButton(window))
            {
                window.DisableMinimizeButton();
            }
        }
    }
}
