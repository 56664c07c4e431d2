/*
 * Reads the device configuration with three read requests (circuit lengths, device type, hardware
 * version) and bundles the results. It also writes new circuit lengths with one write request.
 */
using System;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Models;
using Gardanix.SRF.Diagnostic.Requests;

namespace Gardanix.SRF.Diagnostic.Services
{
	public class ConfigurationService
	{
		private readonly ICommunicationService _communicationService;

		public ConfigurationService(ICommunicationService communicationService)
		{
			_communicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
		}

		public async Task<Configuration> GetConfigurationAsync()
		{
			// Gives one byte per circuit, so the array length is the circuit count that
			// CircuitService loops over.
			byte[] circuitLengths = await _communicationService.GetBytesAsync(new CircuitLengthsReadRequest());
			// The raw byte is cast to Device without a check, so an unknown value becomes an
			// unnamed enum value rather than an error.
			var device = (Device)await _communicationService.GetByteAsync(new DeviceTypeReadRequest());
			string hardwareVersion = await _communicationService.GetStringAsync(new HardwareVersionReadRequest());
			return new Configuration(circuitLengths, device, hardwareVersion);
		}

		/// <summary>
		/// Writes the configured sensor count of each circuit.
		/// </summary>
		public Task WriteCircuitLengthsAsync(byte[] circuitLengths) =>
			_communicationService.SendRequestAsync(new CircuitLengthsWriteRequest { CircuitLengths = circuitLengths });
	}
}
