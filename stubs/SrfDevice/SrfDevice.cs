// Stand-in for the SRF device: a device is not rebuilt; this answers the protocol from a kept
// state so the program and tests can run. Tests set the state members directly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Results;
using Gardanix.SRF.Diagnostic.Structures;

namespace Gardanix.SRF.Diagnostic.Stubs
{
	/// <summary>
	/// The SRF device as a kept state that answers the request frames of <see cref="Frame"/>.
	/// A new instance is an empty device: no circuits, empty logs, no SCR counters.
	/// </summary>
	public class SrfDevice
	{
		/// <summary>
		/// Bytes of every text answer: the text in <see cref="Parameters.CodePage"/>, cut or padded with 0x00.
		/// </summary>
		public const int TextLength = 32;

		private const int TeachRecordLength = 6;
		private const int ErrorRecordLength = 8;

		private static readonly Encoding TextEncoding = Encoding.GetEncoding(Parameters.CodePage);

		private DateTime _clock = DateTime.Now;
		private DateTime _clockSetAt = DateTime.UtcNow;

		/// <summary>
		/// Locked while a request is answered; lock it to change several members at once.
		/// </summary>
		public object SyncRoot { get; } = new object();

		public Device Device { get; set; } = Device.Srf;

		public string HardwareVersion { get; set; } = string.Empty;

		/// <summary>
		/// The configured sensor count of each circuit.
		/// </summary>
		public byte[] CircuitLengths { get; set; } = new byte[0];

		/// <summary>
		/// The circuits; the index is the circuit ID. Writing longer circuit lengths adds empty circuits.
		/// </summary>
		public List<CircuitState> Circuits { get; set; } = new List<CircuitState>();

		/// <summary>
		/// The device time; it runs on with real time from when it was set.
		/// </summary>
		public DateTime Clock
		{
			get => _clock + (DateTime.UtcNow - _clockSetAt);
			set
			{
				_clock = value;
				_clockSetAt = DateTime.UtcNow;
			}
		}

		public byte InvalidDataSeconds { get; set; }

		/// <summary>
		/// Teach-in log slots of six bytes (see <see cref="TeachRecord"/>); all 0xFF when unwritten.
		/// </summary>
		public byte[][] TeachLog { get; set; } = EmptyLog(Bounds.MaximumTeachDataCount, TeachRecordLength);

		/// <summary>
		/// Slot of the newest teach-in record.
		/// </summary>
		public byte TeachPosition { get; set; }

		/// <summary>
		/// Error log slots of eight bytes (see <see cref="ErrorRecord"/>); all 0xFF when unwritten.
		/// </summary>
		public byte[][] ErrorLog { get; set; } = EmptyLog(Bounds.MaximumErrorDataCount, ErrorRecordLength);

		/// <summary>
		/// Slot of the newest error record.
		/// </summary>
		public ushort ErrorPosition { get; set; }

		/// <summary>
		/// SCR supply voltage in V, sent in steps of 0.1 V.
		/// </summary>
		public double ScrVoltage { get; set; }

		/// <summary>
		/// SCR temperature in °C, sent in steps of 0.1 °C.
		/// </summary>
		public double ScrTemperature { get; set; }

		public string ScrSoftwareNumber { get; set; } = string.Empty;

		/// <summary>
		/// The SCR switch cycle counters; null when the device lacks them and answers their
		/// commands with <see cref="RequestSuccess.UnknownCommand"/>.
		/// </summary>
		public ScrCountsResult ScrCounts { get; set; }

		/// <summary>
		/// The next this many requests are answered with a <see cref="RequestSuccess.Busy"/> acknowledgement.
		/// </summary>
		public int BusyAnswers { get; set; }

		/// <summary>
		/// When set, gets one line for each request answered.
		/// </summary>
		public TextWriter Log { get; set; }

