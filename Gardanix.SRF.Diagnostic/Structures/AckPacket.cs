using Gardanix.SRF.Diagnostic.Enumerations;

namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// Acknowledgement of the device: answers write requests, and requests it cannot serve.
	/// </summary>
	public class AckPacket : IResponsePacket
	{
		public AckPacket(byte requestNumber, RequestSuccess state, byte checksum)
		{
			RequestNumber = requestNumber;
			State = state;
			Checksum = checksum;
		}

		public byte RequestNumber { get; }

		public RequestSuccess State { get; }

		public byte Checksum { get; }

		public bool IsValid() => Checksum == Frame.Checksum(new[] { Frame.AckStart, RequestNumber, (byte)1, (byte)State });
	}
}
