namespace Gardanix.SRF.Diagnostic.Structures
{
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
