/*
 * Attached behavior that draws one icon per sensor as a LiveCharts visual element on a
 * CartesianChart and keeps the icons in step with the sensor collection. Setting Sensors disposes
 * the chart's subscription on the previous collection, subscribes through Rx to the new one when
 * it raises CollectionChanged, and schedules a first redraw. Change events are sampled to at most
 * one per 250 ms. Each event that comes through either clears the visuals on Reset or rebuilds
 * them through UpdateChart on the UI thread. Per-sensor state changes reach the icons through
 * bindings, so only collection changes cause a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Gardanix.Controls.WPF;
using Gardanix.Converters;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.WPF.Controls;
using Gardanix.SRF.Diagnostic.WPF.ViewModels;
using LiveCharts.Definitions.Charts;
using LiveCharts.Helpers;
using LiveCharts.Wpf;
using Gardanix.Utilities;
using ConnectionBox = Gardanix.SRF.Diagnostic.WPF.Controls.ConnectionBox;

namespace Gardanix.SRF.Diagnostic.WPF.Behaviors
{
    internal class SyncOpenClosedIconsInChartWithSensorsBehavior
    {
        /// <summary>
        /// Maps each chart to the Rx subscription on its sensor collection, so the subscription can
        /// be disposed when the chart gets another collection; charts sharing a collection keep
        /// their own. The chart is held weakly, so it is released with its collection. Shared by
        /// all charts, so access goes through the lock.
        /// </summary>
        private static readonly ConditionalWeakTable<CartesianChart, IDisposable> _sensorCollectionSubscriptionMap = new ConditionalWeakTable<CartesianChart, IDisposable>();
        private static readonly object                                            _lockObject = new object();
        /// <summary>
        /// No default value is given, so Sensors starts as null and the callback first runs when a
        /// collection is assigned.
        /// </summary>
        public static readonly DependencyProperty SensorsProperty = DependencyProperty.RegisterAttached(
            "Sensors",
            typeof(IEnumerable<SensorViewModel>),
            typeof(SyncOpenClosedIconsInChartWithSensorsBehavior),
            new PropertyMetadata(Sensors_Changed)
        );

        /// <summary>
        /// Returns null until Sensors is set; UpdateChart treats null as nothing to show.
        /// </summary>
        public static IEnumerable<SensorViewModel> GetSensors(
            CartesianChart chart
        )
        {
            return (IEnumerable<SensorViewModel>)chart.GetValue(SensorsProperty);
        }

        public static void SetSensors(
            CartesianChart chart,
            IEnumerable<SensorViewModel> sensors
        )
        {
            chart.SetValue(SensorsProperty, sensors);
        }

        /// <summary>
        /// Runs on every assignment of Sensors, including assignment of null; a target that is not
        /// a CartesianChart is ignored without error.
        /// </summary>
        private static void Sensors_Changed(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e
        )
        {
            if(d is CartesianChart chart)
            {
                lock(_lockObject)
                {
                    //Unsubscribe from old sensor collection if present
                    if(e.OldValue != null)
                    {
                        // A collection without change notification never got a subscription, so no
                        // lookup is needed for it.
                        var oldCollection = e.OldValue as INotifyCollectionChanged;

                        if(oldCollection != null)
                        {
                            // Only this chart's own subscription is disposed, whichever other chart
                            // shows the same collection.
                            if(_sensorCollectionSubscriptionMap.TryGetValue(chart, out var oldSubscription))
                            {
                                // Disposing the Rx subscription detaches the CollectionChanged
                                // handler from the old collection, so that collection no longer
                                // triggers redraws of this chart.
                                oldSubscription.Dispose();
                                _sensorCollectionSubscriptionMap.Remove(chart);
                            }
                        }
                    }

                    //Subscribe to new collection
                    if(e.NewValue != null)
                    {
                        // The cast cannot fail, because WPF only stores values of the registered
                        // type IEnumerable<SensorViewModel>.
                        IEnumerable<SensorViewModel> newCollection = (IEnumerable<SensorViewModel>)e.NewValue;
                        // A plain enumerable without change notification is still drawn once by
                        // the redraw at the end, but later changes to it are not picked up.
                        var                          collection    = newCollection as INotifyCollectionChanged;

                        if(collection != null)
                        {
                            // Sample passes on only the latest event of each 250 ms window, so a
                            // burst of, for example, ten adds within 100 ms causes a single
                            // rebuild. Sample delivers on a scheduler thread, so all chart work
                            // below is posted to the UI thread.
                            var subscription = Observable
                                              .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                                                                                                                                       handler => collection
                                                                                                                                                 .CollectionChanged +=
                                                                                                                                                handler,
                                                                                                                                       handler => collection
                                                                                                                                                 .CollectionChanged -=
                                                                                                                                                handler
                                                                                                                                      )
                                              .Select(x => x.EventArgs)
                                              .Sample(TimeSpan.FromMilliseconds(250))
                                              .Subscribe(
                                                         args =>
                                                         {
                                                             // On Reset the visuals are cleared instead of
                                                             // rebuilt. If a Reset and a later Add fall in the
                                                             // same window, only the Add arrives, and its full
                                                             // rebuild covers both.
                                                             if(args.Action == NotifyCollectionChangedAction.Reset)
                                                             {
                                                                 DispatcherHelper.CheckBeginInvokeOnUI(() => { chart.VisualElements.Clear(); });
                                                             }
                                                             else
                                                             {
                                                                 DispatcherHelper.CheckBeginInvokeOnUI(() => { UpdateChart(chart); });
                                                             }
                                                         }
                                                        );

                            // The chart's entry of its old collection was removed above, so the
                            // Add cannot meet a duplicate key.
							_sensorCollectionSubscriptionMap.Add(chart, subscription);
                        }
                    }

                    // Always posted, even for null, so the chart follows the new value; a null or
                    // empty collection ends with cleared visuals.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { UpdateChart(chart); });
                }
            }
        }

        /// <summary>
        /// Rebuilds every sensor visual from scratch from the current Sensors value. It is called
        /// on the UI thread both by Sensors_Changed and by the sampled subscription.
        /// </summary>
        private static void UpdateChart(
            CartesianChart chart
        )
        {
            IEnumerable<SensorViewModel> sensorCollection = GetSensors(chart);

            //Clear old sensor visualizations.
            chart.VisualElements.Clear();

            //Abort if no sensors to show
            if(sensorCollection == null || !sensorCollection.Any())
            {
                return;
            }

            //Add visuals for sensors
            chart.VisualElements.AddRange(
                                          sensorCollection.Select(
                                                                  sensor =>
                                                                  {
                                                                      // The icon type depends on sensor.Data.Device. Each
                                                                      // icon gets its initial value set directly and then
                                                                      // a binding to the sensor, so it follows sensor
                                                                      // changes without a rebuild.
                                                                      FrameworkElement visual = null;

                                                                      switch(sensor.Data.Device)
                                                                      {
                                                                            case Device.SRF37StartContactGroup:
                                                                            {
                                                                                var killSwitch = new KillSwitch
                                                                                                 {
                                                                                                     IsTriggered = sensor.IsOpen,
                                                                                                     Width       = 28,
                                                                                                     Height      = 28,
                                                                                                 };
                                                                                killSwitch.SetBinding(KillSwitch.IsTriggeredProperty, new Binding("IsOpen") { Source = sensor });
                                                                                visual = killSwitch;
                                                                                break;
                                                                            }

                                                                            // Both contacts show the inverse of the sensor
                                                                            // flags. For example,
                                                                            // IsTriggerNearEdgeOfDetectionRange = true gives
                                                                            // IsContact1Open = false. The bindings go through
                                                                            // InverseBooleanConverter, paired with the ! used in
                                                                            // the initializer.
                                                                            case Device.SrfJBoxWayfider:
                                                                            {
                                                                                var connectionBox = new ConnectionBox
                                                                                                    {
                                                                                                        IsContact1Open = ! sensor.Data.IsTriggerNearEdgeOfDetectionRange,
                                                                                                        IsContact2Open = ! sensor.Data.HasWrongTrigger,
                                                                                                        Width          = 28,
                                                                                                        Height         = 34,
                                                                                                    };
                                                                                connectionBox.SetBinding(ConnectionBox.IsContact1OpenProperty,
                                                                                                         new Binding("Data.IsTriggerNearEdgeOfDetectionRange")
                                                                                                         {
                                                                                                             Source    = sensor,
                                                                                                             Converter = new InverseBooleanConverter(),
                                                                                                         }
                                                                                                        );
                                                                                connectionBox.SetBinding(ConnectionBox.IsContact2OpenProperty,
                                                                                                         new Binding("Data.HasWrongTrigger")
                                                                                                         {
                                                                                                             Source    = sensor,
                                                                                                             Converter = new InverseBooleanConverter(),
                                                                                                         }
                                                                                                        );
                                                                                visual = connectionBox;
                                                                                break;
                                                                            }

                                                                            // Every other Device value gets the generic
                                                                            // OpenClosedIndicator.
                                                                            default:
                                                                            {
                                                                                var indicator = new OpenClosedIndicator
                                                                                                {
                                                                                                    IsOpen = sensor.IsOpen,
                                                                                                };
                                                                                indicator.SetBinding(OpenClosedIndicator.IsOpenProperty, new Binding("IsOpen") { Source = sensor });
                                                                                visual = indicator;
                                                                                break;
                                                                            }
                                                                      }

                                                                      // Each icon is placed at X = sensor.ID and Y = 1
                                                                      // against the Y axis at index 2. With a single
                                                                      // sensor it is centered. Otherwise the first is
                                                                      // Right-aligned, the last Left-aligned and all in
                                                                      // between centered, so sensors A, B, C give Right,
                                                                      // Center, Left.
                                                                      var visualElement = new VisualElement
                                                                                          {
                                                                                              X                   = sensor.ID,
                                                                                              Y                   = 1,
                                                                                              AxisY               = 2,
                                                                                              HorizontalAlignment = sensor == sensorCollection.First() ? sensorCollection.Count() == 1 ? HorizontalAlignment.Center : HorizontalAlignment.Right : sensor == sensorCollection.Last() ? HorizontalAlignment.Left : HorizontalAlignment.Center,
                                                                                              VerticalAlignment   = VerticalAlignment.Bottom,
                                                                                              UIElement           = visual,
                                                                                          };

                                                                      // A Right-aligned icon gets a -4 margin on its left
                                                                      // side and a Left-aligned icon gets one on its right
                                                                      // side; centered icons keep no margin.
                                                                      if(visualElement.HorizontalAlignment == HorizontalAlignment.Right)
                                                                      {
                                                                          visualElement.Margin = new Thickness(-4, 0, 0, 0);
                                                                      }
                                                                      else if(visualElement.HorizontalAlignment == HorizontalAlignment.Left)
                                                                      {
                                                                          visualElement.Margin = new Thickness(0, 0, -4, 0);
                                                                      }

                                                                      return visualElement;
                                                                  }
                                                                 )
                                         );
        }
    }
}
