/*
 * One-byte command codes carried in a RequestPacket. The high nibble groups them: 0x1_
 * configuration, 0x2_ circuits, 0x3_ sensors, 0x4_ time, 0x5_ logs and 0x6_ safety controller.
 */
namespace Gardanix.SRF.Diagnostic.Requests
{
	public enum Command : byte
	{
		CircuitLengthsRead = 0x10,
		CircuitLengthsWrite = 0x11,
		DeviceTypeRead = 0x12,
		HardwareVersionRead = 0x13,
		CircuitTextRead = 0x20,
		CircuitTextWrite = 0x21,
		SensorCountRead = 0x22,
		SensorTextRead = 0x30,
		SensorTextWrite = 0x31,
		SensorDataRead = 0x32,
		DoorOpenCountRead = 0x33,
		DoorOpenCountReset = 0x34,
		TimestampRead = 0x40,
		TimestampWrite = 0x41,
		InvalidDataTimeRead = 0x42,
		TeachDataPositionRead = 0x50,
		TeachDataRead = 0x51,
		ErrorDataPositionRead = 0x52,
		ErrorDataRead = 0x53,
		ScrServiceDataRead = 0x60,
		ScrCountsRead = 0x61,
		ScrExternalFeedbackCounterReset = 0x62,
	}
}
