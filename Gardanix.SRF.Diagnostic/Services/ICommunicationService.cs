using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Results;
using Gardanix.SRF.Diagnostic.Structures;

namespace Gardanix.SRF.Diagnostic.Services
{
	/// <summary>
	/// Connection to the SRF device over a serial port.
	/// </summary>
	public interface ICommunicationService : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Whether the port is open.
		/// </summary>
		bool IsConnected { get; }

		/// <summary>
		/// Whether a present port is selected and no connection is open.
		/// </summary>
		bool CanConnect { get; }

		IEnumerable<string> AvailablePorts { get; }

		/// <summary>
		/// The selected port; can only change while disconnected.
		/// </summary>
		string Port { get; set; }

		/// <summary>
		/// How long a request may take.
		/// </summary>
		TimeSpan Timeout { get; set; }

		/// <summary>
		/// Opens the selected port and starts reading the device's answers.
		/// </summary>
		Task ConnectAsync();

		/// <summary>
		/// Stops reading and closes the port.
		/// </summary>
		void Disconnect();

		void UpdatePorts();

		/// <summary>
		/// Reads a text, cut at its padding.
		/// </summary>
		Task<string> GetStringAsync(IReadRequest request);

		Task<byte> GetByteAsync(IReadRequest request);

		Task<byte[]> GetBytesAsync(IReadRequest request);

		Task<SensorData> GetSensorDataAsync(SensorDataReadRequest request);

		Task<uint> GetDoorOpenCountAsync(DoorOpenCountReadRequest request);

		/// <summary>
		/// Reads the teach-in log newest first; with <paramref name="lastPosition"/> only what came after it.
		/// </summary>
		Task<TeachDataResult> GetTeachDataAsync(int? lastPosition = null, IProgress<double> progress = default);

		/// <summary>
		/// Reads the error log newest first.
		/// </summary>
		Task<ErrorDataResult> GetErrorDataAsync(IProgress<double> progress = default);

		/// <summary>
		/// Reads the device time.
		/// </summary>
		Task<DateTime> GetTimestampAsync();

		/// <summary>
		/// Sends a write request and waits for its acknowledgement.
		/// </summary>
		Task SendRequestAsync(IWriteRequest request);

		/// <summary>
		/// Releases the reading of answers.
		/// </summary>
		void CleanUp();
	}
}
