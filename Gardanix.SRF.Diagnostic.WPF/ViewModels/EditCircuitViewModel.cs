using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardanix.SRF.Diagnostic.Models;
using Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces;
using Gardanix.Utilities;
using Gardanix.Utilities.Services;
using Unclassified.TxLib;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	/// <summary>
	/// Dialog view model that edits the texts of a circuit and of its sensors. The edits reach the
	/// model and the device only in <see cref="CommitAsync"/>; OK and Cancel only raise
	/// <see cref="ButtonClicked"/>, and the opener decides what follows.
	/// </summary>
	internal class EditCircuitViewModel : BaseViewModel, ICanCloseViews, IWantToBeNotifiedWhenMyViewHasBeenClosed
	{
		private string name;

		private string info;

		private string machineName;

		private string machinePosition;

		public EditCircuitViewModel(Circuit circuit, Func<bool> isConnected, IDialogService dialogService)
		{
			this.Circuit = circuit ?? throw new ArgumentNullException(nameof(circuit));
			this.IsConnected = isConnected ?? throw new ArgumentNullException(nameof(isConnected));

			this.name = circuit.Name;
			this.info = circuit.Info;
			this.machineName = circuit.MachineName;
			this.machinePosition = circuit.MachinePosition;
			this.Sensors = circuit.Sensors.Select(sensor => new SensorTexts(sensor)).ToArray();

			this.Title = Tx.T("SRF.Diagnostic.WPF:ViewModels.EditCircuitViewModel.Title", "circuitID", $"{circuit.ID + 1}");

			this.OKCommand = new RelayCommand(parameter => this.OnButtonClicked(true), parameter => !this.IsBusy && this.IsConnected());
			this.CancelCommand = new RelayCommand(parameter => this.OnButtonClicked(false), parameter => !this.IsBusy);
		}

		public string Name
		{
			get { return this.name; }
			set { this.SetProperty(ref this.name, value); }
		}

		public string Info
		{
			get { return this.info; }
			set { this.SetProperty(ref this.info, value); }
		}

		public string MachineName
		{
			get { return this.machineName; }
			set { this.SetProperty(ref this.machineName, value); }
		}

		public string MachinePosition
		{
			get { return this.machinePosition; }
			set { this.SetProperty(ref this.machinePosition, value); }
		}

		/// <summary>
		/// Gets the editable texts of the circuit's sensors, in the circuit's order.
		/// </summary>
		public IReadOnlyList<SensorTexts> Sensors { get; }

		public ICommand OKCommand { get; }

		public ICommand CancelCommand { get; }

		/// <summary>
		/// Writes the edited texts into the circuit and its sensors and sends them to the device,
		/// circuit first; raises <see cref="CommittedChanges"/> when all are written.
		/// </summary>
		public async Task CommitAsync()
		{
			this.IsBusy = true;
			try
			{
				this.Circuit.Name = this.Name;
				this.Circuit.Info = this.Info;
				this.Circuit.MachineName = this.MachineName;
				this.Circuit.MachinePosition = this.MachinePosition;
				await this.Circuit.CommitAsync(null);

				foreach (var texts in this.Sensors)
				{
					texts.Sensor.Name = texts.Name;
					texts.Sensor.Position = texts.Position;
					await texts.Sensor.CommitAsync(null);
				}
			}
			finally
			{
				this.IsBusy = false;
			}

			this.OnCommittedChanges();
		}

		/// <summary>
		/// Asks the view to close.
		/// </summary>
		public void Close()
		{
			this.OnCloseRequested();
		}

		void IWantToBeNotifiedWhenMyViewHasBeenClosed.ViewClosed()
		{
			this.OnClosed();
		}

		/// <summary>
		/// Raised by OK (<c>true</c>) and Cancel (<c>false</c>).
		/// </summary>
		public event EventHandler<bool> ButtonClicked;
		protected void OnButtonClicked(bool clickedOK)
		{
			this.ButtonClicked?.Invoke(this, clickedOK);
		}

		public event EventHandler CommittedChanges;
		protected void OnCommittedChanges()
		{
			this.CommittedChanges?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler CloseRequested;
		protected void OnCloseRequested()
		{
			this.CloseRequested?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler Closed;
		protected void OnClosed()
		{
			this.Closed?.Invoke(this, EventArgs.Empty);
		}

		protected Circuit Circuit { get; }

		protected Func<bool> IsConnected { get; }

		/// <summary>
		/// The editable texts of one sensor.
		/// </summary>
		internal class SensorTexts : ObservableObject
		{
			private string name;

			private string position;

			public SensorTexts(Sensor sensor)
			{
				this.Sensor = sensor;
				this.name = sensor.Name;
				this.position = sensor.Position;
			}

			public Sensor Sensor { get; }

			/// <summary>
			/// Gets the sensor's number as shown to the user, counted from 1.
			/// </summary>
			public int Number => this.Sensor.ID + 1;

			public string Name
			{
				get { return this.name; }
				set { this.SetProperty(ref this.name, value); }
			}

			public string Position
			{
				get { return this.position; }
				set { this.SetProperty(ref this.position, value); }
			}
		}
	}
}
