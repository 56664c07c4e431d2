/*
 * Requests addressed to one sensor. SensorRequest makes the circuit ID and sensor ID the first two
 * content bytes, and subclasses send them alone or append a text code and value.
 */
using System.Linq;
using System.Text;
using Gardanix.SRF.Diagnostic.Enumerations;

namespace Gardanix.SRF.Diagnostic.Requests
{
	public abstract class SensorRequest : Request
	{
		protected SensorRequest(Command command) : base(command) { }

		public byte CircuitID { get; set; }

		public byte SensorID { get; set; }

		/// <summary>
		/// Both IDs are zero-based, like Circuit.ID and Sensor.ID, so circuit 0, sensor 3 gives 00
		/// 03.
		/// </summary>
		protected override byte[] GetContent() => new[] { CircuitID, SensorID };
	}

	public class SensorDataReadRequest : SensorRequest, IReadRequest
	{
		public SensorDataReadRequest() : base(Command.SensorDataRead) { }
	}

	/// <summary>
	/// Reads how often a sensor's door was opened, four bytes big-endian.
	/// </summary>
	public class DoorOpenCountReadRequest : SensorRequest, IReadRequest
	{
		public DoorOpenCountReadRequest() : base(Command.DoorOpenCountRead) { }
	}

	public class DoorOpenCountResetRequest : SensorRequest, IWriteRequest
	{
		/// <summary>
		/// Sends only the two IDs; Sensor.ResetOpeningCountAsync reads the counter back afterwards.
		/// </summary>
		public DoorOpenCountResetRequest() : base(Command.DoorOpenCountReset) { }
	}

	public class SensorTextReadRequest : SensorRequest, IReadRequest
	{
		public SensorTextReadRequest() : base(Command.SensorTextRead) { }

		public SensorText Text { get; set; }

		protected override byte[] GetContent() => base.GetContent().Concat(new[] { (byte)Text }).ToArray();
	}

	public class SensorTextWriteRequest : SensorRequest, IWriteRequest
	{
		public SensorTextWriteRequest() : base(Command.SensorTextWrite) { }

		public SensorText Text { get; set; }

		public string Value { get; set; }

		/// <summary>
		/// Appends the text code to the two IDs, then the value's code page 1252 bytes; circuit 1,
		/// sensor 0, Position and "X" give 01 00 01 58.
		/// </summary>
		protected override byte[] GetContent() => base.GetContent().Concat(new[] { (byte)Text }).Concat(Encoding.GetEncoding(Parameters.CodePage).GetBytes(Value ?? string.Empty)).ToArray();
	}
}
