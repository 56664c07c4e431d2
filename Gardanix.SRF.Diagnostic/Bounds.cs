namespace Gardanix.SRF.Diagnostic
{
	/// <summary>
	/// Limits of the SRF device's memory and addressing.
	/// </summary>
	public static class Bounds
	{
		/// <summary>
		/// Slots of the teach-in log; its position is one byte.
		/// </summary>
		public const int MaximumTeachDataCount = 50;

		/// <summary>
		/// Slots of the error log; divisible by 4, because chunked devices send four records a packet.
		/// </summary>
		public const int MaximumErrorDataCount = 200;

		/// <summary>
		/// Sensors a circuit can hold; the sensor number has five bits.
		/// </summary>
		public const int MaximumSensorCountPerCircuit = 31;
	}
}
