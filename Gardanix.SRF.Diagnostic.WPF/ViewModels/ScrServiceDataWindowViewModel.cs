/*
 * Shows SCR service data for a diagnostic tab. Readings pushed by the refresh service go, with one
 * shared local timestamp, into a history created with capacity 30 and into two 30-point charts for
 * supply voltage and temperature. Pushed counts update two counter properties. An explicit load
 * fetches data and counts from the service, guarded by IsBusy so runs don't overlap, and the reset
 * command confirms with the user, resets the external feedback counter and then reloads.
 * ScrServiceData exposes the newest history entry, and Dispose must be called to detach the event
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Gardanix.SRF.Diagnostic.Results;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.SRF.Diagnostic.WPF.Helpers;
using Gardanix.Utilities;
using Gardanix.Utilities.Services;

using LiveCharts.Defaults;

using Unclassified.TxLib;

using static Unclassified.TxLib.Tx;

using LimitedCollection = System.Collections.ObjectModel.LimitedObservableCollection<System.Collections.Generic.KeyValuePair<System.DateTime, Gardanix.SRF.Diagnostic.WPF.ViewModels.ScrServiceDataViewModel>>;
using ReadOnlyLimitedCollection = System.Collections.ObjectModel.ReadOnlyLimitedObservableCollection<System.Collections.Generic.KeyValuePair<System.DateTime, Gardanix.SRF.Diagnostic.WPF.ViewModels.ScrServiceDataViewModel>>;


namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
   internal class ScrServiceDataWindowViewModel : BaseViewModel, Interfaces.ICanBeDisplayedAsTab, IDisposable
   {

      #region Private fields

      private uint _safetyRelaySwitchCycleCount;

      /// <summary>
      /// Each entry is keyed by the local time it was added; DataPoints exposes this collection
      /// read-only.
      /// </summary>
      private readonly LimitedCollection _data = new LimitedCollection(30);

      private uint _externalFeedbackCircuitSwitchCycleCount;

      /// <summary>
      /// Kept in a field so Dispose can remove the same delegate instance that the constructor
      /// added.
      /// </summary>
      private readonly EventHandler _dictionaryChanged;

      #endregion

      #region Public properties

      /// <summary>
      /// Chart x values are DateTime ticks, so this step is 10 seconds, or 100,000,000 ticks.
      /// </summary>
      public long XAxisSteps { get; } = TimeSpan.FromSeconds(10).Ticks;

      public LimitedChartValues<DateTimePoint> SupplyVoltageChartValues { get; } =
         new LimitedChartValues<DateTimePoint>(30);

      public LimitedChartValues<DateTimePoint> TemperatureChartValues { get; } =
         new LimitedChartValues<DateTimePoint>(30);

      #endregion

      #region Constructors

      public ScrServiceDataWindowViewModel(
         IDialogService dialogService,
         ScrServiceDataService scrServiceDataService,
         DataRefreshService dataRefreshService)
      {
         DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
         ScrServiceDataService = scrServiceDataService ?? throw new ArgumentNullException(nameof(scrServiceDataService));
         DataRefreshService = dataRefreshService ?? throw new ArgumentNullException(nameof(dataRefreshService));

         // Both subscriptions stay active until Dispose removes them.
         DataRefreshService.ScrServiceDataReceived += DataRefreshService_ScrServiceDataReceived;
         DataRefreshService.ScrCountsReceived += DataRefreshService_ScrCountsReceived;

         // Any add or removal in the history re-raises ScrServiceData, so bindings always show the
         // latest entry.
         _data.CollectionChanged += Data_CollectionChanged;
         DataPoints = new ReadOnlyLimitedCollection(_data);

         // The command's enabled state changes with the counter because its setter calls
         // CommandManager.InvalidateRequerySuggested.
         ResetExternalFeedbackCircuitSwitchCycleCountCommand = new RelayCommand(
            ResetExternalFeedbackCircuitSwitchCycleCount,
            CanResetExternalFeedbackCircuitSwitchCycleCount);

         Title = T("SRF.Diagnostic.WPF:ViewModels.ScrServiceDataWindowViewModel.Title");
         // The title is re-read when the language dictionary changes, and Name is raised too
         // because it returns Title for the tab header. Dispose removes the handler again.
         DictionaryChanged += _dictionaryChanged = (sender, e) =>
         {
            Title = T("SRF.Diagnostic.WPF:ViewModels.ScrServiceDataWindowViewModel.Title");
            OnPropertyChanged(nameof(Name));
         };
      }

      #endregion

      #region Private methods

      /// <summary>
      /// A call made while IsBusy is true returns at once and is not queued. The data entry is
      /// added before the counts are fetched, so if GetCountsAsync throws, the new entry stays and
      /// the counters keep their old values. Errors are logged and shown in a dialog, never
      /// rethrown. Unlike pushed readings, loaded data goes only into the history, not into the
      /// charts.
      /// </summary>
      private async Task LoadScrServiceDataAsync()
      {
         if (IsBusy)
            return;
         IsBusy = true;

         try
         {
            ScrServiceData serviceData = await ScrServiceDataService.GetServiceDataAsync();
            _data.Add(new KeyValuePair<DateTime, ScrServiceDataViewModel>(DateTime.Now, new ScrServiceDataViewModel(serviceData)));

            ScrCountsResult countsResult = await ScrServiceDataService.GetCountsAsync();
            SafetyRelaySwitchCycleCount = countsResult.SafetyRelaySwitchCycleCount;
            ExternalFeedbackCircuitSwitchCycleCount = countsResult.ExternalFeedbackCircuitSwitchCycleCount;
         }
         catch (Exception ex)
         {
            this.Log(ex, LogLevel.Error, nameof(LoadScrServiceDataAsync));
            await DialogService.ShowErrorAsync(T("SRF.Diagnostic.WPF:ViewModels.ScrServiceDataWindowViewModel.Error Messages.Loading data failed.Text"));
         }
         finally
         {
            IsBusy = false;
         }
      }

      /// <summary>
      /// Nothing awaits this command handler, so every exception is caught here. It does not check
      /// IsBusy itself and relies on CanResetExternalFeedbackCircuitSwitchCycleCount returning
      /// false while busy.
      /// </summary>
      private async void ResetExternalFeedbackCircuitSwitchCycleCount(object parameter)
      {
         IsBusy = true;

         try
         {
            int result = await DialogService.AskUserAsync(
               T("SRF.Diagnostic.WPF:ViewModels.ScrServiceDataWindowViewModel.Dialogs.Reset counter.Text"),
               new Dictionary<string, string>()
               {
                  [T("SRF.Diagnostic.WPF:ViewModels.ScrServiceDataWindowViewModel.Dialogs.Reset counter.Answers.Reset.Title")] = T("SRF.Diagnostic.WPF:ViewModels.ScrServiceDataWindowViewModel.Dialogs.Reset counter.Answers.Reset.Text"),
                  [T("SRF.Diagnostic.WPF:ViewModels.ScrServiceDataWindowViewModel.Dialogs.Reset counter.Answers.Cancel.Title")] = T("SRF.Diagnostic.WPF:ViewModels.ScrServiceDataWindowViewModel.Dialogs.Reset counter.Answers.Cancel.Text"),
               },
               T("SRF.Diagnostic.WPF:ViewModels.ScrServiceDataWindowViewModel.Dialogs.Reset counter.Title"),
               T("SRF.Diagnostic.WPF:ViewModels.ScrServiceDataWindowViewModel.Dialogs.Reset counter.Headline"));

            // The code treats 0 as the Reset choice; any other answer leaves the counter
            // unchanged.
            if (result == 0)
            {
               await ScrServiceDataService.ResetExternalFeedbackCircuitSwitchCycleCountAsync();
               // Setting the counter to 0 here disables the reset command through
               // CanResetExternalFeedbackCircuitSwitchCycleCount, even before fresh counts arrive.
               ExternalFeedbackCircuitSwitchCycleCount = 0;
               // LoadScrServiceDataAsync returns at once while busy, so IsBusy is released first;
               // the reload then reads the service data and the counts back from the device.
               IsBusy = false;
               // The reload catches and reports its own errors, so they never reach the catch
               // below.
               await LoadScrServiceDataAsync();
            }
         }
         catch (Exception ex)
         {
            this.Log(ex, LogLevel.Error, nameof(ResetExternalFeedbackCircuitSwitchCycleCount));
            await DialogService.ShowErrorAsync(T("SRF.Diagnostic.WPF:ViewModels.ScrServiceDataWindowViewModel.Error Messages.Counter reset error.Text"));
         }
         finally
         {
            // Also runs after a successful reload; IsBusy is then already false.
            IsBusy = false;
         }
      }

      /// <summary>
      /// Example: with the counter at 5 and nothing running, the command is enabled; while busy or
      /// with the counter at 0, it is disabled.
      /// </summary>
      private bool CanResetExternalFeedbackCircuitSwitchCycleCount(object parameter) =>
         !IsBusy &&
         ExternalFeedbackCircuitSwitchCycleCount != 0;

      #endregion

      #region Event handling
      /// <summary>
      /// One timestamp is used for the history entry and both chart points, so the table rows and
      /// chart points line up in time.
      /// </summary>
      private void DataRefreshService_ScrServiceDataReceived(object sender, ScrServiceData serviceData)
      {
         DateTime ts = DateTime.Now;
         _data.Add(new KeyValuePair<DateTime, ScrServiceDataViewModel>(ts, new ScrServiceDataViewModel(serviceData)));

         SupplyVoltageChartValues.Add(new DateTimePoint(ts, serviceData.Voltage));
         TemperatureChartValues.Add(new DateTimePoint(ts, serviceData.Temperature));
      }

      private void DataRefreshService_ScrCountsReceived(object sender, ScrCountsResult e)
      {
         SafetyRelaySwitchCycleCount = e.SafetyRelaySwitchCycleCount;
         ExternalFeedbackCircuitSwitchCycleCount = e.ExternalFeedbackCircuitSwitchCycleCount;
      }

      /// <summary>
      /// The event arguments are ignored; only the newest entry matters to the binding.
      /// </summary>
      private void Data_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => OnPropertyChanged(nameof(ScrServiceData));
      #endregion

      #region Implementation of ICanBeDisplayedAsTab

      public string Name => Title;

      #region Implementation of IDisposable

      /// <summary>
      /// Unsubscribing stops the longer-lived refresh service and the static Tx dictionary from
      /// keeping this view model alive and from updating it after the window closes.
      /// </summary>
      public void Dispose()
      {
         DataRefreshService.ScrServiceDataReceived -= DataRefreshService_ScrServiceDataReceived;
         DataRefreshService.ScrCountsReceived -= DataRefreshService_ScrCountsReceived;
         DictionaryChanged -= _dictionaryChanged;
      }

      #endregion

      #endregion

      #region Public visible properties

      /// <summary>
      /// On an empty history, LastOrDefault yields a default KeyValuePair whose Value is null, so
      /// this is null until the first reading arrives.
      /// </summary>
      public ScrServiceDataViewModel ScrServiceData => _data?.LastOrDefault().Value;

      public ReadOnlyLimitedCollection DataPoints { get; }

      /// <summary>
      /// The negated comparison is also true for NaN, so a negative or NaN value gives an empty
      /// label. Any other value is read as DateTime ticks and shown as a long time string.
      /// </summary>
      public Func<double, string> XAxisLabelFormatter => value => !(value >= 0)
         ? string.Empty
         : new DateTime((long) value).ToLongTimeString();

      /// <summary>
      /// Formats with one decimal, e.g. 23.96 becomes "24.0 V", using the current culture's
      /// separator.
      /// </summary>
      public Func<double, string> SupplyVoltageYAxisLabelFormatter => value => $"{value:N1} V";

      public Func<double, string> TemperatureYAxisLabelFormatter => value => $"{value:N1}°C";

      public uint SafetyRelaySwitchCycleCount
      {
         get => _safetyRelaySwitchCycleCount;
         private set
         {
            // Skipping equal values avoids a change notification each time the same count is
            // pushed again.
            if (_safetyRelaySwitchCycleCount == value)
               return;
            _safetyRelaySwitchCycleCount = value;
            OnPropertyChanged(nameof(SafetyRelaySwitchCycleCount));
         }
      }

      public uint ExternalFeedbackCircuitSwitchCycleCount
      {
         get => _externalFeedbackCircuitSwitchCycleCount;
         private set
         {
            // The requery runs only when SetProperty reports a change, so the reset button follows
            // the counter, e.g. it is disabled as soon as the counter drops to 0.
            if (SetProperty(ref _externalFeedbackCircuitSwitchCycleCount, value))
            {
               CommandManager.InvalidateRequerySuggested();
            }
         }
      }

      public RelayCommand ResetExternalFeedbackCircuitSwitchCycleCountCommand { get; }
      #endregion

      #region Protected properties
      /// <summary>
      /// The constructor guarantees these three services are non-null.
      /// </summary>
      protected IDialogService DialogService { get; }
      protected ScrServiceDataService ScrServiceDataService { get; }
      protected DataRefreshService DataRefreshService { get; }

      #endregion
   }
}
