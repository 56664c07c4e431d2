using System.Linq;
using System.Text;
using Gardanix.SRF.Diagnostic.Enumerations;

namespace Gardanix.SRF.Diagnostic.Requests
{
	/// <summary>
	/// Base of the requests that address one sensor of one circuit.
	/// </summary>
	public abstract class SensorRequest : Request
	{
		protected SensorRequest(Command command) : base(command) { }

		public byte CircuitID { get; set; }

		public byte SensorID { get; set; }

		protected override byte[] GetContent() => new[] { CircuitID, SensorID };
	}

	/// <summary>
	/// Reads a sensor's <see cref="Structures.SensorData"/>.
	/// </summary>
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

	/// <summary>
	/// Sets a sensor's door opening counter to 0.
	/// </summary>
	public class DoorOpenCountResetRequest : SensorRequest, IWriteRequest
	{
		public DoorOpenCountResetRequest() : base(Command.DoorOpenCountReset) { }
	}

	/// <summary>
	/// Reads a text of a sensor.
	/// </summary>
	public class SensorTextReadRequest : SensorRequest, IReadRequest
	{
		public SensorTextReadRequest() : base(Command.SensorTextRead) { }

		public SensorText Text { get; set; }

		protected override byte[] GetContent() => base.GetContent().Concat(new[] { (byte)Text }).ToArray();
	}

	/// <summary>
	/// Writes a text of a sensor.
	/// </summary>
	public class SensorTextWriteRequest : SensorRequest, IWriteRequest
	{
		public SensorTextWriteRequest() : base(Command.SensorTextWrite) { }

		public SensorText Text { get; set; }

		public string Value { get; set; }

		protected override byte[] GetContent() => base.GetContent().Concat(new[] { (byte)Text }).Concat(Encoding.GetEncoding(Parameters.CodePage).GetBytes(Value ?? string.Empty)).ToArray();
	}
}
