/*
 * Byte codes that choose which circuit or sensor text a request reads or writes.
 */
namespace Gardanix.SRF.Diagnostic.Enumerations
{
	public enum CircuitText : byte
	{
		Name = 0,
		Info = 1,
		MachineName = 2,
		MachinePosition = 3,
	}

	public enum SensorText : byte
	{
		Name = 0,
		Position = 1,
	}
}
