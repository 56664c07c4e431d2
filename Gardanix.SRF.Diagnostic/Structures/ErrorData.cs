using System;
using System.Linq;
using Gardanix.SRF.Diagnostic.Enumerations;

namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// An error log record, eight bytes: the flags (big-endian), the circuit (upper three bits) and
	/// sensor (lower five bits) number, then five timestamp bytes.
	/// </summary>
	public struct ErrorData
	{
		public ErrorFlags ErrorFlags { get; private set; }

		public byte CircuitAndSensorNumber { get; private set; }

		public byte[] TimestampBytes { get; private set; }

		/// <summary>
		/// Slot of the record in the device's log.
		/// </summary>
		public int Position { get; set; }

		public static ErrorData FromBytes(byte[] bytes)
		{
			if (bytes == null || bytes.Length != 8)
				throw new FormatException("Error data needs 8 bytes.");

			return new ErrorData
			{
				ErrorFlags = (ErrorFlags)BigEndian.ToUInt16(bytes, 0),
				CircuitAndSensorNumber = bytes[2],
				TimestampBytes = bytes.Skip(3).Take(5).ToArray(),
			};
		}
	}
}
