/*
 * Wraps a communication service for the UI. It exposes the available ports, the selected port, the
 * connection state text and one button command that switches between connect and disconnect.
 * Property changes from the service are re-raised as this view model's own notifications, and
 * WPF's command requery is triggered whenever connection state or connectability changes. Connect
 * and Disconnect do nothing if the service is already in the target state. A connect failure is
 * logged and shown in an error dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.Utilities;
using Gardanix.Utilities.Services;
using static Gardanix.Utilities.DispatcherHelper;
using static Unclassified.TxLib.Tx;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	[DebuggerDisplay("IsConnected = {IsConnected}")]
	internal class ConnectionViewModel : BaseViewModel
	{
		public ConnectionViewModel(IDialogService dialogService, ICommunicationService communicationService)
		{
			this.DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
			this.CommunicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));

			this.CommunicationService.PropertyChanged += this.CommunicationService_PropertyChanged;
			// When the Tx dictionary changes, the status text is fetched again through T.
			DictionaryChanged += (sender, e) => this.OnPropertyChanged(nameof(this.ConnectionStateText));

			this.RefreshPortsCommand = new RelayCommand(this.RefreshPorts, this.CanRefreshPorts);
			// Connecting is allowed only while disconnected and while the service reports
			// CanConnect.
			this.ConnectCommand = new NotifyingRelayCommand(p => this.Connect(), p => !this.IsConnected && this.CommunicationService.CanConnect)
			{
				Text = T("SRF.Diagnostic.WPF:ViewModels.ConnectionViewModel.Commands.ConnectCommand.Text"),
			};
			this.DisconnectCommand = new NotifyingRelayCommand(p => this.Disconnect(), p => this.IsConnected)
			{
				Text = T("SRF.Diagnostic.WPF:ViewModels.ConnectionViewModel.Commands.DisconnectCommand.Text"),
			};
		}


		private void CommunicationService_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Notifications are passed through CheckBeginInvokeOnUI rather than raised directly on
			// the thread that raised the service event.
			CheckBeginInvokeOnUI(() =>
			{
				if (e.PropertyName == nameof(ICommunicationService.AvailablePorts))
				{
					this.OnPropertyChanged(nameof(this.Ports));
				}

				if (e.PropertyName == nameof(ICommunicationService.Port))
				{
					this.OnPropertyChanged(nameof(this.SelectedPort));
				}

				if (e.PropertyName == nameof(ICommunicationService.IsConnected))
				{
					this.Log(LogLevel.Debug, "Der Verbindungszustand hat sich geändert: " + (this.IsConnected ? String.Empty : "nicht ") + "verbunden");
					this.OnPropertyChanged(nameof(this.IsConnected));
					this.OnPropertyChanged(nameof(this.ConnectionStateText));
					// The button follows the state also when it changed without this view model, for
					// example when the port went away.
					this.OnPropertyChanged(nameof(this.ConnectDisconnectButtonCommand));
					// This forces WPF to re-run CanExecute for commands whose predicates read
					// IsConnected. Those predicates raise no change events of their own.
					CommandManager.InvalidateRequerySuggested();
				}

				if (e.PropertyName == nameof(ICommunicationService.CanConnect))
				{
					// CanConnect affects only ConnectCommand's predicate, so a requery is all it
					// needs.
					CommandManager.InvalidateRequerySuggested();
				}
			});
		}

		public async void Connect()
		{
			if (this.IsConnected)
				return;

			try
			{
				await this.CommunicationService.ConnectAsync();
			}
			catch (Exception ex)
			{
				this.Log(ex);
				// Requerying lets ConnectCommand's enabled state reflect the failed attempt.
				CommandManager.InvalidateRequerySuggested();

				// Zeige dem Benutzer die Meldung an
				await this.DialogService.ShowErrorAsync(T("SRF.Diagnostic.WPF:ViewModels.ConnectionViewModel.Error Messages.Connecting error.Text"),
														T("SRF.Diagnostic.WPF:ViewModels.ConnectionViewModel.Error Messages.Connecting error.Title"),
														null);
			}

			// A null property name tells WPF bindings that every property may have changed. This
			// runs after both success and failure.
			this.OnPropertyChanged(null);
		}

		public void Disconnect()
		{
			if (!this.IsConnected)
				return;

			this.CommunicationService.Disconnect();

			// Commands hier manuell aktualisieren.
			this.OnPropertyChanged(nameof(this.ConnectDisconnectButtonCommand));
		}

		private void RefreshPorts(object parameter)
		{
			this.CommunicationService.UpdatePorts();
		}

		private bool CanRefreshPorts(object parameter)
		{
			// Ports can only be refreshed while disconnected.
			return !this.IsConnected;
		}

		public bool IsConnected
		{
			get
			{
				return this.CommunicationService.IsConnected;
			}
		}

		public string ConnectionStateText
		{
			get
			{
				if (!this.IsConnected)
				{
					return T("SRF.Diagnostic.WPF:Views.MainWindow.StatusBar.Connection state.Disconnected.Text");
				}
				else
				{
					return T("SRF.Diagnostic.WPF:Views.MainWindow.StatusBar.Connection state.Connected.Text");
				}
			}
		}

		public IEnumerable<string> Ports
		{
			get
			{
				return this.CommunicationService.AvailablePorts;
			}
		}

		public string SelectedPort
		{
			get { return this.CommunicationService.Port; }
			set
			{
				// An ordinally equal value is ignored. A null from the binding is also ignored,
				// leaving the service's port unchanged.
				if (String.Equals(this.SelectedPort, value, StringComparison.Ordinal))
				{
					return;
				}

				if (value != null)
				{
					this.CommunicationService.Port = value;
					this.OnPropertyChanged(nameof(this.SelectedPort));
				}
			}
		}

		public ICommand RefreshPortsCommand { get; }

		public NotifyingRelayCommand ConnectDisconnectButtonCommand
		{
			// The command bound to the single button is chosen from the current state, so its
			// notification must be raised whenever IsConnected changes.
			get { return this.IsConnected ? this.DisconnectCommand : this.ConnectCommand; }
		}

		public NotifyingRelayCommand ConnectCommand { get; }

		public NotifyingRelayCommand DisconnectCommand { get; }

		private IDialogService DialogService { get; }

		private ICommunicationService CommunicationService { get; }
	}
}
