using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.Utilities;

namespace Gardanix.SRF.Diagnostic.Models
{
	public class Circuit : ObservableObject
	{
		private readonly ICommunicationService _communicationService;
		private string _name;
		private string _info;
		private string _machineName;
		private string _machinePosition;

		public Circuit(byte id, ICommunicationService communicationService)
		{
			ID = id;
			_communicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
		}

		/// <summary>
		/// Zero-based number of the circuit.
		/// </summary>
		public byte ID { get; }

		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}

		public string Info
		{
			get => _info;
			set => SetProperty(ref _info, value);
		}

		public string MachineName
		{
			get => _machineName;
			set => SetProperty(ref _machineName, value);
		}

		public string MachinePosition
		{
			get => _machinePosition;
			set => SetProperty(ref _machinePosition, value);
		}

		/// <summary>
		/// The sensors the device detects on this circuit, in the order of their IDs.
		/// </summary>
		public ObservableCollection<Sensor> Sensors { get; } = new ObservableCollection<Sensor>();

		/// <summary>
		/// Reads the circuit's texts.
		/// </summary>
		public async Task RefreshAsync(IProgress<double> progress)
		{
			progress?.Report(0);
			Name = await ReadTextAsync(CircuitText.Name);
			Info = await ReadTextAsync(CircuitText.Info);
			MachineName = await ReadTextAsync(CircuitText.MachineName);
			MachinePosition = await ReadTextAsync(CircuitText.MachinePosition);
			progress?.Report(1);
		}

		/// <summary>
		/// Reads how many sensors the device detects, removes or adds sensors at the end to match,
		/// and loads the added ones.
		/// </summary>
		public async Task RefreshSensorsAsync(IProgress<double> progress)
		{
			progress?.Report(0);
			int count = await _communicationService.GetByteAsync(new SensorCountReadRequest { CircuitID = ID });
			while (Sensors.Count > count)
				Sensors.RemoveAt(Sensors.Count - 1);
			while (Sensors.Count < count)
			{
				var sensor = new Sensor(this, (byte)Sensors.Count, _communicationService);
				Sensors.Add(sensor);
				await sensor.RefreshAsync();
				progress?.Report((double)Sensors.Count / count);
			}
			progress?.Report(1);
		}

		/// <summary>
		/// Writes the circuit's texts to the device.
		/// </summary>
		public async Task CommitAsync(IProgress<double> progress)
		{
			progress?.Report(0);
			await WriteTextAsync(CircuitText.Name, Name);
			await WriteTextAsync(CircuitText.Info, Info);
			await WriteTextAsync(CircuitText.MachineName, MachineName);
			await WriteTextAsync(CircuitText.MachinePosition, MachinePosition);
			progress?.Report(1);
		}

		private Task<string> ReadTextAsync(CircuitText text) =>
			_communicationService.GetStringAsync(new CircuitTextReadRequest { CircuitID = ID, Text = text });

		private Task WriteTextAsync(CircuitText text, string value) =>
			_communicationService.SendRequestAsync(new CircuitTextWriteRequest { CircuitID = ID, Text = text, Value = value });
	}
}
