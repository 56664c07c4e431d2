namespace Gardanix.SRF.Diagnostic.Enumerations
{
	/// <summary>
	/// The texts the device stores for a circuit.
	/// </summary>
	public enum CircuitText : byte
	{
		Name = 0,
		Info = 1,
		MachineName = 2,
		MachinePosition = 3,
	}

	/// <summary>
	/// The texts the device stores for a sensor.
	/// </summary>
	public enum SensorText : byte
	{
		Name = 0,
		Position = 1,
	}
}
