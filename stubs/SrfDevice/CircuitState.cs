// Stand-in for the SRF device: a device is not rebuilt; this answers the protocol from a kept
// state so the program and tests can run. This file holds the state of a circuit and a sensor.
using System.Collections.Generic;
using Gardanix.SRF.Diagnostic.Enumerations;

namespace Gardanix.SRF.Diagnostic.Stubs
{
	/// <summary>
	/// A circuit of the stand-in device: its four texts and the sensors it detects.
	/// </summary>
	public class CircuitState
	{
		public string Name { get; set; } = string.Empty;

		public string Info { get; set; } = string.Empty;

		public string MachineName { get; set; } = string.Empty;

		public string MachinePosition { get; set; } = string.Empty;

		/// <summary>
		/// The detected sensors; the index is the sensor ID.
		/// </summary>
		public List<SensorState> Sensors { get; set; } = new List<SensorState>();

		public string GetText(CircuitText text)
		{
			switch (text)
			{
				case CircuitText.Name: return Name;
				case CircuitText.Info: return Info;
				case CircuitText.MachineName: return MachineName;
				case CircuitText.MachinePosition: return MachinePosition;
				default: throw new KeyNotFoundException($"No circuit text {text}.");
			}
		}

		public void SetText(CircuitText text, string value)
		{
			switch (text)
			{
				case CircuitText.Name: Name = value; break;
				case CircuitText.Info: Info = value; break;
				case CircuitText.MachineName: MachineName = value; break;
				case CircuitText.MachinePosition: MachinePosition = value; break;
				default: throw new KeyNotFoundException($"No circuit text {text}.");
			}
		}
	}

	/// <summary>
	/// A sensor of the stand-in device: its two texts, the fields of its live data and its door
	/// opening counter.
	/// </summary>
	public class SensorState
	{
		public string Name { get; set; } = string.Empty;

		public string Position { get; set; } = string.Empty;

		public Device Device { get; set; } = Device.Srf;

		public bool IsOpen { get; set; }

		public bool IsPreviousSensorOpen { get; set; }

		public bool HasNextSensorOssdError { get; set; }

		public bool IsTriggerNearEdgeOfDetectionRange { get; set; }

		public bool HasWrongTrigger { get; set; }

		/// <summary>
		/// Supply voltage in V, sent in steps of 0.1 V.
		/// </summary>
		public double SupplyVoltage { get; set; } = 24.0;

		/// <summary>
		/// Temperature in °C, sent in steps of 0.1 °C.
		/// </summary>
		public double Temperature { get; set; } = 25.0;

		public uint DoorOpenCount { get; set; }

		public string GetText(SensorText text)
		{
			switch (text)
			{
				case SensorText.Name: return Name;
				case SensorText.Position: return Position;
				default: throw new KeyNotFoundException($"No sensor text {text}.");
			}
		}

		public void SetText(SensorText text, string value)
		{
			switch (text)
			{
				case SensorText.Name: Name = value; break;
				case SensorText.Position: Position = value; break;
				default: throw new KeyNotFoundException($"No sensor text {text}.");
			}
		}

		/// <summary>
		/// The six bytes of the live data, as <see cref="Structures.SensorData.FromBytes"/> reads them.
		/// </summary>
		public byte[] GetDataBytes()
		{
			int flags = (IsOpen ? 0x01 : 0)
				| (IsPreviousSensorOpen ? 0x02 : 0)
				| (HasNextSensorOssdError ? 0x04 : 0)
				| (IsTriggerNearEdgeOfDetectionRange ? 0x08 : 0)
				| (HasWrongTrigger ? 0x10 : 0);
			ushort voltage = (ushort)System.Math.Round(SupplyVoltage * 10);
			ushort temperature = (ushort)(short)System.Math.Round(Temperature * 10);
			return new[] { (byte)Device, (byte)flags, (byte)(voltage >> 8), (byte)voltage, (byte)(temperature >> 8), (byte)temperature };
		}
	}
}
