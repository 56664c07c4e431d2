namespace Gardanix.SRF.Diagnostic.Enumerations
{
	/// <summary>
	/// State carried by an acknowledgement.
	/// </summary>
	public enum RequestSuccess : byte
	{
		Unknown = 0x00,
		Success = 0x01,
		Busy = 0x02,
		ErrorReply = 0x03,
		CrcError = 0x04,
		UnknownCommand = 0x05,
	}
}
