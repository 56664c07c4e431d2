using Gardanix.SRF.Diagnostic.Structures;

namespace Gardanix.SRF.Diagnostic.Requests
{
	/// <summary>
	/// A request that the device reads from or writes to its memory.
	/// </summary>
	public interface IReadRequest
	{
		RequestPacket GetPacket();
	}

	/// <summary>
	/// A request that changes the device; it is answered with an acknowledgement.
	/// </summary>
	public interface IWriteRequest
	{
		RequestPacket GetPacket();
	}

	public abstract class Request
	{
		protected Request(Command command)
		{
			Command = command;
		}

		public Command Command { get; }

		protected virtual byte[] GetContent() => new byte[0];

		public RequestPacket GetPacket() => new RequestPacket(Command, GetContent());

		public override string ToString() => Command.ToString();
	}
}
