/*
 * Loads a device configuration for an editing window and writes changed circuit lengths back to
 * the device. When the view loads, the configuration is read first. Its circuit lengths become an
 * editable list of per-circuit view models, and service data is read only when the configured
 * device satisfies IsScrDi(). OK writes the edited lengths only if they differ from the loaded
 * ones, then reads the configuration again to confirm the write. IsBusy is set around both the
 * load and the write, and both command predicates reject while it is set. Focus, close and closed
 * are signalled to the view through events.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Models;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces;
using Gardanix.Utilities;
using Gardanix.Utilities.Services;
using static Unclassified.TxLib.Tx;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	internal class ConfigurationWindowViewModel : BaseViewModel, ICanBeFocussed, ICanCloseViews,
		IWantToBeNotifiedWhenMyViewHasBeenLoaded, IWantToBeNotifiedWhenMyViewHasBeenClosed
	{
		private Configuration configuration;
		private ScrServiceDataViewModel scrServiceData;

		public ConfigurationWindowViewModel(ConfigurationService configurationService,
												ScrServiceDataService scrServiceDataService,
												ISimpleDialogService dialogService)
		{
			this.ConfigurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
			this.ScrServiceDataService = scrServiceDataService ?? throw new ArgumentNullException(nameof(scrServiceDataService));
			this.DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

			this.OKCommand = new RelayCommand(this.OK, this.CanOK);
			this.CancelCommand = new RelayCommand(this.Cancel, this.CanCancel);
		}


		// IWantToBeNotifiedWhenMyViewHasBeenLoaded
		async void IWantToBeNotifiedWhenMyViewHasBeenLoaded.ViewLoaded()
		{
			// ReadDataAsync catches read failures and reports them itself, because an exception
			// escaping this async void handler could not be awaited by its caller.
			await this.ReadDataAsync();
		}

		// IWantToBeNotifiedWhenMyViewHasBeenClosed
		void IWantToBeNotifiedWhenMyViewHasBeenClosed.ViewClosed()
		{
			this.OnClosed();
		}

		// ICanBeFocussed
		public void Focus()
		{
			this.OnFocusRequested();
		}

		// ICanCloseViews
		public void Close()
		{
			this.OnCloseRequested();
		}

		protected async Task ReadDataAsync()
		{
			this.IsBusy = true;
			try
			{
				// The order matters: ReadScrDiInfoAsync decides from the Configuration set here,
				// and a failure here rethrows and skips the second read.
				await this.ReadConfigurationAsync();
				await this.ReadScrDiInfoAsync();
			}
			catch (Exception ex)
			{
				this.Log(ex);
				// Failures from either read end up in this single dialog.
				await this.DialogService.ShowErrorAsync(T("SRF.Diagnostic.WPF:ViewModels.ConfigurationWindowViewModel.Error Messages.Configuration read error.Detailled Text", "exceptionMessage", ex.ToDetailledString()),
															T("SRF.Diagnostic.WPF:ViewModels.ConfigurationWindowViewModel.Error Messages.Configuration read error.Title"),
															T("SRF.Diagnostic.WPF:ViewModels.ConfigurationWindowViewModel.Error Messages.Configuration read error.Text"));
			}
			finally
			{
				this.IsBusy = false;
			}
		}

		protected async Task ReadConfigurationAsync()
		{
			try
			{
				Configuration configuration = await this.ConfigurationService.GetConfigurationAsync();
				this.Configuration = configuration;
				// The list is cleared first so that a repeated read does not append duplicates.
				this.CircuitLengths.Clear();
				// Skip(i).Any() tests whether index i exists. For example, lengths [3, 5] produce
				// circuit 0 with length 3 and circuit 1 with length 5.
				for (int i = 0; configuration.CircuitLengths.Skip(i).Any(); i++)
				{
					this.CircuitLengths.Add(new CircuitLengthViewModel()
					{
						CircuitID = i,
						Length = configuration.CircuitLengths.ElementAt(i)
					});
				}
			}
			catch (Exception ex)
			{
				this.Log(ex);
				// A null configuration makes CanOK false and IsConfigurationNull true. The rethrow
				// lets ReadDataAsync show the error.
				this.Configuration = null;
				throw;
			}
		}

		protected async Task ReadScrDiInfoAsync()
		{
			// With no configuration, `!null` is null and `?? true` yields true, so the service
			// data is cleared just as for a non-ScrDi device.
			if (!this.Configuration?.Device.IsScrDi() ?? true)
			{
				this.ScrServiceData = null;
			}
			else
			{
				try
				{
					var scrServiceData = await this.ScrServiceDataService.GetServiceDataAsync();
					this.ScrServiceData = new ScrServiceDataViewModel(scrServiceData);
				}
				catch (Exception ex)
				{
					this.Log(ex);
					this.ScrServiceData = null;
					// The configuration stays loaded. Rethrowing only routes the failure to the
					// shared read error dialog.
					throw;
				}
			}
		}

		private async void OK(object parameter)
		{
			// The lengths are compared element by element and in order with the loaded ones. If
			// nothing changed, the window closes without writing or showing a dialog.
			byte[] newLengths = this.CircuitLengths.Select(circuitLength => circuitLength.Length).ToArray();
			if (this.Configuration.CircuitLengths.SequenceEqual(newLengths))
			{
				this.Close();
				return;
			}

			this.IsBusy = true;
			try
			{
				await this.ConfigurationService.WriteCircuitLengthsAsync(newLengths);
				// Reading back confirms that the device stored exactly these lengths. A mismatch
				// is thrown so it reaches the same write error dialog, and the window stays open.
				var configuration = await this.ConfigurationService.GetConfigurationAsync();
				if (!configuration.CircuitLengths.SequenceEqual(newLengths))
				{
					throw new Exception(T("SRF.Diagnostic.WPF:ViewModels.ConfigurationWindowViewModel.Error Messages.Incorrect write error.Text"));
				}

				await this.DialogService.ShowInfoAsync(T("SRF.Diagnostic.WPF:ViewModels.ConfigurationWindowViewModel.Info Messages.Configuration write success.Detailled Text"),
															T("SRF.Diagnostic.WPF:ViewModels.ConfigurationWindowViewModel.Info Messages.Configuration write success.Title"),
															T("SRF.Diagnostic.WPF:ViewModels.ConfigurationWindowViewModel.Info Messages.Configuration write success.Text"));
				this.Close();
			}
			catch (Exception ex)
			{
				this.Log(ex);
				await this.DialogService.ShowErrorAsync(T("SRF.Diagnostic.WPF:ViewModels.ConfigurationWindowViewModel.Error Messages.Write error.Detailled Text", "exceptionMessage", ex.ToDetailledString()),
															T("SRF.Diagnostic.WPF:ViewModels.ConfigurationWindowViewModel.Error Messages.Write error.Title"),
															T("SRF.Diagnostic.WPF:ViewModels.ConfigurationWindowViewModel.Error Messages.Write error.Text"));
			}
			finally
			{
				this.IsBusy = false;
			}
		}

		/// <summary>
		/// Configuration must be non-null because OK dereferences it without a check.
		/// </summary>
		private bool CanOK(object parameter)
		{
			return !this.IsBusy
					&& this.Configuration != null;
		}

		private void Cancel(object parameter)
		{
			this.Close();
		}

		private bool CanCancel(object parameter)
		{
			return !this.IsBusy;
		}

		public Configuration Configuration
		{
			get { return this.configuration; }
			private set
			{
				// Setting the same instance raises nothing. Otherwise every property derived from
				// the configuration is re-notified.
				if (object.Equals(this.configuration, value)) return;
				this.configuration = value;
				this.OnPropertyChanged(nameof(this.HardwareVersion));
				this.OnPropertyChanged(nameof(this.IsConfigurationNull));
				this.OnPropertyChanged(nameof(this.ShowScrDiInfo));
				this.OnPropertyChanged(nameof(this.SafetySoftwareVersion));
				this.OnPropertyChanged(nameof(this.Configuration));
			}
		}

		public string HardwareVersion
		{
			get { return this.Configuration?.HardwareVersion; }
		}

		public string SafetySoftwareVersion
		{
			// This depends on both Configuration and ScrServiceData, so both setters raise its
			// notification.
			get { return this.ShowScrDiInfo ? this.ScrServiceData?.SafetySoftwareNumber : null; }
		}

		public bool IsConfigurationNull
		{
			get { return this.Configuration == null; }
		}

		public bool ShowScrDiInfo
		{
			get { return this.Configuration?.Device.IsScrDi() ?? false; }
		}

		public byte MaxCircuitLength
		{
			// The Bounds limit is cast to byte, the same type as each circuit length that OK
			// writes.
			get { return (byte)Bounds.MaximumSensorCountPerCircuit; }
		}

		public ScrServiceDataViewModel ScrServiceData
		{
			get { return this.scrServiceData; }
			private set
			{
				if (object.Equals(this.scrServiceData, value)) return;
				this.scrServiceData = value;
				this.OnPropertyChanged(nameof(this.SafetySoftwareVersion));
				this.OnPropertyChanged(nameof(this.ScrServiceData));
			}
		}

		/// <summary>
		/// This is one fixed instance, refilled in place by ReadConfigurationAsync, so bindings to
		/// it never need rebinding.
		/// </summary>
		public ObservableCollection<CircuitLengthViewModel> CircuitLengths { get; } = new ObservableCollection<CircuitLengthViewModel>();

		public ICommand OKCommand { get; }

		public ICommand CancelCommand { get; }


		protected ConfigurationService ConfigurationService { get; }

		protected ScrServiceDataService ScrServiceDataService { get; }

		protected ISimpleDialogService DialogService { get; }


		/// <summary>
		/// Raised by Focus; a handler is expected to activate the view.
		/// </summary>
		public event EventHandler FocusRequested;
		protected virtual void OnFocusRequested()
		{
			FocusRequested?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raised by Close after Cancel, an unchanged OK, or a successful write.
		/// </summary>
		public event EventHandler CloseRequested;
		protected void OnCloseRequested()
		{
			CloseRequested?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raised when the view reports it has closed, not when closing is requested.
		/// </summary>
		public event EventHandler Closed;
		protected void OnClosed()
		{
			Closed?.Invoke(this, EventArgs.Empty);
		}
	}
}
