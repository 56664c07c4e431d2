/*
 * Decodes unsigned integers from device bytes, most significant byte first.
 */
namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// The device sends numbers big-endian.
	/// </summary>
	internal static class BigEndian
	{
		/// <summary>
		/// For example, bytes 0x12, 0x34 give 0x1234.
		/// </summary>
		public static ushort ToUInt16(byte[] bytes, int index) => (ushort)((bytes[index] << 8) | bytes[index + 1]);

		public static uint ToUInt32(byte[] bytes, int index) => ((uint)ToUInt16(bytes, index) << 16) | ToUInt16(bytes, index + 2);
	}
}
