using System.Collections.Generic;
using Gardanix.SRF.Diagnostic.Enumerations;

namespace Gardanix.SRF.Diagnostic.Models
{
	/// <summary>
	/// The device's configuration: the configured sensor count of each circuit, the controller
	/// type and its hardware version.
	/// </summary>
	public class Configuration
	{
		public Configuration(IEnumerable<byte> circuitLengths, Device device, string hardwareVersion)
		{
			CircuitLengths = circuitLengths;
			Device = device;
			HardwareVersion = hardwareVersion;
		}

		public IEnumerable<byte> CircuitLengths { get; }

		public Device Device { get; }

		public string HardwareVersion { get; }
	}
}