		/// <summary>
		/// A small device: an SCR-DI with counters, two circuits of three and two sensors, three
		/// teach-in records and four error records.
		/// </summary>
		public static SrfDevice CreateDefault()
		{
			var now = DateTime.Now;
			var device = new SrfDevice
			{
				Device = Device.ScrDi,
				HardwareVersion = "SCR-DI HW 2.1",
				CircuitLengths = new byte[] { 3, 2 },
				Circuits =
				{
					new CircuitState
					{
						Name = "Circuit 1", Info = "Hall A", MachineName = "Press 1", MachinePosition = "Entry",
						Sensors =
						{
							new SensorState { Name = "Door 1", Position = "Front left", DoorOpenCount = 1024 },
							new SensorState { Name = "Door 2", Position = "Front right", IsOpen = true, DoorOpenCount = 877 },
							new SensorState { Name = "Emergency stop", Position = "Panel", Device = Device.SRF37StartContactGroup, IsPreviousSensorOpen = true },
						},
					},
					new CircuitState
					{
						Name = "Circuit 2", Info = "Hall B", MachineName = "Robot cell", MachinePosition = "Back",
						Sensors =
						{
							new SensorState { Name = "Junction box", Position = "Rear wall", Device = Device.SrfJBoxWayfider },
							new SensorState { Name = "Door 3", Position = "Gate", SupplyVoltage = 23.6, Temperature = -4.5, DoorOpenCount = 15 },
						},
					},
				},
				ScrVoltage = 24.2,
				ScrTemperature = 36.5,
				ScrSoftwareNumber = "SW 1.04",
				ScrCounts = new ScrCountsResult(15230, 412),
			};
			device.TeachLog[0] = TeachRecord(0, 0, now.AddDays(-3));
			device.TeachLog[1] = TeachRecord(0, 1, now.AddDays(-2));
			device.TeachLog[2] = TeachRecord(1, 1, now.AddDays(-1));
			device.TeachPosition = 2;
			device.ErrorLog[0] = ErrorRecord(ErrorFlags.Restart, 0, 0, now.AddHours(-30));
			device.ErrorLog[1] = ErrorRecord(ErrorFlags.ErrWrongTrigger, 0, 1, now.AddHours(-20));
			device.ErrorLog[2] = ErrorRecord(ErrorFlags.ErrUbTooLow | ErrorFlags.Err24VOperation, 1, 1, now.AddHours(-10));
			device.ErrorLog[3] = ErrorRecord(ErrorFlags.ErrTriggerNearEdgeOfDetectionRange, 1, 0, now.AddHours(-1));
			device.ErrorPosition = 3;
			return device;
		}

		/// <summary>
		/// A teach-in log record: circuit (upper three bits) and sensor (lower five bits), then the
		/// last five timestamp bytes.
		/// </summary>
		public static byte[] TeachRecord(int circuit, int sensor, DateTime time) =>
			new[] { CircuitAndSensor(circuit, sensor) }.Concat(LogTimestamp(time)).ToArray();

		/// <summary>
		/// An error log record: the flags big-endian, circuit and sensor, then the last five timestamp bytes.
		/// </summary>
		public static byte[] ErrorRecord(ErrorFlags flags, int circuit, int sensor, DateTime time) =>
			new[] { (byte)((ushort)flags >> 8), (byte)flags, CircuitAndSensor(circuit, sensor) }.Concat(LogTimestamp(time)).ToArray();

		/// <summary>
		/// Connects a program to this device over an in-memory line and serves it until the
		/// program side is closed or <paramref name="token"/> is cancelled.
		/// </summary>
		public Stream Connect(CancellationToken token = default(CancellationToken))
		{
			LoopbackStream.CreatePair(out var programSide, out var deviceSide);
			ServeAsync(deviceSide, token).ContinueWith(serving => deviceSide.Dispose(), TaskScheduler.Default);
			return programSide;
		}

