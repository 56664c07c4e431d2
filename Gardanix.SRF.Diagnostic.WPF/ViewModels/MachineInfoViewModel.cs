/*
 * Loads the circuits of a connected machine, wraps each in a CircuitViewModel, keeps one of them
 * selected and runs a data refresh service over them. It also tracks device time: a one-second
 * timer advances the last read device time and the local clock, a one-minute timer re-reads the
 * device time, and a command writes the PC time to the device. RefreshCircuitsAsync is the entry
 * point: it stops any running refresh service, reads the circuits, then sets up a new service
 * before replacing the Circuits collection. If the read reports a sensor count mismatch, it asks
 * the user whether to write the measured count into the configuration. IsBusy is shared with the
 * refresh service, which is given a function that reads it as its pause condition, and disposing
 * ends both timers and the services.
 */
using Gardanix.SRF.Diagnostic.Models;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Results;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.Utilities;
using Gardanix.Utilities.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Unclassified.TxLib;
using Unity;
using Unity.Resolution;
using Gardanix.SRF.Diagnostic.Core;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
  internal class MachineInfoViewModel : BaseViewModel, IDisposable
  {
    /// <summary>
    /// Filled only by RefreshCircuitsAsync; every Clear and Add raises CollectionChanged, which
    /// keeps SelectedCircuit pointing at a member of the list.
    /// </summary>
    public ObservableCollection<CircuitViewModel> Circuits { get; } = new ObservableCollection<CircuitViewModel>();

    public MachineInfoViewModel(ICommunicationService communicationService, IDialogService dialogService, IUnityContainer container)
    {
      DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
      CommunicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
      DIContainer = container ?? throw new ArgumentNullException(nameof(container));

      // The display string is built from translated text, so a change of language re-raises it
      // even though no time value changed.
      Tx.DictionaryChanged += (sender, e) => OnPropertyChanged(nameof(TimestampDisplayString));
      Circuits.CollectionChanged += Circuits_CollectionChanged;

      FlipTimeDisplayCommand = new RelayCommand(FlipTimeDisplay, CanFlipTimeDisplay);
      SetTimestampCommand = new RelayCommand(SetTimestamp, CanSetTimestamp);

      // Observable.Interval calls back on a background scheduler, not the UI thread, once per
      // second; between device reads this keeps the shown device time moving.
      IObservable<long> tickInterval = Observable.Interval(TimeSpan.FromSeconds(1));
      _timestampTickIntervalTimerSubscription = tickInterval.Subscribe((long ticks) =>
        {
          // The minute read sets the time on another thread. The step holds the lock that the
          // setter takes, so it cannot overwrite a fresh value with one read before it.
          lock (_timestampLock)
            if (Timestamp.HasValue)
              Timestamp = Timestamp.Value.AddSeconds(1);
          LocalTimestamp = DateTime.Now;
        });

      // Once a minute the extrapolated device time is replaced by a fresh read. Any failure sets
      // Timestamp to null, which shows "---" and hides the time set button. The first read from
      // this timer comes only after a full minute; sooner reads come from RefreshTimestampAsync.
      IObservable<long> refreshInterval = Observable.Interval(TimeSpan.FromMinutes(1));
      _timestampRefreshIntervalSubscription = refreshInterval.Subscribe(async (long ticks) =>
        {
          try
          {
            Timestamp = await CommunicationService.GetTimestampAsync();
          }
          catch (Exception)
          {
            Timestamp = null;
          }
        });
    }

    /// <summary>
    /// Builds a new refresh service for the given circuits, but only while connected; otherwise
    /// DataRefreshService stays null after the stop at the start.
    /// </summary>
    private async Task SetupDataRefreshServiceAsync(IEnumerable<Circuit> circuits)
    {
      if (circuits == null)
        throw new ArgumentNullException(nameof(circuits));

      StopDataRefreshService();

      if (CommunicationService.IsConnected)
      {
        if (DataRefreshService != null)
        {
          DataRefreshService.SensorCountMismatchDetected -= DataRefreshService_SensorCountMismatchDetected;
          DataRefreshService.InvalidDataTimeReceived -= DataRefreshService_InvalidDataTimeReceived;
        }

        // The overrides fill the constructor parameters named circuits and shouldPauseFunction.
        // The lambda reads IsBusy on each call, so the service pauses whenever this view model is
        // busy, not only at the moment of creation.
        DataRefreshService = DIContainer.Resolve<DataRefreshService>(new ParameterOverride("circuits", circuits), new ParameterOverride("shouldPauseFunction", new Func<bool>(() => IsBusy)));

        // The service data view model is created only when the counts read returns a non-null
        // value; otherwise it stays null, as StopDataRefreshService left it.
        if (await DIContainer.Resolve<ScrServiceDataService>().GetCountsAsync() != null)
        {
          ScrServiceDataWindowViewModel = DIContainer.Resolve<ScrServiceDataWindowViewModel>(new ParameterOverride("dataRefreshService", DataRefreshService));
        }

        // Handlers are attached before Start, so no event raised by the running service is missed.
        DataRefreshService.SensorCountMismatchDetected += DataRefreshService_SensorCountMismatchDetected;
        DataRefreshService.InvalidDataTimeReceived += DataRefreshService_InvalidDataTimeReceived;
        DataRefreshService.Start();
      }
    }

    /// <summary>
    /// Stop comes before Dispose, and both references are set to null, so a second call is a no-op
    /// and later code can test for null.
    /// </summary>
    private void StopDataRefreshService()
    {
      DataRefreshService?.Stop();
      DataRefreshService?.Dispose();
      DataRefreshService = null;

      ScrServiceDataWindowViewModel?.Dispose();
      ScrServiceDataWindowViewModel = null;
    }

    /// <summary>
    /// Sets IsBusy for the whole run, which also pauses the refresh service through its pause
    /// function. Progress is reported as 0 at the start and 1 after the circuits are shown, with
    /// the circuit service reporting in between.
    /// </summary>
    public async Task RefreshCircuitsAsync(IProgress<double> progress)
    {
      IsBusy = true;
      DidRequestCircuits = false;
      progress?.Report(0);

      StopDataRefreshService();

      var service = new CircuitService(CommunicationService);

      // Starts as an empty array, so circuits is never null even before the read.
      IEnumerable<Circuit> circuits = new Circuit[0];
      try
      {
        GetCircuitResult result = await service.GetCircuitsAsync(progress);
        circuits = result.Circuits;
        // The new refresh service is set up before Circuits is refilled. During the refill, Clear
        // first moves SelectedCircuit to null, then the first Add selects that circuit; IsBusy is
        // still true, so CollectionChanged does not set DidRequestCircuits here.
        await DispatcherHelper.RunAsync(async () =>
                {
                  await SetupDataRefreshServiceAsync(circuits);

                  Circuits.Clear();
                  foreach (var circuit in circuits)
                  {
                    CircuitViewModel viewModel = DIContainer.Resolve<CircuitViewModel>(new ParameterOverride("circuit", circuit));
                    Circuits.Add(viewModel);
                  }
                  OnPropertyChanged(nameof(IsBusy));
                });

        // Reached only after the circuits are shown, even when the result carries an exception, so
        // a partial result is still displayed before the error dialogs.
        progress?.Report(1);
        DidRequestCircuits = true;

        if (result.Exception != null)
        {
          if (result.Exception is AggregateException aggregateException)
          {
            Exception innerException = aggregateException.InnerException;
            // The mismatch arrives as the inner exception of an AggregateException; any other
            // exception, or a different inner one, falls through to the generic error dialog.
            if (innerException is SensorCountMismatchException lengthMismatch)
            {
              // Es ist ein Fehler gemeldet worden, dass sich die tatsächliche Anzahl der Sensoren an einem Kreis 
              // von den Werten der Konfigurationsdatei unterscheidet. Informiere den Nutzer.
              OnWantsToShowSensorCountDifferenceNotice(true);
              // The notice event is raised first, then the code waits half a second before
              // awaiting the dialog.
              await Task.Delay(TimeSpan.FromMilliseconds(500));

              int answer = await DialogService.AskUserAsync(
                                                      message: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Dialogs.Different Number of Devices.Text", new Dictionary<string, string>
                                                      {
                                                        { "circuitID", $"{lengthMismatch.CircuitID + 1}" },
                                                        { "actualSensorCount", $"{lengthMismatch.ActualSensorCount}" },
                                                        { "expectedSensorCount", $"{lengthMismatch.ExpectedSensorCount}" },
                                                      }),
                                                      answers: new Dictionary<string, string>
                                                      {
                                                        { Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Dialogs.Different Number of Devices.Answers.Yes.Title"),  Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Dialogs.Different Number of Devices.Answers.Yes.Text")  },
                                                        { Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Dialogs.Different Number of Devices.Answers.No.Title"),   Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Dialogs.Different Number of Devices.Answers.No.Text")   },
                                                        { Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Dialogs.Different Number of Devices.Answers.Edit.Title"), Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Dialogs.Different Number of Devices.Answers.Edit.Text") },
                                                      },
                                                      title: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Dialogs.Different Number of Devices.Title"),
                                                      headline: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Dialogs.Different Number of Devices.Headline"));

              // Cases 0, 1 and 2 are handled as the Yes, No and Edit answers, in the order they
              // are listed; any other value does nothing.
              switch (answer)
              {
                case 0:
                  try
                  {
                    var configurationService = new ConfigurationService(CommunicationService);

                    // Reads the full length table and changes only the entry of the affected
                    // circuit, so all other circuit lengths are written back unchanged.
                    byte[] circuitLengths = (await configurationService.GetConfigurationAsync()).CircuitLengths.ToArray();
                    circuitLengths[lengthMismatch.CircuitID] = (byte)lengthMismatch.ActualSensorCount;

                    await configurationService.WriteCircuitLengthsAsync(circuitLengths);

                    await DialogService.ShowInfoAsync(message: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Success Message.Text"), title: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Success Message.Title"), buttonText: null);

                    // Reloads with the new lengths through a nested call. That call resets IsBusy
                    // in its own finally, and the outer finally then sets it again.
                    await RefreshCircuitsAsync(progress);
                  }
                  catch (Exception)
                  {
                    // Catches a failure in the configuration read, the write, the success dialog
                    // or the nested reload alike.
                    await DialogService.ShowErrorAsync(message: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Error Messages.Circuit length transfer error.Text"), title: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Error Messages.Circuit length transfer error.Title"), buttonText: null);
                  }
                  break;
                case 1:
                  break;
                case 2:
                  OnWantsToShowConfigurationWindow();
                  break;
              }

              // Damit die Meldung im Folgenden auf keinen Fall angezeigt wird.
              return;
            }
          }

          // The detailed exception text goes into the message so the user sees the full cause.
          await DialogService.ShowErrorAsync(message: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Error Messages.Refresh circuits error.Detailled Text", "exceptionMessage", result.Exception.ToDetailledString()), title: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Error Messages.Refresh circuits error.Title"), buttonText: null);
        }
      }
      finally
      {
        IsBusy = false;

        // A lost connection during the run leaves no service running afterwards.
        if (!CommunicationService.IsConnected)
        {
          StopDataRefreshService();
        }
      }
    }

    /// <summary>
    /// Sets IsBusy, so the refresh service pauses while the device time is read. A failure is
    /// logged and clears Timestamp rather than leaving a stale value.
    /// </summary>
    public async Task RefreshTimestampAsync()
    {
      IsBusy = true;

      try
      {
        Timestamp = await CommunicationService.GetTimestampAsync();
      }
      catch (Exception ex)
      {
        this.Log(ex, LogLevel.Warning);
        Timestamp = null;
      }
      finally
      {
        IsBusy = false;
      }
    }

    private CircuitViewModel _selectedCircuit;

    private bool _isDisposed = false;

    /// <summary>
    /// Disposing stops the refresh service, the service data tab and both interval subscriptions,
    /// so no timer callbacks update properties afterwards.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!_isDisposed)
      {
        if (disposing)
        {
          DataRefreshService?.Dispose();
          ScrServiceDataWindowViewModel?.Dispose();
          _timestampRefreshIntervalSubscription?.Dispose();
          _timestampTickIntervalTimerSubscription?.Dispose();
        }

        _isDisposed = true;
      }
    }

    public void Dispose()
    {
      // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in der Methode "Dispose(bool disposing)" weiter oben ein.
      Dispose(true);
    }

    /// <summary>
    /// The selection is moved only when the list needs it: the first circuit is picked when nothing
    /// is selected, and a selected circuit that was removed is replaced by the first one, or by
    /// null when the list is empty.
    /// </summary>
    private void Circuits_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Es wird ein festzulegen, welcher der geladenen Kreise denn die CircuitView anzeigen soll,
      // falls es noch nicht einen zu einem bestimmten Element springt.
      if (SelectedCircuit == null && Circuits.Any())
      {
        // Outside a refresh run, adding the first circuit also marks the circuits as requested, so
        // they are not requested a second time.
        SelectedCircuit = Circuits.FirstOrDefault();

        // Die Kreise dürfen erst danach erneut geladen werden.
        if (!IsBusy)
          DidRequestCircuits = true;
      }
      else // Ein Kreis ist bereits bestimmt, es soll geprüft werden, ob er noch in der Liste enthalten ist.
      {
        if (SelectedCircuit != null && !Circuits.Contains(SelectedCircuit))
        {
          SelectedCircuit = Circuits.FirstOrDefault();
        }
      }
    }

    #region DataRefreshService

    private void DataRefreshService_SensorCountMismatchDetected(object sender, SensorCountMismatchEventArgs e)
    {
      // Forwards the service's flag, so the notice can be hidden again when the mismatch goes
      // away, unlike the refresh path, which always passes true.
      OnWantsToShowSensorCountDifferenceNotice(e.MismatchDetected);
    }

    #endregion // DataRefreshService

    #region /device present

    private void DataRefreshService_InvalidDataTimeReceived(object sender, byte time)
    {
      // The received byte is negated: a value of 5 gives a span of minus five seconds, and 0 gives
      // TimeSpan.Zero, which hides the label.
      InvalidDataTime = TimeSpan.FromSeconds(-time);
    }
    #endregion // /device present

    #region Timestamp

    private readonly IDisposable _timestampTickIntervalTimerSubscription;

    #region FlipTimeDisplayCommand

    private void FlipTimeDisplay(object parameter)
    {
      IsTimeDisplayFlipped = !IsTimeDisplayFlipped;
    }

    private bool CanFlipTimeDisplay(object parameter)
    {
      return true;
    }

    #endregion // FlipTimeDisplayCommand

    #region SetTimestampCommand

    /// <summary>
    /// Writes the PC's current time to the device, then reads it back so Timestamp reflects what
    /// the device holds. The catch keeps failures from escaping this async void handler; they are
    /// logged and shown in a dialog instead.
    /// </summary>
    private async void SetTimestamp(object parameter)
    {
      try
      {
        var request = new TimestampWriteRequest
        {
          Timestamp = DateTime.Now
        };
        await CommunicationService.SendRequestAsync(request);

        // Die Anzeige wieder optisch vereinfachen.
        IsTimeDisplayFlipped = false;

        await RefreshTimestampAsync();
      }
      catch (Exception ex)
      {
        this.Log(ex, LogLevel.Warning);

        await DialogService.ShowErrorAsync(message: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Error Messages.Set timestamp error.Detailled text", "exceptionMessage", ex.Message), title: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Error Messages.Set timestamp error.Title"), buttonText: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Error Messages.Set timestamp error.Text"));
      }
    }

    private bool CanSetTimestamp(object parameter)
    {
      // The button is enabled only while a connection exists.
      return CommunicationService.IsConnected;
    }

    #endregion /SetTimestampCommand

    #endregion // Timestamp

    public bool DidRequestCircuits
    {
      get => _didRequestCircuits;
      private set
      {
        if (_didRequestCircuits == value)
        {
          return;
        }

        _didRequestCircuits = value;
        // Set false at the start of each refresh and true once the circuits are shown.
        OnPropertyChanged("DidRequestCircuits");
      }
    }

    public ScrServiceDataWindowViewModel ScrServiceDataWindowViewModel
    {
      get => _scrServiceDataWindowViewModel;
      private set
      {
        if (object.Equals(_scrServiceDataWindowViewModel, value))
        {
          return;
        }

        _scrServiceDataWindowViewModel = value;
        OnPropertyChanged("ScrServiceDataWindowViewModel");
      }
    }

    public TimeSpan InvalidDataTime
    {
      get => _invalidDataTime;
      private set
      {
        if (TimeSpan.Equals(_invalidDataTime, value))
        {
          return;
        }

        _invalidDataTime = value;
        // ShowInvalidDataTimeLabel is derived from this value, so it is raised here as well.
        OnPropertyChanged("ShowInvalidDataTimeLabel");
        OnPropertyChanged("InvalidDataTime");
      }
    }

    public bool ShowInvalidDataTimeLabel => InvalidDataTime != TimeSpan.Zero;

    public DateTime? Timestamp
    {
      get => _timestamp;
      private set
      {
        if (Nullable.Equals(_timestamp, value))
        {
          return;
        }

        // The equality check runs outside the lock; only the write is guarded, matching the lock
        // held by the one-second step.
        lock (_timestampLock)
          _timestamp = value;
        // The display string and the button visibility are derived from Timestamp, so both are
        // raised with it.
        OnPropertyChanged("TimestampDisplayString");
        OnPropertyChanged("ShowTimeSetButton");
        OnPropertyChanged("Timestamp");
      }
    }

    public DateTime LocalTimestamp
    {
      get => _localTimestamp;
      private set
      {
        if (DateTime.Equals(_localTimestamp, value))
        {
          return;
        }

        _localTimestamp = value;
        // The local time changes every second, so the display string and the button visibility are
        // re-raised on each tick.
        OnPropertyChanged("TimestampDisplayString");
        OnPropertyChanged("ShowTimeSetButton");
        OnPropertyChanged("LocalTimestamp");
      }
    }

    /// <summary>
    /// Shows "---" for the device time while none is known; the local time is always shown.
    /// </summary>
    public string TimestampDisplayString => Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.TimestampDisplayString", "deviceTime", Timestamp == null ? "---" : Timestamp.Value.ToString(), "localTime", $"{LocalTimestamp}");

    /// <summary>
    /// Example: with device time 12:00:00 and local time 12:00:00.7 the difference is 0.7 seconds
    /// and the button stays hidden; at 12:00:01.2 it is 1.2 seconds and the button shows.
    /// </summary>
    public bool ShowTimeSetButton
    {
      get
      {
        if (!Timestamp.HasValue)
          return false;

        // LocalTimestamp carries sub-second parts from DateTime.Now, while the device time
        // advances in whole seconds, so the button shows only for a difference of a second or more.
        return Math.Abs((Timestamp.Value - LocalTimestamp).TotalSeconds) >= 1;
      }
    }

    public bool IsTimeDisplayFlipped
    {
      get => _isTimeDisplayFlipped;
      set
      {
        if (_isTimeDisplayFlipped == value)
        {
          return;
        }

        _isTimeDisplayFlipped = value;
        OnPropertyChanged("IsTimeDisplayFlipped");
      }
    }

    private readonly IDisposable _timestampRefreshIntervalSubscription;
    public CircuitViewModel SelectedCircuit
    {
      get => _selectedCircuit;
      // Deselects the previous circuit before storing and selecting the new one, so at most one
      // circuit view model has IsSelected set through this property.
      set
      {
        if (object.Equals(_selectedCircuit, value))
          return;

        if (value != SelectedCircuit)
        {
          if (SelectedCircuit != null)
            SelectedCircuit.IsSelected = false;

          _selectedCircuit = value;

          if (value != null)
          {
            // A failure while selecting is shown in a synchronous dialog, but the new value stays
            // stored and the change is still raised.
            try
            {
              value.IsSelected = true;
            }
            catch (Exception ex)
            {
              DialogService.ShowError(message: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Error Messages.Set selected circuit error.Detailled text", "exceptionMessage", ex.ToDetailledString()), title: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Error Messages.Set selected circuit error.Title"), buttonText: Tx.T("SRF.Diagnostic.WPF:ViewModels.MachineInfoViewModel.Error Messages.Set selected circuit error.Text"));
            }
          }

          OnPropertyChanged(nameof(SelectedCircuit));
        }
      }
    }

    public ICommand FlipTimeDisplayCommand { get; }

    public ICommand SetTimestampCommand { get; }

    private IDialogService DialogService { get; }

    private ICommunicationService CommunicationService { get; }

    /// <summary>
    /// Der <see cref="DataRefreshService"/> zum Aktualisieren der alle Sensorwerte.
    /// </summary>
    internal DataRefreshService DataRefreshService
    {
      get => _dataRefreshService;
      private set
      {
        if (object.Equals(_dataRefreshService, value))
          return;

        _dataRefreshService = value;
        OnPropertyChanged(nameof(DataRefreshService));
      }
    }

    #region Events

    /// <summary>
    /// Raised when the user picks the third answer of the sensor count dialog.
    /// </summary>
    public event EventHandler WantsToShowConfigurationWindow;

    protected void OnWantsToShowConfigurationWindow()
    {
      WantsToShowConfigurationWindow?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The argument says whether the notice should be shown; the refresh path always passes true.
    /// </summary>
    public event EventHandler<bool> WantsToShowSensorCountDifferenceNotice;

    protected void OnWantsToShowSensorCountDifferenceNotice(bool show)
    {
      WantsToShowSensorCountDifferenceNotice?.Invoke(this, show);
    }

    #endregion // Events

    private IUnityContainer DIContainer { get; }

    private bool _didRequestCircuits;

    private ScrServiceDataWindowViewModel _scrServiceDataWindowViewModel;

    private TimeSpan _invalidDataTime;

    private DateTime? _timestamp;

    /// <summary>
    /// Guards _timestamp between the one-second step and the setter, which run on different
    /// threads.
    /// </summary>
    private readonly object _timestampLock = new object();

    /// <summary>
    /// Starts at the construction time, so the display string has a local time before the first
    /// tick.
    /// </summary>
    private DateTime _localTimestamp = DateTime.Now;

    private bool _isTimeDisplayFlipped;

    private DataRefreshService _dataRefreshService;
  }
}
