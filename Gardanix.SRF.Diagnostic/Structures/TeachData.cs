using System;
using System.Linq;

namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// A teach-in log record, six bytes: the circuit (upper three bits) and sensor (lower five bits)
	/// number, then five timestamp bytes.
	/// </summary>
	public struct TeachData
	{
		public byte CircuitAndSensorNumber { get; private set; }

		public byte[] TimestampBytes { get; private set; }

		public static TeachData FromBytes(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 6)
				throw new FormatException("Teach data needs 6 bytes.");

			return new TeachData
			{
				CircuitAndSensorNumber = bytes[0],
				TimestampBytes = bytes.Skip(1).Take(5).ToArray(),
			};
		}
	}
}
