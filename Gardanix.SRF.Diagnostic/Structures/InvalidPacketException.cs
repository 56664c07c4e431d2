using System;

namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// A frame whose checksum does not fit answered a request.
	/// </summary>
	public class InvalidPacketException : Exception
	{
		public InvalidPacketException(IResponsePacket packet)
			: base($"Invalid packet for request #{packet.RequestNumber}.")
		{
		}
	}
}
