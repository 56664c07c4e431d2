namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// A frame received from the device.
	/// </summary>
	public interface IResponsePacket
	{
		/// <summary>
		/// Number of the request this frame answers.
		/// </summary>
		byte RequestNumber { get; }

		/// <summary>
		/// Whether the received checksum fits the frame.
		/// </summary>
		bool IsValid();
	}
}