		/// <summary>
		/// Reads request frames from <paramref name="stream"/> and answers each, until the stream
		/// ends or <paramref name="token"/> is cancelled. Bytes that start no request are skipped.
		/// </summary>
		public async Task ServeAsync(Stream stream, CancellationToken token)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));

			try
			{
				while (!token.IsCancellationRequested)
				{
					byte[] start = await ReadBytesAsync(stream, 1, token).ConfigureAwait(false);
					if (start == null)
						return;
					if (start[0] != Frame.RequestStart)
						continue;

					// Request number, command, length; then the content and the checksum.
					byte[] header = await ReadBytesAsync(stream, 3, token).ConfigureAwait(false);
					byte[] rest = header == null ? null : await ReadBytesAsync(stream, header[2] + 1, token).ConfigureAwait(false);
					if (rest == null)
						return;

					byte[] content = rest.Take(header[2]).ToArray();
					bool isValid = rest[header[2]] == Frame.Checksum(start.Concat(header).Concat(content));
					byte[] answer;
					lock (SyncRoot)
						answer = Answer(header[0], (Command)header[1], content, isValid);
					await stream.WriteAsync(answer, 0, answer.Length, token).ConfigureAwait(false);
				}
			}
			catch (Exception) when (token.IsCancellationRequested)
			{
				// Cancelled, or the port was closed while reading.
			}
		}

		private byte[] Answer(byte number, Command command, byte[] content, bool isValid)
		{
			RequestSuccess state;
			if (!isValid)
				state = RequestSuccess.CrcError;
			else if (BusyAnswers > 0)
			{
				BusyAnswers--;
				state = RequestSuccess.Busy;
			}
			else
			{
				try
				{
					byte[] data = Handle(command, content);
					if (data != null)
					{
						Log?.WriteLine($"#{number} {command}: {data.Length} bytes");
						return WithChecksum(new[] { Frame.ResponseStart, number, (byte)data.Length }.Concat(data));
					}
					state = RequestSuccess.Success;
				}
				catch (NotSupportedException)
				{
					state = RequestSuccess.UnknownCommand;
				}
				catch (Exception)
				{
					// Content too short, no such circuit or sensor, an impossible time.
					state = RequestSuccess.ErrorReply;
				}
			}

			Log?.WriteLine($"#{number} {command}: {state}");
			return WithChecksum(new[] { Frame.AckStart, number, (byte)1, (byte)state });
		}

		/// <summary>
		/// Serves one request: the content of the data response for a read, null for a write done.
		/// </summary>
		/// <exception cref="NotSupportedException">The device lacks the command.</exception>
		private byte[] Handle(Command command, byte[] content)
		{
			switch (command)
			{
				case Command.CircuitLengthsRead:
					return CircuitLengths.ToArray();
				case Command.CircuitLengthsWrite:
					CircuitLengths = content.ToArray();
					while (Circuits.Count < CircuitLengths.Length)
						Circuits.Add(new CircuitState());
					return null;
				case Command.DeviceTypeRead:
					return new[] { (byte)Device };
				case Command.HardwareVersionRead:
					return TextBytes(HardwareVersion);
				case Command.CircuitTextRead:
					return TextBytes(Circuits[content[0]].GetText((CircuitText)content[1]));
				case Command.CircuitTextWrite:
					Circuits[content[0]].SetText((CircuitText)content[1], ReadText(content, 2));
					return null;
				case Command.SensorCountRead:
					return new[] { (byte)Circuits[content[0]].Sensors.Count };
				case Command.SensorTextRead:
					return TextBytes(GetSensor(content).GetText((SensorText)content[2]));
				case Command.SensorTextWrite:
					GetSensor(content).SetText((SensorText)content[2], ReadText(content, 3));
					return null;
				case Command.SensorDataRead:
					return GetSensor(content).GetDataBytes();
				case Command.DoorOpenCountRead:
					return BigEndian(GetSensor(content).DoorOpenCount, 4);
				case Command.DoorOpenCountReset:
					GetSensor(content).DoorOpenCount = 0;
					return null;
				case Command.TimestampRead:
					return ((TimeStamp)Clock).Bytes;
				case Command.TimestampWrite:
					Clock = (DateTime)new TimeStamp { Bytes = content };
					return null;
				case Command.InvalidDataTimeRead:
					return new[] { InvalidDataSeconds };
				case Command.TeachDataPositionRead:
					return new[] { TeachPosition };
				case Command.TeachDataRead:
					return GetSlot(TeachLog, content[0], TeachRecordLength);
				case Command.ErrorDataPositionRead:
					return BigEndian(ErrorPosition, 2);
				case Command.ErrorDataRead:
					return GetSlot(ErrorLog, (content[0] << 8) | content[1], ErrorRecordLength);
				case Command.ScrServiceDataRead:
					return BigEndian((ushort)Math.Round(ScrVoltage * 10), 2)
						.Concat(BigEndian((ushort)(short)Math.Round(ScrTemperature * 10), 2))
						.Concat(TextBytes(ScrSoftwareNumber)).ToArray();
				case Command.ScrCountsRead:
					if (ScrCounts == null)
						throw new NotSupportedException();
					return BigEndian(ScrCounts.SafetyRelaySwitchCycleCount, 4).Concat(BigEndian(ScrCounts.ExternalFeedbackCircuitSwitchCycleCount, 4)).ToArray();
				case Command.ScrExternalFeedbackCounterReset:
					if (ScrCounts == null)
						throw new NotSupportedException();
					ScrCounts = new ScrCountsResult(ScrCounts.SafetyRelaySwitchCycleCount, 0);
					return null;
				default:
					throw new NotSupportedException();
			}
		}

		private SensorState GetSensor(byte[] content) => Circuits[content[0]].Sensors[content[1]];

		/// <summary>
		/// A log slot; a slot outside the log or never set reads as unwritten (0xFF).
		/// </summary>
		private static byte[] GetSlot(byte[][] log, int slot, int length)
		{
			byte[] record = slot < log.Length ? log[slot] : null;
			return (record ?? new byte[0]).Concat(Enumerable.Repeat((byte)0xFF, length)).Take(length).ToArray();
		}

		private static byte[][] EmptyLog(int slots, int length) =>
			Enumerable.Range(0, slots).Select(slot => Enumerable.Repeat((byte)0xFF, length).ToArray()).ToArray();

		private static byte CircuitAndSensor(int circuit, int sensor) => (byte)((circuit << 5) | (sensor & 0x1F));

		private static IEnumerable<byte> LogTimestamp(DateTime time) => ((TimeStamp)time).Bytes.Skip(1);

		private static byte[] BigEndian(uint value, int length) =>
			Enumerable.Range(0, length).Select(i => (byte)(value >> (8 * (length - 1 - i)))).ToArray();

		private static byte[] TextBytes(string text) =>
			TextEncoding.GetBytes(text ?? string.Empty).Concat(Enumerable.Repeat((byte)0, TextLength)).Take(TextLength).ToArray();

		/// <summary>
		/// A written text: the bytes from <paramref name="index"/> up to the first 0x00 or 0xFF, at most <see cref="TextLength"/>.
		/// </summary>
		private static string ReadText(byte[] content, int index)
		{
			if (content.Length < index)
				throw new FormatException("The request lacks its text.");
			return TextEncoding.GetString(content.Skip(index).TakeWhile(b => b != 0 && b != 0xFF).Take(TextLength).ToArray());
		}

		private static byte[] WithChecksum(IEnumerable<byte> frame)
		{
			var bytes = frame.ToList();
			bytes.Add(Frame.Checksum(bytes));
			return bytes.ToArray();
		}

		/// <summary>
		/// Reads exactly <paramref name="count"/> bytes; null when the stream ends first.
		/// </summary>
		private static async Task<byte[]> ReadBytesAsync(Stream stream, int count, CancellationToken token)
		{
			var bytes = new byte[count];
			int read = 0;
			while (read < count)
			{
				int received = await stream.ReadAsync(bytes, read, count - read, token).ConfigureAwait(false);
				if (received == 0)
					return null;
				read += received;
			}
			return bytes;
		}
	}
}
