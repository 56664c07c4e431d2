/*
 * Writes a saved state as sectioned text and reads it back line by line. Each section header
 * creates a new circuit or sensor, which becomes the target of the key lines that follow. The
 * sensors collected since the last circuit header are attached to that circuit when the next
 * circuit header arrives or the text ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Models.SavedState;

namespace Gardanix.SRF.Diagnostic.Services
{
	/// <summary>
	/// Reads and writes the texts of circuits and sensors as a <c>.srf</c> file: UTF-8 lines, a
	/// line <c>[Circuit N]</c> or <c>[Sensor N]</c> (N the zero-based ID; a sensor belongs to the
	/// circuit above it) followed by <c>Key=Text</c> lines with the keys Name, Info, MachineName and
	/// MachinePosition of a circuit, or Name and Position of a sensor.
	/// </summary>
	public class SerializationService
	{
		public async Task SerializeAsync(SavedState savedState, Stream stream)
		{
			// Builds the whole text in memory first, then writes it in a single call.
			var text = new StringBuilder();
			foreach (var circuit in savedState.Circuits)
			{
				text.AppendLine($"[Circuit {circuit.ID}]")
					.AppendLine($"Name={circuit.Name}")
					.AppendLine($"Info={circuit.Info}")
					.AppendLine($"MachineName={circuit.MachineName}")
					.AppendLine($"MachinePosition={circuit.MachinePosition}");
				foreach (var sensor in circuit.Sensors)
				{
					text.AppendLine($"[Sensor {sensor.ID}]")
						.AppendLine($"Name={sensor.Name}")
						.AppendLine($"Position={sensor.Position}");
				}
			}

			// UTF-8 without a byte order mark. leaveOpen is true, so the caller's stream stays
			// open after the writer is flushed and disposed.
			using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
				await writer.WriteAsync(text.ToString());
		}

		/// <exception cref="InvalidDataException">The content is faulty, for example a key is empty.</exception>
		public async Task<SavedState> DeserializeAsync(Stream stream)
		{
			var circuits = new List<Circuit>();
			var sensors = new List<Sensor>();
			// The circuit or sensor that key lines apply to. It is null before the first header,
			// so a key line there is rejected.
			object current = null;
			int lineNumber = 0;

			// Detects a byte order mark if present, otherwise reads UTF-8, and leaves the stream
			// open for the caller.
			using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
			{
				string line;
				while ((line = await reader.ReadLineAsync()) != null)
				{
					lineNumber++;
					if (string.IsNullOrWhiteSpace(line))
						continue;

					if (line.StartsWith("[") && line.EndsWith("]"))
					{
						// For example, "[Sensor 12]" splits into {"Sensor","12"}. The ID must
						// parse as a byte (0 to 255), and any extra space breaks the two-part
						// count.
						string[] header = line.Substring(1, line.Length - 2).Split(' ');
						if (header.Length != 2 || !byte.TryParse(header[1], out byte id))
							throw new InvalidDataException($"Line {lineNumber}: invalid section '{line}'.");

						if (header[0] == "Circuit")
						{
							FinishCircuit(circuits, sensors);
							var circuit = new Circuit { ID = id };
							circuits.Add(circuit);
							current = circuit;
						}
						else if (header[0] == "Sensor" && circuits.Any())
						{
							var sensor = new Sensor { ID = id };
							sensors.Add(sensor);
							current = sensor;
						}
						else
							throw new InvalidDataException($"Line {lineNumber}: unexpected section '{line}'.");
						continue;
					}

					int separator = line.IndexOf('=');
					// A line without '=' gets an empty key and is rejected. The key is trimmed,
					// but the value keeps its spaces and may itself contain '='.
					string key = separator < 0 ? string.Empty : line.Substring(0, separator).Trim();
					string value = line.Substring(separator + 1);
					// Unknown keys, and keys that belong to the other section type such as Info
					// under a sensor, also fail.
					if (key.Length == 0 || current == null || !SetText(current, key, value))
						throw new InvalidDataException($"Line {lineNumber}: invalid key in '{line}'.");
				}
			}

			// Attaches the last circuit's sensors, because no later header will finish that
			// circuit.
			FinishCircuit(circuits, sensors);
			return new SavedState { Circuits = circuits.ToArray() };
		}

		private static void FinishCircuit(List<Circuit> circuits, List<Sensor> sensors)
		{
			if (circuits.Any())
				circuits.Last().Sensors = sensors.ToArray();
			// The list is cleared for the next circuit only after ToArray has copied its entries.
			sensors.Clear();
		}

		/// <summary>
		/// Returns false for any key the target's type does not know, so the caller can report the
		/// line.
		/// </summary>
		private static bool SetText(object target, string key, string value)
		{
			if (target is Circuit circuit)
			{
				switch (key)
				{
					case nameof(Circuit.Name): circuit.Name = value; return true;
					case nameof(Circuit.Info): circuit.Info = value; return true;
					case nameof(Circuit.MachineName): circuit.MachineName = value; return true;
					case nameof(Circuit.MachinePosition): circuit.MachinePosition = value; return true;
				}
			}
			else if (target is Sensor sensor)
			{
				switch (key)
				{
					case nameof(Sensor.Name): sensor.Name = value; return true;
					case nameof(Sensor.Position): sensor.Position = value; return true;
				}
			}
			return false;
		}
	}
}
