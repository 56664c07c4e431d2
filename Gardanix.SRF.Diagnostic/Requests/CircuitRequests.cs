/*
 * Requests for circuit-level commands. Each passes its command code to Request and overrides
 * GetContent, and Request.GetPacket pairs those bytes with the command in a RequestPacket. Read
 * requests carry only addressing bytes, while write requests append the data.
 */
using System.Linq;
using System.Text;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Structures;

namespace Gardanix.SRF.Diagnostic.Requests
{
	/// <summary>
	/// Writes the configured sensor count of each circuit.
	/// </summary>
	public class CircuitLengthsWriteRequest : Request, IWriteRequest
	{
		public CircuitLengthsWriteRequest() : base(Command.CircuitLengthsWrite) { }

		public byte[] CircuitLengths { get; set; }

		/// <summary>
		/// The array itself becomes the content and is sent unchanged.
		/// </summary>
		protected override byte[] GetContent() => CircuitLengths;
	}

	/// <summary>
	/// Reads how many sensors the device detects on a circuit, one byte.
	/// </summary>
	public class SensorCountReadRequest : Request, IReadRequest
	{
		public SensorCountReadRequest() : base(Command.SensorCountRead) { }

		public byte CircuitID { get; set; }

		protected override byte[] GetContent() => new[] { CircuitID };
	}

	public class CircuitTextReadRequest : Request, IReadRequest
	{
		public CircuitTextReadRequest() : base(Command.CircuitTextRead) { }

		public byte CircuitID { get; set; }

		public CircuitText Text { get; set; }

		protected override byte[] GetContent() => new[] { CircuitID, (byte)Text };
	}

	public class CircuitTextWriteRequest : Request, IWriteRequest
	{
		public CircuitTextWriteRequest() : base(Command.CircuitTextWrite) { }

		public byte CircuitID { get; set; }

		public CircuitText Text { get; set; }

		public string Value { get; set; }

		/// <summary>
		/// Content is the circuit ID, the text code, then the value in code page 1252, with no
		/// length or terminator. For example, circuit 2, MachineName and "AB" give 02 03 41 42, and
		/// a null value sends only the first two bytes.
		/// </summary>
		protected override byte[] GetContent() => new[] { CircuitID, (byte)Text }.Concat(Encoding.GetEncoding(Parameters.CodePage).GetBytes(Value ?? string.Empty)).ToArray();
	}

	/// <summary>
	/// Sets the device time.
	/// </summary>
	public class TimestampWriteRequest : Request, IWriteRequest
	{
		public TimestampWriteRequest() : base(Command.TimestampWrite) { }

		public System.DateTime Timestamp { get; set; }

		/// <summary>
		/// The explicit conversion to TimeStamp supplies the bytes sent.
		/// </summary>
		protected override byte[] GetContent() => ((TimeStamp)Timestamp).Bytes;
	}
}
