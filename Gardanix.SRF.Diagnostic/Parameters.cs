namespace Gardanix.SRF.Diagnostic
{
	/// <summary>
	/// Fixed parameters of the device protocol.
	/// </summary>
	public static class Parameters
	{
		/// <summary>
		/// Code page of the texts stored in the device (Windows-1252).
		/// </summary>
		public const int CodePage = 1252;
	}
}
