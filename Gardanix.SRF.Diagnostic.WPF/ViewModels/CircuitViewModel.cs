namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Interfaces;
    using LiveCharts;
    using LiveCharts.Defaults;
    using Gardanix.SRF.Diagnostic.Models;
    using Gardanix.SRF.Diagnostic.Services;
    using Utilities;
    using Unclassified.TxLib;
    using Utilities.Services;

    /// <summary>
    /// Diese Klasse ist das ViewModel für einen Diagnosekreis.
    /// </summary>
    /// <seealso cref="BaseViewModel{Circuit, Circuit}"/>
    internal class CircuitViewModel : BaseViewModel<Circuit, Circuit>, ISelectable, ICanBeDisplayedAsTab
    {
        #region Locals

        private readonly ObservableCollection<SensorViewModel> _sensors = new ObservableCollection<SensorViewModel>();

        private SensorViewModel _selectedSensor;

        private bool _isSelected;

        private ChartValues<ObservablePoint> _supplyVoltageChartValues = new ChartValues<ObservablePoint>();

        private ChartValues<ObservablePoint> _temperatureChartValues = new ChartValues<ObservablePoint>();

        #endregion // Locals

        /// <summary>
        /// Erzeugt eine neue Instanz der <see cref="CircuitViewModel"/> Klasse.
        /// </summary>
        /// <param name="circuit">
        /// Der Diagnosekreis.
        /// </param>
        /// <param name="communicationService">
        /// Der Kommunikationsdienst.
        /// </param>
        /// <param name="dialogService">
        /// Der Dialog-Dienst.
        /// </param>
        public CircuitViewModel(Circuit circuit, ICommunicationService communicationService, IDialogService dialogService)
            : base(circuit)
        {
            if (circuit == null)
                throw new ArgumentNullException(nameof(circuit));
            // The services are checked before any subscription is made. A missing service then
            // fails construction before handlers are attached to the model.
            DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            CommunicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));

            // Behandle Änderungen des Modellobjektes.
            ModelObject.PropertyChanged += ModelObject_PropertyChanged;

            // Erzeuge eine Instanz von SensorViewModel für alle Sensoren, welche innerhalb des Modellobjektes vorhanden sind.
            foreach (var sensor in ModelObject.Sensors)
            {
                // Same setup as the Add branch of ModelObject_Sensors_CollectionChanged. A
                // sensor's view model, its PropertyChanged subscription and its two chart points
                // are always created together, and that handler removes them together.
                var sensorViewModel = new SensorViewModel(sensor, communicationService);
                sensorViewModel.PropertyChanged += SensorViewModel_PropertyChanged;
                _sensors.Add(sensorViewModel);
                // Data is read without a null check here. The Data handler above, however, treats
                // a null Data as 0.
                SupplyVoltageChartValues.Add(new ObservablePoint(sensor.ID, sensorViewModel.Data.SupplyVoltage));
                TemperatureChartValues.Add(new ObservablePoint(sensor.ID, sensorViewModel.Data.Temperature));
            }
            // Behandle Änderungen der Sensorenliste des Modellobjektes.
            ModelObject.Sensors.CollectionChanged += ModelObject_Sensors_CollectionChanged;

            // Ableiten der Sensorenliste von ViewModel-Objekten.
            Sensors = new ReadOnlyObservableCollection<SensorViewModel>(_sensors);

            // Initialisiere die Commands.
            RefreshCommand = new RelayCommand(Refresh, CanRefresh);
            RefreshSensorsCommand = new RelayCommand(RefreshSensors, CanRefreshSensors);
            EditCommand = new RelayCommand<Wrapper<EditCircuitViewModel>>(Edit, CanEdit);
            ClearSensorSelectionCommand = new RelayCommand(ClearSensorSelection, CanClearSensorSelection);
            ResetOpeningsCommand = new RelayCommand<SensorViewModel>(ResetOpenings, CanResetOpenings);
        }

        /// <summary>
        /// Asynchrone Aktualisierung des Diagnosekreises.
        /// </summary>
        /// <param name="progress">
        /// Der Fortschritt.
        /// </param>
        /// <returns>
        /// Der Workerprozess.
        /// </returns>
        public async Task RefreshCircuitAsync(IProgress<double> progress)
        {
            // Aktualisiere Diagnosekreis.
            await ModelObject.RefreshAsync(progress);
            // Busy and connection state feed the CanExecute checks. WPF would otherwise re-query
            // them only on its own input events, so buttons could stay disabled after the refresh
            // ends.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Asynchrone Aktualisierung der Sensoren.
        /// </summary>
        /// <param name="progress">
        /// Der Fortschritt.
        /// </param>
        /// <returns>
        /// Der Workerprozess.
        /// </returns>
        public async Task RefreshSensorsAsync(IProgress<double> progress)
        {
            // Aktualisiere Sensoren.
            await ModelObject.RefreshSensorsAsync(progress);
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Diese Methode wird aufgerufen, wenn sich die Eigenschaften des Modellobjektes ändern.
        /// </summary>
        /// <param name="sender">
        /// Der Absender.
        /// </param>
        /// <param name="e">
        /// Die EventArgs.
        /// </param>
        private void ModelObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Wenn der Name des Diagnosekreises gewechselt wurde.
            if (e.PropertyName == nameof(Circuit.Name))
            {
                OnPropertyChanged(nameof(Name)); // Lösen Sie ein PropertyChanged-Ereignis aus.
            }

            // Wenn die Info des Diagnosekreises gewechselt wurde.
            if (e.PropertyName == nameof(Circuit.Info))
            {
                OnPropertyChanged(nameof(Info)); // Lösen Sie ein PropertyChanged-Ereignis aus.
            }

            // Wenn der Maschinenname des Diagnosekreises gewechselt wurde.
            if (e.PropertyName == nameof(Circuit.MachineName))
            {
                OnPropertyChanged(nameof(MachineName)); // Lösen Sie ein PropertyChanged-Ereignis aus.
            }

            // Wenn die Maschinenposition des Diagnosekreises gewechselt wurde.
            if (e.PropertyName == nameof(Circuit.MachinePosition))
            {
                OnPropertyChanged(nameof(MachinePosition)); // Lösen Sie ein PropertyChanged-Ereignis aus.
            }
        }

        /// <summary>
        /// Diese Methode wird aufgerufen, wenn sich die Eigenschaften der Sensoren ändern.
        /// </summary>
        /// <param name="sender">
        /// Der Absender.
        /// </param>
        /// <param name="e">
        /// Die EventArgs.
        /// </param>
        private void SensorViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The chart points are looked up by their X value, the sensor ID, as the Remove branch
            // does, so they stay right after a Remove or when sensors arrive out of ID order. A
            // missing Data value is charted as 0.
            var sensorViewModel = (SensorViewModel)sender;
            // Wenn sich der Beschäftigt-Status eines Sensors geändert hat.
            if (e.PropertyName == nameof(SensorViewModel.IsBusy))
            {
                // A sensor's busy state is part of this circuit's IsBusy. Raising it here lets the
                // commands' CanExecute and the view follow it.
                OnPropertyChanged(nameof(IsBusy)); // Lösen Sie ein PropertyChanged-Ereignis aus.
                return;
            }

            // The return statements make the branches exclusive. Only a change of Data reaches the
            // chart update.
            if (e.PropertyName == nameof(SensorViewModel.IsOpen))
            {
                OnPropertyChanged(nameof(IsAnySensorOpen)); // Lösen Sie ein PropertyChanged-Ereignis aus.
                return;
            }

            // Wenn die Daten eines Sensors gewechselt wurden.
            if (e.PropertyName == nameof(SensorViewModel.Data))
            {
                // Den Spannungswert aktualisieren
                SupplyVoltageChartValues.Single(point => point.X == sensorViewModel.ID).Y = sensorViewModel.Data?.SupplyVoltage ?? 0;
                // Den Temperaturwert aktualisieren.
                TemperatureChartValues.Single(point => point.X == sensorViewModel.ID).Y = sensorViewModel.Data?.Temperature ?? 0;
            }
        }

        /// <summary>
        /// Diese Methode wird aufgerufen, wenn sich die Eigenschaft Sensors des Modellobjektes ändert.
        /// </summary>
        /// <param name="sender">
        /// Der Absender.
        /// </param>
        /// <param name="e">
        /// Die EventArgs.
        /// </param>
        private void ModelObject_Sensors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The model may raise CollectionChanged from a background thread during a refresh. The
            // sensor list and the chart values are bound to the view, so the handler re-enters
            // itself on the UI dispatcher and handles the change only there.
            if (!DispatcherHelper.UIDispatcher.CheckAccess())
            {
                // Invoke blocks the raising thread until the UI thread has processed the change.
                // The model therefore cannot raise the next change before this one has been
                // applied.
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    ModelObject_Sensors_CollectionChanged(sender, e);
                });
                return;
            }

            // Prüfe ob die Liste der Sensoren änderungen hinzugefügt, nicht vorhandene entfernt oder vollständig neu vorhanden sind.
            switch (e.Action)
            {
                // Neue Sensoren hinzugefügt.
                case NotifyCollectionChangedAction.Add:
                    // Each new sensor gets its chart points at X = sensor.ID.
                    foreach (Sensor sensor in e.NewItems)
                    {
                        // Neuen ViewModel-Sensor erzeugen.
                        var viewModelSensor = new SensorViewModel(sensor, CommunicationService);
                        viewModelSensor.PropertyChanged += SensorViewModel_PropertyChanged;
                        _sensors.Add(viewModelSensor);
                        SupplyVoltageChartValues.Add(new ObservablePoint(sensor.ID, viewModelSensor.Data.SupplyVoltage));
                        TemperatureChartValues.Add(new ObservablePoint(sensor.ID, viewModelSensor.Data.Temperature));
                    }
                    break;
                // Sensoren enfernt.
                case NotifyCollectionChangedAction.Remove:
                    foreach (Sensor sensor in e.OldItems)
                    {
                        // First throws if no view model has this ID. Single below throws if there
                        // is no chart point with this X value, or if there is more than one.
                        // Sensor IDs must therefore be unique and must match across the model, the
                        // view models and both chart series.
                        var viewModelSensor = Sensors.First(s => s.ID == sensor.ID);
                        // Unsubscribing keeps the removed view model from feeding changes into
                        // this circuit's IsBusy and chart values.
                        viewModelSensor.PropertyChanged -= SensorViewModel_PropertyChanged;

                        _sensors.Remove(viewModelSensor);
                        SupplyVoltageChartValues.Remove(SupplyVoltageChartValues.Single(point => point.X == sensor.ID));
                        TemperatureChartValues.Remove(TemperatureChartValues.Single(point => point.X == sensor.ID));

                    }
                    break;
                // Sensorenliste zurückgesetzt.
                case NotifyCollectionChangedAction.Reset:
                    // On Reset, e.OldItems is not filled. The handlers are therefore detached from
                    // every view model still held, before the list is cleared.
                    foreach (var sensor in _sensors)
                    {
                        sensor.PropertyChanged -= SensorViewModel_PropertyChanged;
                    }
                    _sensors.Clear();
                    SupplyVoltageChartValues.Clear();
                    TemperatureChartValues.Clear();
                    break;
                // Andere Aktionen sind nicht erlaubt.
                default:
                    // Only Add, Remove and Reset are handled. Move and Replace throw here, so any
                    // model change that raises them also needs a branch here.
                    throw new NotImplementedException();
            }
            // SensorCollection only exposes Sensors. It is raised here so that bindings which do
            // not watch the collection itself see the new content. IsAnySensorOpen may have
            // changed because open sensors were added or removed.
            OnPropertyChanged(nameof(SensorCollection));
            OnPropertyChanged(nameof(IsAnySensorOpen));
        }

        /// <summary>
        /// Diese Methode wird aufgerufen, wenn der Benutzer eine Aktion im EditCircuitViewModel-Dialogfenster auslöst.
        /// </summary>
        /// <param name="sender">
        /// Der Absender.
        /// </param>
        /// <param name="clickedOK">
        /// <c>true</c>, wenn der Benutzer OK geklickt hat.
        /// </param>
        private async void EditCircuitViewModel_ButtonClicked(object sender, bool clickedOK)
        {
            var viewModel = (EditCircuitViewModel)sender;
            // Only OK writes to the device. Cancel closes the window without committing.
            if (clickedOK)
            {
                // BeginTask makes IsBusy true, so Refresh, Edit and the reset command are disabled
                // while the commit runs. EndTask in finally releases this again even when writing
                // fails.
                BeginTask();
                try
                {
                    // Daten zum Diagnosegerät übertragen.
                    await viewModel.CommitAsync();
                    // Dialogfenster schließen.
                    viewModel.Close();
                }
                catch (AggregateException e)
                {
                    // An AggregateException is reported as a data write error. Any other exception
                    // is reported as a value write error. The dialog window stays open in both
                    // cases, because Close is only reached after a successful commit.
                    await DialogService.ShowErrorAsync(
                        Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Data write error.Detailled text", "exceptionMessage", e.ToDetailledString()),
                        Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Data write error.Title"),
                        Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Data write error.Text"));
                }
                catch (Exception e)
                {
                    await DialogService.ShowErrorAsync(
                        Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Value write error.Detailled text", "exceptionMessage", e.ToDetailledString()),
                        Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Value write error.Title"),
                        Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Value write error.Text"));
                }
                finally
                {
                    EndTask();
                }
            }
            else
            {
                // Dialogfenster schließen.
                viewModel.Close();
            }
        }

        /// <summary>
        /// Diese Methode wird aufgerufen, wenn EditCircuitViewModel die Änderungen committet hat.
        /// </summary>
        /// <param name="sender">
        /// Der Absender.
        /// </param>
        /// <param name="e">
        /// Die EventArgs.
        /// </param>
        private async void EditCircuitViewModel_CommittedChanges(object sender, EventArgs e)
        {
            // The outer try with finally ensures that EndTask runs even if showing the error
            // dialog itself throws.
            BeginTask();
            try
            {
                try
                {
                    // Daten vom Diagnosegerät aktualisieren.
                    await RefreshCircuitAsync(null);
                    // The sensors are refreshed one after another, never in parallel. The first
                    // failure stops the loop, and the remaining sensors are then not refreshed.
                    foreach (var sensorViewModel in Sensors)
                    {
                        await sensorViewModel.RefreshAsync();
                    }
                }
                catch (Exception ex)
                {
                    // This is an async void event handler, so the error dialog is marshalled onto
                    // the UI dispatcher before it is shown.
                    await DispatcherHelper.RunAsync(async () =>
                    {
                        await DialogService.ShowErrorAsync(
                            Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Value read error.Detailled text", "exceptionMessage", ex.ToDetailledString()),
                            Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Value read error.Title"),
                            Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Value read error.Text"));
                    });
                }
            }
            finally
            {
                EndTask();
            }
        }

        /// <summary>
        /// Diese Methode wird aufgerufen, wenn das Dialogfenster EditCircuitViewModel geschlossen wird.
        /// </summary>
        /// <param name="sender">
        /// Der Absender.
        /// </param>
        /// <param name="e">
        /// Die EventArgs.
        /// </param>
        private void EditCircuitViewModel_Closed(object sender, EventArgs e)
        {
            var viewModel = (EditCircuitViewModel)sender;
            // All three handlers attached in Edit are detached when the dialog closes. The dialog
            // then no longer refers back to this circuit.
            viewModel.ButtonClicked -= EditCircuitViewModel_ButtonClicked;
            viewModel.CommittedChanges -= EditCircuitViewModel_CommittedChanges;
            viewModel.Closed -= EditCircuitViewModel_Closed;
        }

        #region Command handling: Refresh

        /// <summary>
        /// Diese Methode aktualisiert den Diagnosekreis und seine Sensoren.
        /// </summary>
        /// <param name="parameter">
        /// Der Parameter.
        /// </param>
        private async void Refresh(object parameter)
        {
            BeginTask();
            try
            {
                // The circuit is refreshed before its sensors. If the circuit refresh throws, the
                // sensors are not refreshed.
                await RefreshCircuitAsync(null);
                await RefreshSensorsAsync(null);
            }
            catch (Exception e)
            {
                // The log message and the dialog number circuits from 1, while ID counts from 0.
                // For example, ID 0 is shown as circuit 1.
                this.Log(LogLevel.Error, $"Beim Aktualisieren von Diagnosekreis {ID + 1} ist ein Fehler aufgetreten.");
                this.Log(e, LogLevel.Error);

                await DialogService.ShowErrorAsync(
                    Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Refresh circuit error.Detailled text", "exceptionMessage", e.Message),
                    Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Refresh circuit error.Title"),
                    Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Refresh circuit error.Text", "id", $"{ID + 1}"));
            }
            finally
            {
                EndTask();
                // This re-evaluates the CanExecute checks once IsBusy has dropped back after
                // EndTask.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Diese Methode prüft, ob der Befehl auszuführen ist.
        /// </summary>
        /// <param name="parameter">
        /// Der Parameter.
        /// </param>
        /// <returns>
        /// <b>true</b> wenn der Befehl ausgeführt werden kann, andernfalls <b>false</b>.
        /// </returns>
        private bool CanRefresh(object parameter)
        {
            // Refreshing needs an open connection and nothing else may be running, either in this
            // circuit or in any of its sensors.
            return !IsBusy && CommunicationService.IsConnected;
        }

        #endregion // Command handling: Refresh

        #region Command handling: RefreshSensors

        /// <summary>
        /// Diese Methode aktualisiert die Sensoren des Diagnosekreises.
        /// </summary>
        /// <param name="parameter">
        /// Der Parameter.
        /// </param>
        private async void RefreshSensors(object parameter)
        {
            BeginTask();
            try
            {
                // The model refreshes its sensor list first. Each view model that is then present
                // refreshes its own data in turn.
                await RefreshSensorsAsync(null);
                foreach (var sensorViewModel in Sensors)
                {
                    await sensorViewModel.RefreshAsync();
                }
            }
            catch (Exception e)
            {
                this.Log(LogLevel.Error, $"Beim Aktualisieren der Sensoren von Diagnosekreis {ID + 1} ist ein Fehler aufgetreten.");
                this.Log(e, LogLevel.Error);

                await DialogService.ShowErrorAsync(
                    Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Refresh sensors of circuit error.Detailled text", "exceptionMessage", e.Message),
                    Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Refresh sensors of circuit error.Title"),
                    Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Refresh sensors of circuit error.Text", "id", $"{ID + 1}"));
            }
            finally
            {
                EndTask();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Diese Methode prüft, ob der Befehl Sensoren aktualisieren ausgeführt werden kann.
        /// </summary>
        /// <param name="parameter">
        /// Der Parameter.
        /// </param>
        /// <returns>
        /// <b>true</b> wenn der Befehl ausgeführt werden kann, andernfalls <b>false</b>.
        /// </returns>
        private bool CanRefreshSensors(object parameter)
        {
            return !IsBusy && CommunicationService.IsConnected;
        }

        #endregion // Command handling: RefreshSensors

        #region Command handling: Edit

        /// <summary>
        /// Diese Methode öffnet das Dialogfenster zum Bearbeiten des Diagnosekreises.
        /// </summary>
        /// <param name="parameter">
        /// Der Parameter.
        /// </param>
        private void Edit(Wrapper<EditCircuitViewModel> parameter)
        {
            // The dialog receives a delegate instead of a snapshot, so it always reads the current
            // connection state.
            var editCircuitViewModel = new EditCircuitViewModel(ModelObject, () => CommunicationService.IsConnected, DialogService);
            editCircuitViewModel.ButtonClicked += EditCircuitViewModel_ButtonClicked;
            editCircuitViewModel.CommittedChanges += EditCircuitViewModel_CommittedChanges;
            editCircuitViewModel.Closed += EditCircuitViewModel_Closed;
            // The optional wrapper hands the created dialog view model back to the caller of the
            // command.
            if (parameter != null)
                parameter.Value = editCircuitViewModel;
            DialogService.ShowWindow(editCircuitViewModel);
        }

        /// <summary>
        /// Diese Methode prüft, ob der Befehl Bearbeiten ausgeführt werden kann.
        /// </summary>
        /// <param name="parameter">
        /// Der Parameter.
        /// </param>
        /// <returns>
        /// <b>true</b> wenn der Befehl ausgeführt werden kann, andernfalls <b>false</b>.
        /// </returns>
        private bool CanEdit(Wrapper<EditCircuitViewModel> parameter)
        {
            return CommunicationService.IsConnected && !IsBusy;
        }

        #endregion // Command handling: Edit

        #region Command handling: ClearSensorSelection

        /// <summary>
        /// Diese Methode entfernt die Sensorenauswahl.
        /// </summary>
        /// <param name="parameter">
        /// Der Parameter.
        /// </param>
        private void ClearSensorSelection(object parameter)
        {
            SelectedSensor = null;
        }

        /// <summary>
        /// Diese Methode prüft, ob der Befehl Sensor-Auswahl entfernen ausgeführt werden kann.
        /// </summary>
        /// <param name="parameter">
        /// Der Parameter.
        /// </param>
        /// <returns>
        /// <b>true</b> wenn der Befehl ausgeführt werden kann, andernfalls <b>false</b>.
        /// </returns>
        private bool CanClearSensorSelection(object parameter)
        {
            return SelectedSensor != null;
        }

        #endregion // Command handling: ClearSensorSelection

        #region Command handling: ResetOpenings

        /// <summary>
        /// Diese Methode wird aufgerufen, wenn der Befehl Reset Counter ausgeführt wird.
        /// </summary>
        /// <param name="sensor">
        /// Der Sensor.
        /// </param>
        private async void ResetOpenings(SensorViewModel sensor)
        {
            BeginTask();
            try
            {
                // The reset runs only when the user picks the first answer, at index 0. Any other
                // answer leaves the counter unchanged.
                if (await DialogService.AskUserAsync(
                    Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Questions.Reset Counter.Text"),
                    new Dictionary<string, string>
                    {
                        [Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Questions.Reset Counter.Answers.Reset.Title")] = Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Questions.Reset Counter.Answers.Reset.Text"),
                        [Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Questions.Reset Counter.Answers.Cancel.Title")] = Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Questions.Reset Counter.Answers.Cancel.Text")
                    },
                    Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Questions.Reset Counter.Title"),
                    Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Questions.Reset Counter.Headline")) == 0)
                {
                    // If sensor is null, awaiting the null task throws a NullReferenceException.
                    // That exception is then handled by the catch below.
                    await sensor?.ResetOpeningCountAsync();
                }
            }
            catch (Exception e)
            {
                this.Log(e, LogLevel.Error);

                await DialogService.ShowErrorAsync(Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Error Messages.Counter reset error.Text"));
            }
            finally
            {
                EndTask();
            }
        }

        /// <summary>
        /// Diese Methode prüft, ob der Befehl Reset Counter ausgeführt werden kann.
        /// </summary>
        /// <param name="sensor">
        /// Der Sensor.
        /// </param>
        /// <returns>
        /// <b>true</b> wenn der Befehl ausgeführt werden kann, andernfalls <b>false</b>.
        /// </returns>
        private bool CanResetOpenings(SensorViewModel sensor)
        {
            // Resetting is offered only for a sensor whose counter is above 0, and only while
            // nothing is busy.
            return (sensor != null) && (sensor.Openings > 0) && !IsBusy;
        }

        #endregion // Command handling: ResetOpenings

        /// <summary>
        /// Ruft den Index des Diagnosekreises ab.
        /// </summary>
        public byte ID => ModelObject.ID;

        /// <summary>
        /// Ruft den Namen des Diagnosekreises ab oder legt diesen fest.
        /// </summary>
        public string Name
        {
            get
            {
                // Wenn kein Name angegeben wurde, gebe einen Standardnamen zurück, der auf dem Index des Diagnosekreises basiert.
                if (!String.IsNullOrWhiteSpace(ModelObject.Name))
                    return ModelObject.Name;
                else
                    return Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Default patterns.Name",
                        "circuitID", $"{(ID + 1)}");
            }
            // The comparison uses the getter, which may return the default text. Assigning exactly
            // that default text therefore does not write it into the model.
            set
            {
                // Wenn sich der Name geändert hat.
                if (Name != value)
                {
                    ModelObject.Name = value; // Aktualisiere das Modell-Objekt.
                    OnPropertyChanged(nameof(Name)); // Lösen Sie ein PropertyChanged-Ereignis aus.
                }
            }
        }

        /// <summary>
        /// Ruft die Info für den Diagnosekreis ab oder legt sie fest.
        /// </summary>
        public string Info
        {
            get
            {
                // Wenn keine Info angegeben wurde, gebe einen Standard-Info-Text zurück, der auf dem Index des Diagnosekreises basiert.
                if (!String.IsNullOrWhiteSpace(ModelObject.Info))
                    return ModelObject.Info;
                else
                    return Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Default patterns.Info",
                        "circuitID", $"{(ID + 1)}");
            }
            set
            {
                // Wenn sich der Text der Info geändert hat.
                if (Info != value)
                {
                    ModelObject.Info = value; // Aktualisiere das Modell-Objekt.
                    OnPropertyChanged(nameof(Info)); // Lösen Sie ein PropertyChanged-Ereignis aus.
                }
            }
        }

        /// <summary>
        /// Ruft den Maschinennamen ab oder legt diesen fest, der diesem Diagnosekreis zugeordnet werden kann.
        /// </summary>
        public string MachineName
        {
            get
            {
                // Wenn kein Maschinenname angegeben wurde, gebe einen Standard-Maschinennamen zurück, der auf dem Index des Diagnosekreises basiert.
                if (!String.IsNullOrWhiteSpace(ModelObject.MachineName))
                    return ModelObject.MachineName;
                else
                    return Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Default patterns.Machine name",
                        "circuitID", $"{(ID + 1)}");
            }
            set
            {
                // Wenn der Maschinenname geändert hat.
                if (MachineName != value)
                {
                    ModelObject.MachineName = value; // Aktualisiere das Modell-Objekt.
                    OnPropertyChanged(nameof(MachineName)); // Lösen Sie ein PropertyChanged-Ereignis aus.
                }
            }
        }

        /// <summary>
        /// Ruft die Maschinenposition ab oder legt diese fest, die diesem Diagnosekreis zugeordnet werden kann.
        /// </summary>
        public string MachinePosition
        {
            get
            {
                // Wenn keine Maschinenposition angegeben wurde, gebe eine Standard-Maschinenposition zurück, die auf dem Index des Diagnosekreises basiert.
                if (!String.IsNullOrWhiteSpace(ModelObject.MachinePosition))
                    return ModelObject.MachinePosition;
                else
                    return Tx.T("SRF.Diagnostic.WPF:ViewModels.CircuitViewModel.Default patterns.Machine position",
                        "circuitID", $"{(ID + 1)}");
            }
            set
            {
                // Wenn der Maschinenposition geändert hat.
                if (MachinePosition != value)
                {
                    ModelObject.MachinePosition = value; // Aktualisiere das Modell-Objekt.
                    OnPropertyChanged(nameof(MachinePosition)); // Lösen Sie ein PropertyChanged-Ereignis aus.
                }
            }
        }

        /// <summary>
        /// Ruft eine schreibgeschützte Sammlung von Sensoren ab, die mit diesem Diagnosekreis verbunden sind.
        /// </summary>
        public ReadOnlyObservableCollection<SensorViewModel> Sensors { get; }

        /// <summary>
        /// Ruft eine schreibgeschützte Sammlung von Sensoren ab, die mit diesem Diagnosekreis verbunden sind.
        /// </summary>
        public IEnumerable<SensorViewModel> SensorCollection => Sensors;

        /// <summary>
        /// Ruft den ausgewählten Sensor ab oder legt diesen fest.
        /// </summary>
        public SensorViewModel SelectedSensor
        {
            get
            {
                return _selectedSensor;
            }
            set
            {
                // Selecting the sensor that is already selected does nothing and raises no event.
                if (object.Equals(_selectedSensor, value))
                    return;

                if (value != SelectedSensor)
                {
                    // The previous sensor is deselected first, so at most one sensor has
                    // IsSelected set at any time.
                    if (SelectedSensor != null)
                    {
                        SelectedSensor.IsSelected = false;
                    }
                    if (value != null)
                    {
                        // A sensor that has not finished loading, or that failed to load, cannot
                        // be selected. The attempt clears the selection instead, and still raises
                        // the change.
                        if (value.HasLoadingError || !value.IsLoaded)
                        {
                            value = null;
                        }
                    }
                    _selectedSensor = value;
                    if (value != null)
                    {
                        value.IsSelected = true;
                    }
                    OnPropertyChanged(nameof(SelectedSensor));
                }
            }
        }

        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob ein Sensor des Diagnosekreises geöffnet ist.
        /// </summary>
        public bool IsAnySensorOpen => Sensors.Any(sensor => sensor.IsOpen);

        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob auf den Diagnosekreis gewartet wird oder nicht.
        /// </summary>
        public new bool IsBusy => base.IsBusy || Sensors.Any(sensor => sensor.IsBusy);

        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob Sie den Kreis ausgewählt haben oder nicht.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Ruft den Formatierer für die beschriftete X-Achse ab.
        /// </summary>
        public Func<double, string> XAxisLabelFormatter => value =>
        {
            // Labels are shown only at whole-number X values that match a sensor ID, and they
            // count from 1. For example, X = 0 is labelled "1", and 0.5 or an unknown ID is
            // labelled with an empty string.
            if (value.IsWholeNumber())
            {
                var sensor = Sensors.FirstOrDefault(s => s.ID == value);
                if (sensor != null)
                {
                    return $"{value + 1}";
                }
            }

            return String.Empty;
        };

        /// <summary>
        /// Gets or sets the chart values for supply voltage.
        /// </summary>
        public ChartValues<ObservablePoint> SupplyVoltageChartValues
        {
            get
            {
                return _supplyVoltageChartValues;
            }
            set
            {
                // Replacing the whole series only notifies the chart. Sensor handlers write into
                // whatever series is set at the time of the event.
                if (object.Equals(_supplyVoltageChartValues, value))
                    return;

                _supplyVoltageChartValues = value;
                OnPropertyChanged(nameof(SupplyVoltageChartValues));
            }
        }

        /// <summary>
        /// Ruft den Formatierer für die beschriftete Y-Achse der Versorgungsspannung ab.
        /// </summary>
        public Func<double, string> SupplyVoltageYAxisLabelFormatter => value => $"{value:N1} V";

        /// <summary>
        /// Gets or sets the chart values for temperature.
        /// </summary>
        public ChartValues<ObservablePoint> TemperatureChartValues
        {
            get
            {
                return _temperatureChartValues;
            }
            set
            {
                if (object.Equals(_temperatureChartValues, value))
                    return;

                _temperatureChartValues = value;
                OnPropertyChanged(nameof(TemperatureChartValues));
            }
        }

        /// <summary>
        /// Ruft den Formatierer für die beschriftete Y-Achse der Temperatur ab.
        /// </summary>
        public Func<double, string> TemperatureYAxisLabelFormatter => value => $"{value:N1}°C";

        #region Commands

        /// <summary>
        /// Ruft den Befehl ab, der es dem Benutzer ermöglicht, Informationen über den Diagnosekreis zu aktualisieren.
        /// </summary>
        public ICommand RefreshCommand { get; }

        /// <summary>
        /// Ruft den Befehl ab, der es dem Benutzer ermöglicht, die Informationen der Sensoren zu aktualisieren.
        /// </summary>
        public ICommand RefreshSensorsCommand { get; }

        /// <summary>
        /// Ruft den Befehl ab, der es dem Benutzer ermöglicht, Informationen zum Diagnosekreis zu bearbeiten.
        /// </summary>
        public ICommand EditCommand { get; }

        /// <summary>
        /// Ruft den Befehl ab, der es dem Benutzer ermöglicht die Auswahl des ausgewählten Sensors aufzuheben.
        /// </summary>
        public ICommand ClearSensorSelectionCommand { get; }

        /// <summary>
        /// Ruft den Befehl ab, der es dem Benutzer ermöglicht, die Öffnungswerte eines Sensors zurückzusetzen.
        /// </summary>
        public ICommand ResetOpeningsCommand { get; }

        #endregion // Commands

        /// <summary>
        /// Ruft den Dialog-Dienst ab.
        /// </summary>
        protected IDialogService DialogService { get; }

        /// <summary>
        /// Ruft den Kommunikationsdienst ab.
        /// </summary>
        private ICommunicationService CommunicationService { get; }
    }
}
