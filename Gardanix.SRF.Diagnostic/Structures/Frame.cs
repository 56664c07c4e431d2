using System.Collections.Generic;

namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// The one frame format of the device protocol (serial 115200 8N1).
	/// <para>Request: <c>0xA5, request number, command, length, content…, checksum</c>.</para>
	/// <para>Data response: <c>0xA6, request number, length, content…, checksum</c>.</para>
	/// <para>Acknowledgement: <c>0xA7, request number, 0x01, state, checksum</c>.</para>
	/// The checksum is the XOR of all bytes before it, the start byte included.
	/// </summary>
	public static class Frame
	{
		public const byte RequestStart = 0xA5;
		public const byte ResponseStart = 0xA6;
		public const byte AckStart = 0xA7;

		/// <summary>
		/// XOR of the given bytes.
		/// </summary>
		public static byte Checksum(IEnumerable<byte> bytes)
		{
			byte checksum = 0;
			foreach (var b in bytes)
				checksum ^= b;
			return checksum;
		}
	}
}
