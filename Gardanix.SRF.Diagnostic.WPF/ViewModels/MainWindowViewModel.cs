/*
 * Connects the communication service's connection state to the machine info view model, and keeps
 * a tab list and the secondary windows in step with both. A real change of IsConnected is queued
 * onto the UI thread. Connecting loads the circuits and the device time while a progress bar is
 * shown. Disconnecting stops the data refresh, clears the circuits and re-reads the time.
 * Afterwards the tabs are rebuilt and command states are queried again. The selected tab and the
 * machine's selected circuit follow each other in both directions. The configuration, teach-in and
 * error windows each exist at most once, because their view model is held until it raises Closed.
 * Dispose detaches from the communication service and disposes the machine info view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardanix.SRF.Diagnostic.Models.SavedState;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.Utilities;
using Gardanix.Utilities.Services;
using Unclassified.TxLib;
using Unity;
using Unity.Resolution;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	/// <summary>
	/// View model of the main window: the connection bar, the language, the device clock, one tab
	/// per circuit plus the SCR service tab, and the commands that open the other windows.
	/// Connecting loads the circuits and the device time; disconnecting clears them.
	/// </summary>
	internal class MainWindowViewModel : BaseViewModel, IDisposable
	{
		/// <summary>
		/// Holds whatever item of Tabs is selected: a CircuitViewModel, the SCR service view model,
		/// or null.
		/// </summary>
		private object selectedTab;

		private bool isSensorCountDifferenceNoticeVisible;

		/// <summary>
		/// The connection state last acted on; it starts false, so a first notice that the device
		/// is disconnected does nothing.
		/// </summary>
		private bool wasConnected;

		/// <summary>
		/// These three fields are non-null exactly while their window is open; each window's Closed
		/// handler sets its field back to null.
		/// </summary>
		private ConfigurationWindowViewModel configurationWindowViewModel;

		private TeachDataWindowViewModel teachDataWindowViewModel;

		private ErrorDataWindowViewModel errorDataWindowViewModel;

		public MainWindowViewModel(IUnityContainer container, ICommunicationService communicationService, IDialogService dialogService, SerializationService serializationService,
									ConnectionViewModel connectionViewModel, LanguageSelectionViewModel languageSelectionViewModel, MachineInfoViewModel machineInfoViewModel)
		{
			this.DIContainer = container ?? throw new ArgumentNullException(nameof(container));
			this.CommunicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
			this.DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
			this.SerializationService = serializationService ?? throw new ArgumentNullException(nameof(serializationService));
			this.ConnectionViewModel = connectionViewModel ?? throw new ArgumentNullException(nameof(connectionViewModel));
			this.LanguageSelectionViewModel = languageSelectionViewModel ?? throw new ArgumentNullException(nameof(languageSelectionViewModel));
			this.MachineInfoViewModel = machineInfoViewModel ?? throw new ArgumentNullException(nameof(machineInfoViewModel));

			this.Title = Tx.T("SRF.Diagnostic.WPF:ViewModels.MainWindowViewModel.Title");
			// The window title follows the language whenever the Tx dictionary changes.
			Tx.DictionaryChanged += (sender, e) =>
			{
				this.Title = Tx.T("SRF.Diagnostic.WPF:ViewModels.MainWindowViewModel.Title");
			};

			// IsConnected notices are handed to the UI thread in
			// CommunicationService_PropertyChanged.
			this.CommunicationService.PropertyChanged += this.CommunicationService_PropertyChanged;
			// Any change to the circuits rebuilds the tabs, including the Clear done on
			// disconnect.
			this.MachineInfoViewModel.Circuits.CollectionChanged += (sender, e) => this.UpdateTabs();
			this.MachineInfoViewModel.PropertyChanged += this.MachineInfoViewModel_PropertyChanged;
			this.MachineInfoViewModel.WantsToShowConfigurationWindow += (sender, e) => this.ShowConfigurationWindow();
			// The flag is set on the UI thread because the event may be raised on another thread.
			this.MachineInfoViewModel.WantsToShowSensorCountDifferenceNotice += (sender, show) => DispatcherHelper.CheckBeginInvokeOnUI(() => this.IsSensorCountDifferenceNoticeVisible = show);

			// Windows that talk to the device need a connection and an idle machine info view
			// model; the licence window is always available.
			this.ShowConfigurationWindowCommand = new RelayCommand(parameter => this.ShowConfigurationWindow(), this.IsConnectedAndIdle);
			this.ShowTeachDataWindowCommand = new RelayCommand(parameter => this.ShowTeachDataWindow(), this.IsConnectedAndIdle);
			this.ShowErrorDataWindowCommand = new RelayCommand(parameter => this.ShowErrorDataWindow(), this.IsConnectedAndIdle);
			// Loading and saving texts also need at least one loaded circuit.
			this.ShowLoadTextsWindowCommand = new RelayCommand(parameter => this.ShowLoadTextsWindow(), this.HasCircuitsAndIsIdle);
			this.ShowLicenseInfoWindowCommand = new RelayCommand(parameter => this.DialogService.ShowWindow(this.DIContainer.Resolve<LicenseInfoWindowViewModel>()), parameter => true);
			this.SaveTextsCommand = new RelayCommand(parameter => this.SaveTexts(), this.HasCircuitsAndIsIdle);
		}

		public ConnectionViewModel ConnectionViewModel { get; }

		public LanguageSelectionViewModel LanguageSelectionViewModel { get; }

		public MachineInfoViewModel MachineInfoViewModel { get; }

		/// <summary>
		/// Gets the tabs: the circuits, then the SCR service tab when the device has one. Empty
		/// while disconnected.
		/// </summary>
		public ObservableCollection<object> Tabs { get; } = new ObservableCollection<object>();

		/// <summary>
		/// Gets or sets the selected tab; selecting a circuit's tab selects that circuit.
		/// </summary>
		public object SelectedTab
		{
			get { return this.selectedTab; }
			set
			{
				// SetProperty returns false for the same value, which ends the echo when
				// MachineInfoViewModel_PropertyChanged sets this property back; an SCR service tab
				// leaves SelectedCircuit unchanged.
				if (this.SetProperty(ref this.selectedTab, value) && value is CircuitViewModel circuit)
				{
					this.MachineInfoViewModel.SelectedCircuit = circuit;
				}
			}
		}

		/// <summary>
		/// Gets the progress of loading the circuits, in percent.
		/// </summary>
		public ProgressViewModel LoadProgress { get; } = new ProgressViewModel();

		/// <summary>
		/// Gets whether the notice is shown that a circuit has another number of sensors than
		/// configured.
		/// </summary>
		public bool IsSensorCountDifferenceNoticeVisible
		{
			get { return this.isSensorCountDifferenceNoticeVisible; }
			private set { this.SetProperty(ref this.isSensorCountDifferenceNoticeVisible, value); }
		}

		public ICommand ShowConfigurationWindowCommand { get; }

		public ICommand ShowTeachDataWindowCommand { get; }

		public ICommand ShowErrorDataWindowCommand { get; }

		public ICommand ShowLoadTextsWindowCommand { get; }

		public ICommand ShowLicenseInfoWindowCommand { get; }

		public ICommand SaveTextsCommand { get; }

		/// <summary>
		/// Builds the saved state of the circuits' and their sensors' texts as the device holds
		/// them, without the default texts shown for empty ones.
		/// </summary>
		public static SavedState CreateSavedState(IEnumerable<CircuitViewModel> circuits)
		{
			// The IDs and the order of circuits and sensors are taken over as given.
			return new SavedState
			{
				Circuits = circuits.Select(circuit => new Circuit
				{
					ID = circuit.ID,
					Name = circuit.ModelObject.Name,
					Info = circuit.ModelObject.Info,
					MachineName = circuit.ModelObject.MachineName,
					MachinePosition = circuit.ModelObject.MachinePosition,
					Sensors = circuit.Sensors.Select(sensor => new Sensor
					{
						ID = sensor.ID,
						Name = sensor.ModelObject.Name,
						Position = sensor.ModelObject.Position,
					}).ToArray(),
				}).ToArray(),
			};
		}

		/// <summary>
		/// Writes the texts of the loaded circuits to <paramref name="stream"/> in the format that
		/// the load texts window reads.
		/// </summary>
		public Task SaveTextsAsync(Stream stream)
		{
			return this.SerializationService.SerializeAsync(CreateSavedState(this.MachineInfoViewModel.Circuits), stream);
		}

		private async void SaveTexts()
		{
			try
			{
				// The filter pairs the translated description with *.srf; a cancelled dialog
				// yields null or blank, and the method then returns without a message.
				var filepath = await this.DialogService.ShowSaveFileDialogAsync(null, null, Tx.T("SRF.Diagnostic.WPF:ViewModels.MainWindowViewModel.SaveTexts.File description") + "|*.srf", null);
				if (string.IsNullOrWhiteSpace(filepath))
				{
					return;
				}

				// FileMode.Create overwrites an existing file of the same name.
				using (var stream = new FileStream(filepath, FileMode.Create))
				{
					await this.SaveTextsAsync(stream);
				}

				// The success message is shown only after the stream has been closed.
				await this.DialogService.ShowInfoAsync(Tx.T("SRF.Diagnostic.WPF:ViewModels.MainWindowViewModel.SaveTexts.Success Message.Text"), Tx.T("SRF.Diagnostic.WPF:ViewModels.MainWindowViewModel.SaveTexts.Success Message.Title"));
			}
			catch (Exception ex)
			{
				// Failures of the dialog, the file or the serialization are logged and shown here;
				// the method is async void, so nothing may escape it.
				this.Log(ex);
				await this.DialogService.ShowErrorAsync(ex.ToDetailledString(), Tx.T("SRF.Diagnostic.WPF:ViewModels.MainWindowViewModel.SaveTexts.Error Message.Title"), Tx.T("SRF.Diagnostic.WPF:ViewModels.MainWindowViewModel.SaveTexts.Error Message.Text"));
			}
		}

		/// <summary>
		/// Opens the configuration window, or brings it to the front when it is open.
		/// </summary>
		private void ShowConfigurationWindow()
		{
			// If the window is already open, it is brought to the front instead of a second one
			// being opened.
			if (this.configurationWindowViewModel != null)
			{
				this.configurationWindowViewModel.Focus();
				return;
			}

			var viewModel = this.DIContainer.Resolve<ConfigurationWindowViewModel>();
			// The Closed handler is attached before the window is shown, so the field is reset
			// however the window closes.
			viewModel.Closed += (sender, e) => this.configurationWindowViewModel = null;
			this.configurationWindowViewModel = viewModel;
			this.DialogService.ShowWindow(viewModel);
		}

		private void ShowTeachDataWindow()
		{
			if (this.teachDataWindowViewModel != null)
			{
				this.teachDataWindowViewModel.Focus();
				return;
			}

			var viewModel = this.DIContainer.Resolve<TeachDataWindowViewModel>();
			viewModel.Closed += (sender, e) => this.teachDataWindowViewModel = null;
			this.teachDataWindowViewModel = viewModel;
			this.DialogService.ShowWindow(viewModel);
		}

		private void ShowErrorDataWindow()
		{
			if (this.errorDataWindowViewModel != null)
			{
				this.errorDataWindowViewModel.Focus();
				return;
			}

			var viewModel = this.DIContainer.Resolve<ErrorDataWindowViewModel>();
			viewModel.Closed += (sender, e) => this.errorDataWindowViewModel = null;
			this.errorDataWindowViewModel = viewModel;
			this.DialogService.ShowWindow(viewModel);
		}

		private void ShowLoadTextsWindow()
		{
			// ToArray takes a snapshot, so later changes to Circuits do not reach the window;
			// Unity passes it to the constructor parameter named circuits.
			IEnumerable<CircuitViewModel> circuits = this.MachineInfoViewModel.Circuits.ToArray();
			this.DialogService.ShowWindow(this.DIContainer.Resolve<LoadTextsWindowViewModel>(new ParameterOverride("circuits", circuits)));
		}

		private bool IsConnectedAndIdle(object parameter)
		{
			// MachineInfoViewModel.IsBusy blocks these commands, for example while circuits are
			// being loaded.
			return this.CommunicationService.IsConnected && !this.MachineInfoViewModel.IsBusy;
		}

		private bool HasCircuitsAndIsIdle(object parameter)
		{
			return this.IsConnectedAndIdle(parameter) && this.MachineInfoViewModel.Circuits.Any();
		}

		private void CommunicationService_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ICommunicationService.IsConnected))
			{
				DispatcherHelper.CheckBeginInvokeOnUI(this.OnConnectionChanged);
			}
		}

		/// <summary>
		/// Loads the circuits and the device time after connecting, clears them after
		/// disconnecting. A failed connect also raises IsConnected, so only a real change counts.
		/// </summary>
		private async void OnConnectionChanged()
		{
			bool isConnected = this.CommunicationService.IsConnected;
			// Example: a failed connect raises IsConnected with false while wasConnected is
			// already false, so nothing is done.
			if (isConnected == this.wasConnected)
			{
				return;
			}

			// Set before the first await, so a further change during loading is compared against
			// the new state.
			this.wasConnected = isConnected;
			try
			{
				if (isConnected)
				{
					this.LoadProgress.Text = Tx.T("SRF.Diagnostic.WPF:ViewModels.MainWindowViewModel.Progress.Text");
					this.LoadProgress.Progress = 0;
					this.LoadProgress.IsVisible = true;
					try
					{
						// The service reports 0 to 1 and the progress bar expects percent; for
						// example, 0.25 becomes 25.
						await this.MachineInfoViewModel.RefreshCircuitsAsync(new Progress<double>(value => this.LoadProgress.Progress = value * 100));
						await this.MachineInfoViewModel.RefreshTimestampAsync();
					}
					finally
					{
						// The progress bar is hidden even when loading fails; the exception then
						// reaches the outer catch.
						this.LoadProgress.IsVisible = false;
					}
				}
				else
				{
					// DataRefreshService may be null, for example when no load has run.
					this.MachineInfoViewModel.DataRefreshService?.Stop();
					this.MachineInfoViewModel.Circuits.Clear();
					this.IsSensorCountDifferenceNoticeVisible = false;
					// Without a connection the read fails at once, which clears the device time.
					await this.MachineInfoViewModel.RefreshTimestampAsync();
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged; the tabs are still rebuilt from whatever circuits are
				// present.
				this.Log(ex);
			}

			this.UpdateTabs();
			// Command states depend on IsConnected and on the circuits, so they are queried again
			// after each change.
			CommandManager.InvalidateRequerySuggested();
		}

		private void MachineInfoViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(MachineInfoViewModel.ScrServiceDataWindowViewModel))
			{
				// The SCR service tab is added or removed when that view model appears or goes
				// away.
				DispatcherHelper.CheckBeginInvokeOnUI(this.UpdateTabs);
			}
			else if (e.PropertyName == nameof(MachineInfoViewModel.SelectedCircuit) && this.MachineInfoViewModel.SelectedCircuit != null)
			{
				// The machine's choice of circuit moves the tab selection; a null selection leaves
				// the current tab in place.
				this.SelectedTab = this.MachineInfoViewModel.SelectedCircuit;
			}
		}

		/// <summary>
		/// Rebuilds the tabs and keeps the selected one when it is still there.
		/// </summary>
		private void UpdateTabs()
		{
			// Taken before the list is cleared, so the same tab can be selected again afterwards.
			object previousTab = this.SelectedTab;

			this.Tabs.Clear();
			// While disconnected the tabs stay empty, even if Circuits still holds items.
			if (this.CommunicationService.IsConnected)
			{
				foreach (var circuit in this.MachineInfoViewModel.Circuits)
				{
					this.Tabs.Add(circuit);
				}

				if (this.MachineInfoViewModel.ScrServiceDataWindowViewModel != null)
				{
					this.Tabs.Add(this.MachineInfoViewModel.ScrServiceDataWindowViewModel);
				}
			}

			// Order of choice: the previous tab if it is still present, then the machine's
			// selected circuit, then the first tab, then null for an empty list. For example, when
			// the SCR tab is gone, SelectedCircuit is chosen.
			this.SelectedTab = this.Tabs.Contains(previousTab) ? previousTab : this.MachineInfoViewModel.SelectedCircuit ?? this.Tabs.FirstOrDefault();
		}

		public void Dispose()
		{
			this.CommunicationService.PropertyChanged -= this.CommunicationService_PropertyChanged;
			// The machine info view model is disposed here, so this view model is its owner.
			this.MachineInfoViewModel.Dispose();
		}

		protected IUnityContainer DIContainer { get; }

		protected ICommunicationService CommunicationService { get; }

		protected IDialogService DialogService { get; }

		protected SerializationService SerializationService { get; }
	}
}
