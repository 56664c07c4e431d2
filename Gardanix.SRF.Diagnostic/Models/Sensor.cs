using System;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.Utilities;

namespace Gardanix.SRF.Diagnostic.Models
{
	public class Sensor : ObservableObject
	{
		private readonly ICommunicationService _communicationService;
		private string _name;
		private string _position;
		private uint _openings;
		private SensorData _data;
		private bool _isLoaded;
		private bool _hasLoadingError;

		public Sensor(Circuit circuit, byte id, ICommunicationService communicationService)
		{
			Circuit = circuit ?? throw new ArgumentNullException(nameof(circuit));
			ID = id;
			_communicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
		}

		public Circuit Circuit { get; }

		/// <summary>
		/// Zero-based number of the sensor in its circuit.
		/// </summary>
		public byte ID { get; }

		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}

		public string Position
		{
			get => _position;
			set => SetProperty(ref _position, value);
		}

		/// <summary>
		/// How often the door was opened.
		/// </summary>
		public uint Openings
		{
			get => _openings;
			private set => SetProperty(ref _openings, value);
		}

		/// <summary>
		/// The live data last read; every read raises the change, also with the same values.
		/// </summary>
		public SensorData Data
		{
			get => _data;
			private set
			{
				_data = value;
				OnPropertyChanged(nameof(Data));
				OnPropertyChanged(nameof(IsOpen));
				OnPropertyChanged(nameof(IsPreviousSensorOpen));
				OnPropertyChanged(nameof(HasNextSensorOssdError));
			}
		}

		public bool IsOpen => Data.IsOpen;

		public bool IsPreviousSensorOpen => Data.IsPreviousSensorOpen;

		public bool HasNextSensorOssdError => Data.HasNextSensorOssdError;

		/// <summary>
		/// Whether the last <see cref="RefreshAsync"/> succeeded.
		/// </summary>
		public bool IsLoaded
		{
			get => _isLoaded;
			private set => SetProperty(ref _isLoaded, value);
		}

		/// <summary>
		/// Whether the last <see cref="RefreshAsync"/> failed.
		/// </summary>
		public bool HasLoadingError
		{
			get => _hasLoadingError;
			private set => SetProperty(ref _hasLoadingError, value);
		}

		/// <summary>
		/// Reads texts, data and opening counter.
		/// </summary>
		public async Task RefreshAsync()
		{
			try
			{
				Name = await _communicationService.GetStringAsync(new SensorTextReadRequest { CircuitID = Circuit.ID, SensorID = ID, Text = SensorText.Name });
				Position = await _communicationService.GetStringAsync(new SensorTextReadRequest { CircuitID = Circuit.ID, SensorID = ID, Text = SensorText.Position });
				await RefreshDataAsync();
				await RefreshOpeningCountAsync();
				HasLoadingError = false;
				IsLoaded = true;
			}
			catch
			{
				IsLoaded = false;
				HasLoadingError = true;
				throw;
			}
		}

		public async Task RefreshDataAsync()
		{
			Data = await _communicationService.GetSensorDataAsync(new SensorDataReadRequest { CircuitID = Circuit.ID, SensorID = ID });
		}

		public async Task RefreshOpeningCountAsync()
		{
			Openings = await _communicationService.GetDoorOpenCountAsync(new DoorOpenCountReadRequest { CircuitID = Circuit.ID, SensorID = ID });
		}

		/// <summary>
		/// Sets the opening counter to 0 and reads it back.
		/// </summary>
		public async Task ResetOpeningCountAsync()
		{
			await _communicationService.SendRequestAsync(new DoorOpenCountResetRequest { CircuitID = Circuit.ID, SensorID = ID });
			await RefreshOpeningCountAsync();
		}

		/// <summary>
		/// Writes name and position to the device.
		/// </summary>
		public async Task CommitAsync(IProgress<double> progress)
		{
			progress?.Report(0);
			await _communicationService.SendRequestAsync(new SensorTextWriteRequest { CircuitID = Circuit.ID, SensorID = ID, Text = SensorText.Name, Value = Name });
			progress?.Report(0.5);
			await _communicationService.SendRequestAsync(new SensorTextWriteRequest { CircuitID = Circuit.ID, SensorID = ID, Text = SensorText.Position, Value = Position });
			progress?.Report(1);
		}
	}
}
