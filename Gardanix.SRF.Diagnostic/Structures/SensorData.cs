using System;
using Gardanix.SRF.Diagnostic.Enumerations;

namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// Live data of a sensor, six bytes: device, state flags, supply voltage in 0.1 V and
	/// temperature in 0.1 °C (both big-endian, the temperature signed).
	/// </summary>
	public struct SensorData
	{
		public Device Device { get; private set; }

		public bool IsOpen { get; private set; }

		public bool IsPreviousSensorOpen { get; private set; }

		public bool HasNextSensorOssdError { get; private set; }

		public bool IsTriggerNearEdgeOfDetectionRange { get; private set; }

		public bool HasWrongTrigger { get; private set; }

		public double SupplyVoltage { get; private set; }

		public double Temperature { get; private set; }

		/// <summary>
		/// The pattern the device belongs to, or the device itself where it belongs to none.
		/// </summary>
		public Device GetDevice()
		{
			switch (Device)
			{
				case Device.SRF37StartContactGroup:
					return Device.EmergencyStopPattern;
				case Device.SrfJBoxWayfider:
					return Device.ConnectionBoxPattern;
				default:
					return Device;
			}
		}

		public static SensorData FromBytes(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 6)
				throw new FormatException("Sensor data needs 6 bytes.");

			byte flags = bytes[1];
			return new SensorData
			{
				Device = (Device)bytes[0],
				IsOpen = (flags & 0x01) != 0,
				IsPreviousSensorOpen = (flags & 0x02) != 0,
				HasNextSensorOssdError = (flags & 0x04) != 0,
				IsTriggerNearEdgeOfDetectionRange = (flags & 0x08) != 0,
				HasWrongTrigger = (flags & 0x10) != 0,
				SupplyVoltage = BigEndian.ToUInt16(bytes, 2) / 10.0,
				Temperature = (short)BigEndian.ToUInt16(bytes, 4) / 10.0,
			};
		}
	}
}
