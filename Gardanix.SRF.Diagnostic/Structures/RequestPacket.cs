using System.Linq;
using Gardanix.SRF.Diagnostic.Requests;

namespace Gardanix.SRF.Diagnostic.Structures
{
	public class RequestPacket
	{
		public RequestPacket(Command command, byte[] content)
		{
			Command = command;
			Content = content;
		}

		/// <summary>
		/// Set by the sender; the device answers with the same number.
		/// </summary>
		public byte RequestNumber { get; set; }

		public Command Command { get; }

		public byte[] Content { get; }

		/// <summary>
		/// The frame as it goes over the line.
		/// </summary>
		public byte[] GetBytes()
		{
			var frame = new[] { Frame.RequestStart, RequestNumber, (byte)Command, (byte)Content.Length }.Concat(Content).ToList();
			frame.Add(Frame.Checksum(frame));
			return frame.ToArray();
		}
	}
}
