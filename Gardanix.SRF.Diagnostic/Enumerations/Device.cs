namespace Gardanix.SRF.Diagnostic.Enumerations
{
	/// <summary>
	/// Type of a sensor or of the safety controller, as the device reports it.
	/// </summary>
	public enum Device : byte
	{
		Unknown = 0x00,
		Srf = 0x01,
		SRF37StartContactGroup = 0x02,
		SrfJBoxWayfider = 0x03,
		Scr = 0x10,
		ScrDi = 0x11,

		/// <summary>
		/// Pattern of the emergency stop devices, see <see cref="Structures.SensorData.GetDevice"/>.
		/// </summary>
		EmergencyStopPattern = 0xF0,

		/// <summary>
		/// Pattern of the connection boxes, see <see cref="Structures.SensorData.GetDevice"/>.
		/// </summary>
		ConnectionBoxPattern = 0xF1,
	}

	public static class DeviceExtensions
	{
		/// <summary>
		/// Whether the controller is an SCR with diagnostic interface, which has service data.
		/// </summary>
		public static bool IsScrDi(this Device device) => device == Device.ScrDi;
	}
}
