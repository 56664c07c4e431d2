/*
 * Attached boolean behavior for LiveCharts charts that holds back chart updating until shortly
 * after the chart has loaded. Setting IsEnabled to true pauses the chart's updater and hooks
 * Loaded. The Loaded handler waits half a second and then sets the updater back to Running.
 * Setting it to false unhooks the handler and restores Running at once. Only Chart targets are
 * accepted; the change callback throws NotSupportedException for any other object.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using LiveCharts;
using LiveCharts.Wpf.Charts.Base;

namespace Gardanix.SRF.Diagnostic.WPF.Behaviors
{
    public static class FixChartBehavior
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(FixChartBehavior),
            new PropertyMetadata(false, IsEnabledProperty_Changed)
        );

        public static void SetIsEnabled(
            Chart chart,
            bool   value
        )
        {
            chart?.SetValue(IsEnabledProperty, value);
        }

        public static bool GetIsEnabled(
            Chart chart
        )
        {
            return (bool)chart?.GetValue(IsEnabledProperty);
        }

        private static void IsEnabledProperty_Changed(
            DependencyObject             d,
            DependencyPropertyChangedEventArgs e
        )
        {
            if(d is Chart chart)
            {
                // Reads back the value just stored, so it matches e.NewValue.
                bool isEnabled = GetIsEnabled(chart);

                if(isEnabled)
                {
                    chart.UpdaterState =  UpdaterState.Paused;   //Reason for fix: Chart moves briefly to the left before freezing
                    chart.Loaded       += Chart_Loaded;          //Reason for fix: without this wait the chart freezes mid animation and only shows an empty graph
                }
                else
                {
                    chart.Loaded      -= Chart_Loaded;
                    chart.UpdaterState =  UpdaterState.Running; //Default Value
                }
            }
            else
            {
                throw new NotSupportedException(
                                                $"Dieses Verhalten wird nicht für Objekte vom Typ '{d.GetType()}' unterstützt."
                                               );
            }
        }

        /// <summary>
        /// The await resumes on the context that raised Loaded, which is the chart's UI thread, so
        /// UpdaterState is written from that thread.
        /// </summary>
        private static async void Chart_Loaded(object sender, RoutedEventArgs e)
        {
            Chart chart = (Chart)sender;

            await Task.Delay(TimeSpan.FromSeconds(0.5d));

            chart.UpdaterState = UpdaterState.Running; //Default Value
        }
    }
}
