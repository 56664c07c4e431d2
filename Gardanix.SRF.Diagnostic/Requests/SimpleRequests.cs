namespace Gardanix.SRF.Diagnostic.Requests
{
	/// <summary>
	/// Reads the configured sensor count of each circuit, one byte a circuit.
	/// </summary>
	public class CircuitLengthsReadRequest : Request, IReadRequest
	{
		public CircuitLengthsReadRequest() : base(Command.CircuitLengthsRead) { }
	}

	/// <summary>
	/// Reads the controller's <see cref="Enumerations.Device"/>, one byte.
	/// </summary>
	public class DeviceTypeReadRequest : Request, IReadRequest
	{
		public DeviceTypeReadRequest() : base(Command.DeviceTypeRead) { }
	}

	public class HardwareVersionReadRequest : Request, IReadRequest
	{
		public HardwareVersionReadRequest() : base(Command.HardwareVersionRead) { }
	}

	/// <summary>
	/// Reads the device time, six bytes of a <see cref="Structures.TimeStamp"/>.
	/// </summary>
	public class TimestampReadRequest : Request, IReadRequest
	{
		public TimestampReadRequest() : base(Command.TimestampRead) { }
	}

	/// <summary>
	/// Reads how many seconds the device has gone without valid sensor data, one byte.
	/// </summary>
	public class InvalidDataTimeReadRequest : Request, IReadRequest
	{
		public InvalidDataTimeReadRequest() : base(Command.InvalidDataTimeRead) { }
	}

	/// <summary>
	/// Reads the slot of the newest teach-in record, one byte.
	/// </summary>
	public class TeachDataPositionReadRequest : Request, IReadRequest
	{
		public TeachDataPositionReadRequest() : base(Command.TeachDataPositionRead) { }
	}

	/// <summary>
	/// Reads the slot of the newest error record, two bytes big-endian.
	/// </summary>
	public class ErrorDataPositionReadRequest : Request, IReadRequest
	{
		public ErrorDataPositionReadRequest() : base(Command.ErrorDataPositionRead) { }
	}

	public class ScrServiceDataReadRequest : Request, IReadRequest
	{
		public ScrServiceDataReadRequest() : base(Command.ScrServiceDataRead) { }
	}

	/// <summary>
	/// Reads the switch cycle counters of an SCR controller, two times four bytes big-endian.
	/// </summary>
	public class ScrCountsReadRequest : Request, IReadRequest
	{
		public ScrCountsReadRequest() : base(Command.ScrCountsRead) { }
	}

	/// <summary>
	/// Resets the external feedback circuit switch cycle counter of an SCR controller.
	/// </summary>
	public class ScrExternalFeedbackCounterResetRequest : Request, IWriteRequest
	{
		public ScrExternalFeedbackCounterResetRequest() : base(Command.ScrExternalFeedbackCounterReset) { }
	}
}
