/*
 * Holds a parsed data response and checks it by recomputing the XOR over its frame bytes.
 */
using System.Linq;

namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// Data response of the device to a read request.
	/// </summary>
	public class ResponsePacket : IResponsePacket
	{
		public ResponsePacket(byte requestNumber, byte[] content, byte checksum)
		{
			RequestNumber = requestNumber;
			Content = content;
			Checksum = checksum;
		}

		public byte RequestNumber { get; }

		/// <summary>
		/// Derived from the content. It matches the received length byte because the parser sized
		/// the content from that byte.
		/// </summary>
		public byte Length => (byte)Content.Length;

		public byte[] Content { get; }

		public byte Checksum { get; }

		public bool IsValid() => Checksum == Frame.Checksum(new[] { Frame.ResponseStart, RequestNumber, Length }.Concat(Content));
	}
}
