/*
 * Manages one serial connection to a device and turns its replies into typed values. The port list
 * comes from a WMI query of Win32_SerialPort. It is rebuilt at construction and whenever either
 * device-change watcher fires, and the selected Port is corrected to match it. ConnectAsync opens
 * the port and subscribes a ResponseParsingService over the port stream, forwarding every parsed
 * packet, error and completion into _subject. The read and write methods each build a
 * RequestSender over that same stream and subject, send one request, await the reply using
 * Timeout, and decode its content. They require an open port, so ConnectAsync must run first;
 * Disconnect, CleanUp and Dispose tear the subscription down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Results;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.Utilities;

using Unclassified.TxLib;

namespace Gardanix.SRF.Diagnostic.WPF.Services
{
	[DebuggerDisplay("{" + nameof(Port) + "}, " +  nameof(IsConnected) + " = {" + nameof(IsConnected) + "}")]
	internal class CommunicationService : ObservableObject, ICommunicationService
	{
		#region Constants

		/// <summary>
		/// Nachgestellter Nummerteil wird entfernt.
		/// </summary>
		private const string DEFAULT_PORT = "COM";

		#endregion

		#region Backing fields

		/// <summary>
		/// Both watchers only log and re-run UpdatePorts from their own event threads; Dispose
		/// stops and disposes them.
		/// </summary>
		private readonly ManagementEventWatcher _serialPortInsertionWatcher, _serialPortRemovalWatcher;

		/// <summary>
		/// Replaced with a fresh subject on every ConnectAsync, so senders created afterwards
		/// observe only the new session's packets; the parser handlers push packets, errors and
		/// completion into it.
		/// </summary>
		private ISubject<IResponsePacket> _subject;
		private ResponseParsingService _responseParser;
		private IObservable<IResponsePacket> _responses;
		private IDisposable _responseSubscription = null;
		private bool _disposed = false;

		#endregion

		#region Fields

		/// <summary>
		/// Starts as an empty array so SequenceEqual, Contains and Any work before the first scan;
		/// it is only ever replaced as a whole, never changed in place.
		/// </summary>
		private IEnumerable<string> _availablePorts = new string[0];

		private readonly object _portsLock = new object();

		#endregion

		#region Properties

		/// <summary>
		/// Der zu verwendende <see cref="SerialPort"/>.
		/// </summary>
		private SerialPort SerialPort { get; } = new SerialPort(DEFAULT_PORT, 115200, Parity.None, 8, StopBits.One);

		#endregion

		/// <summary>
		/// UpdatePorts runs before the watchers start, so a port can already be preselected when
		/// the object is built. From then on the handlers may call UpdatePorts on watcher threads
		/// at the same time as UI code.
		/// </summary>
		public CommunicationService()
		{
			UpdatePorts();
			
			// Erstelle einen Watcher, der Bescheid bekommt, wenn 'ne neue Schnittstelle erkannt wird oder eine wegfällt
			var insertQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
			var removeQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
			_serialPortInsertionWatcher = new ManagementEventWatcher(insertQuery);
			_serialPortRemovalWatcher = new ManagementEventWatcher(removeQuery);
			_serialPortInsertionWatcher.EventArrived += (sender, e) =>
			{
				this.Log(LogLevel.Trace, "Neuer COM-Port erkannt.", nameof(CommunicationService));
				UpdatePorts();
			};
			_serialPortRemovalWatcher.EventArrived += (sender, e) =>
			{
				this.Log(LogLevel.Trace, "COM-Port entfernt.", nameof(CommunicationService));
				UpdatePorts();
			};
			_serialPortInsertionWatcher.Start();
			_serialPortRemovalWatcher.Start();
		}

		/// <inheritdoc/>
		public Task ConnectAsync()
		{
			// CanConnect also rejects the "COM" placeholder and any port name not in the current
			// list.
			if (!CanConnect)
				throw new InvalidOperationException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.NoPortSelectedInvalidOperationException.Message"));

			this.Log(LogLevel.Trace, "Stelle Verbindung her", nameof(ConnectAsync));

			// Starte Lesethread
			try
			{
				// Disposes any subscription and response sequence left from an earlier session, so
				// old handlers no longer receive packets before the new subject is created.
				CleanupResponseParser();

				SerialPort.Open();

				_subject = new Subject<IResponsePacket>();
				// The parser gets a delegate rather than a value, so each call reads the port's
				// open state as it is at that moment.
				_responseParser = new ResponseParsingService(() => IsConnected);
				_responses = _responseParser.ReadResponses(SerialPort.BaseStream);
				_responseSubscription = _responses.Subscribe(ResponseParser_ResponseReceived, ResponseParser_Error, ResponseParser_Completed);
			}
			finally
			{
				// Runs even when Open throws, so commands and IsConnected bindings are refreshed
				// on failure too; the exception still propagates.
				CommandManager.InvalidateRequerySuggested();
				OnPropertyChanged(nameof(IsConnected));
			}

			// All work is synchronous, so an already completed task is returned.
			return Task.CompletedTask;
		}

		/// <inheritdoc/>
		public void Disconnect()
		{
			this.Log(LogLevel.Trace, "Trenne Verbindung", nameof(Disconnect));

			// Stoppe Lesethread
			try
			{
				// The response subscription is disposed before the port is closed.
				CleanupResponseParser();

				SerialPort.Close();
			}
			finally
			{
				CommandManager.InvalidateRequerySuggested();
				OnPropertyChanged(nameof(IsConnected));
			}
		}

		/// <summary>
		/// Lazy iterator: each ManagementObject is disposed right after its DeviceID is yielded,
		/// and the searcher and result collection are disposed when enumeration ends. UpdatePorts
		/// forces a full pass with ToArray.
		/// </summary>
		private IEnumerable<string> GetPorts()
		{
			// Hole alle verfügbaren USB-RS232-Umsetzer
			using (var mos = new ManagementObjectSearcher("SELECT * FROM Win32_SerialPort"))
			using (var results = mos.Get())
				foreach (ManagementObject mo in results)
					using (mo)
						yield return mo["DeviceID"].ToString();
		}

		/// <summary>
		/// Aktualisiert die Liste der verfügbaren COM-Ports.
		/// </summary>
		public void UpdatePorts()
		{
			// The port watchers raise their events on their own threads, so the comparison and
			// replacement of the list are serialized here on one lock object that is never replaced.
			lock (_portsLock)
			{
				var ports = GetPorts().ToArray();
				// Compares content and order, so a reordered but otherwise identical list still
				// counts as a change.
				if (!AvailablePorts.SequenceEqual(ports))
				{
					this.Log(LogLevel.Info, $"Vorhandene Ports => vorher: {string.Join(", ", AvailablePorts).ReplaceLast(", ", " & ")}, jetzt: {string.Join(", ", ports).ReplaceLast(", ", " & ")}", nameof(UpdatePorts));
					AvailablePorts = ports;
				}
			}

			// This selection step runs outside the lock. Example: the list shrinks from COM3, COM4
			// to COM4 while COM3 is open, so Disconnect runs first (the Port setter throws while
			// connected) and Port then becomes COM4.
			if (AvailablePorts.Any())  //Mindestens ein Port vorhanden,...
			{
				this.Log(LogLevel.Info, $"Prüfe, ob ausgewählter Port ({(!string.IsNullOrWhiteSpace(Port) ? Port : "<null>")}) noch in Liste vorhanden ist", nameof(UpdatePorts));
				if (!AvailablePorts.Contains(Port))  //...ABER ausgewählter Port ist verschwunden
				{
					this.Log(LogLevel.Info, "Port ist nicht mehr in Liste vorhanden.", nameof(UpdatePorts));
					if (IsConnected)
					{
						this.Log(LogLevel.Info, "Trenne Verbindung", nameof(UpdatePorts));
						Disconnect();
					}

					//Wähle den 1. verfügbaren aus, falls vorhanden
					Port = AvailablePorts.First();
					this.Log(LogLevel.Info, $"Neuer Port wird vorausgewählt: {Port}", nameof(UpdatePorts));
				}
			}
			else if (!IsConnected)  //Kein Port vorhanden, aber Port bleibt auf Defaultwert
			{
				// Resets to the "COM" placeholder, which CanConnect rejects, so connecting stays
				// disabled until a port appears.
				Port = DEFAULT_PORT;
			}

			// Refreshes CanExecute of the bound commands after any selection change.
			CommandManager.InvalidateRequerySuggested();
		}

		/// <inheritdoc/>
		public async Task<string> GetStringAsync(IReadRequest request)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));
			if (!IsConnected)
				throw new InvalidOperationException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.NotConnectedInvalidOperationException.Message"));

			// A new sender per call, but every sender shares the one stream and subject of the
			// current session.
			var sender = new RequestSender(SerialPort.BaseStream, _subject);

			var response = (ResponsePacket)await sender.SendRequestAsync(request).TimeoutAfter(Timeout).ConfigureAwait(false);

			// Only bytes before the first 0 or 255 are decoded with the configured code page; for
			// content 41 42 00 43 only the first two bytes form the string. The cast requires a
			// ResponsePacket reply and throws InvalidCastException for any other packet type.
			var result = System.Text.Encoding.GetEncoding(Parameters.CodePage).GetString(response.Content.TakeWhile(character => character != 0 && character != 255).ToArray());
			this.Log(LogLevel.Info, $"Gebe '{result}' zurück.", nameof(GetStringAsync));
			return result;
		}

		/// <inheritdoc/>
		public async Task<byte> GetByteAsync(IReadRequest request)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));
			if (!IsConnected)
				throw new InvalidOperationException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.NotConnectedInvalidOperationException.Message"));

			var sender = new RequestSender(SerialPort.BaseStream, _subject);

			var response = await sender.SendRequestAsync(request).TimeoutAfter(Timeout).ConfigureAwait(false);

			// A data reply yields its first content byte, an acknowledgement yields its state as a
			// byte, and any other packet type raises InvalidDataException.
			switch (response)
			{
				case ResponsePacket packet:
					return packet.Content[0];

				case AckPacket ackPacket:
					return (byte)ackPacket.State;

				default:
					throw new InvalidDataException();
			}
		}

		/// <inheritdoc/>
		public async Task<byte[]> GetBytesAsync(IReadRequest request)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));
			if (!IsConnected)
				throw new InvalidOperationException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.NotConnectedInvalidOperationException.Message"));

			var sender = new RequestSender(SerialPort.BaseStream, _subject);

			var response = (ResponsePacket)await sender.SendRequestAsync(request).TimeoutAfter(Timeout).ConfigureAwait(false);

			return response.Content;
		}

		/// <inheritdoc/>
		public async Task<SensorData> GetSensorDataAsync(SensorDataReadRequest request)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));
			if (!IsConnected)
				throw new InvalidOperationException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.NotConnectedInvalidOperationException.Message"));

			var sender = new RequestSender(SerialPort.BaseStream, _subject);

			var response = (ResponsePacket)await sender.SendRequestAsync(request).TimeoutAfter(Timeout).ConfigureAwait(false);

			return SensorData.FromBytes(response.Content);
		}

		/// <inheritdoc/>
		public async Task<uint> GetDoorOpenCountAsync(DoorOpenCountReadRequest request)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));
			if (!IsConnected)
				throw new InvalidOperationException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.NotConnectedInvalidOperationException.Message"));

			var sender = new RequestSender(SerialPort.BaseStream, _subject);

			var response = (ResponsePacket)await sender.SendRequestAsync(request).TimeoutAfter(Timeout).ConfigureAwait(false);

			//big endian -> little endian (falls nötig)
			if (BitConverter.IsLittleEndian)
				Array.Reverse(response.Content, 0, 4);
			// The device sends the count big-endian, so the first four bytes are reversed in place
			// on little-endian hosts; 00 00 01 02 becomes 258.
			return BitConverter.ToUInt32(response.Content, 0);
		}

		/// <inheritdoc/>
		public async Task<TeachDataResult> GetTeachDataAsync(int? lastPosition = null, IProgress<double> progress = default)
		{
			if (!IsConnected)
				throw new InvalidOperationException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.NotConnectedInvalidOperationException.Message"));

			progress?.Report(0);

			// The reply may also be an acknowledgement, in which case its state byte is taken as
			// the position.
			int position = await GetByteAsync(new TeachDataPositionReadRequest()).ConfigureAwait(false);
			// A position outside the slots 0 to MaximumTeachDataCount - 1 is treated as 0.
			if (position >= Bounds.MaximumTeachDataCount)
				position = 0;

			// Number of slots written since lastPosition, wrapping around the slot ring; the outer
			// modulo makes a negative difference positive. With 10 slots, position 2 and
			// lastPosition 8 give ((2 - 8) % 10 + 10) % 10 = 4. Equal positions give 0, so nothing
			// is read; without lastPosition every slot is read.
			int teachDataToReadCount = lastPosition.HasValue
				? ((position - lastPosition.Value) % Bounds.MaximumTeachDataCount + Bounds.MaximumTeachDataCount) % Bounds.MaximumTeachDataCount
				: Bounds.MaximumTeachDataCount;

			this.Log(LogLevel.Info, $"Lese {teachDataToReadCount} Teach-Datensätze ein...", nameof(GetTeachDataAsync));

			//Anteil (0...1) des einzelnen Datensatzes am Einlesevorgang bestimmen
			double progressPerRequest = 1.0 / teachDataToReadCount;
			double currentProgress = 0.0;
			var teachData = new List<TeachData>();

			var sender = new RequestSender(SerialPort.BaseStream, _subject);
			var currentPosition = position;
			// Reads downward from the device position, wrapping from slot 0 to the highest slot.
			while (teachDataToReadCount > 0)
			{
				var request = new TeachDataReadRequest()
				{
					Position = (byte)currentPosition
				};
				var response = (ResponsePacket)await sender.SendRequestAsync(request).TimeoutAfter(Timeout).ConfigureAwait(false);

				// A record whose last five bytes are all 255 ends the whole read, not just this
				// record.
				if (response.Content.TakeLast(5).All(digit => digit == 255))  //Zeitstempel ungültig? => Abbruch!
				{
					this.Log(LogLevel.Info, "Teach-Datensatz enthält ungültigen Zeitstempel => Abbruch des Einlesevorgangs!", nameof(GetTeachDataAsync));
					break;
				}

				teachData.Add(TeachData.FromBytes(response.Content));

				currentProgress += progressPerRequest;
				progress?.Report(currentProgress);

				teachDataToReadCount--;
				if (--currentPosition < 0)
					currentPosition = Bounds.MaximumTeachDataCount - 1;
			}

			progress?.Report(1);

			// The device position is returned with the records so a caller can pass it back as
			// lastPosition next time.
			return new TeachDataResult(position, teachData.AsEnumerable());
		}

		/// <inheritdoc/>
		public async Task<ErrorDataResult> GetErrorDataAsync(IProgress<double> progress = default)
		{
			if (!IsConnected)
				throw new InvalidOperationException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.NotConnectedInvalidOperationException.Message"));

			progress?.Report(0);

			// Failures inside the try block are not thrown; they are returned in the result
			// together with the records read so far. Only the connection check throws.
			int position = 0;
			var errorData = new List<ErrorData>();
			Exception exception = null;
			try
			{
				//Fehlerdatensatzlänge erfragen
				var validErrorDataLengths = new[] { 8, 32 };
				// The reply length to an unpositioned request selects the format: 8 bytes means
				// one record per packet, 32 means four 8-byte records per packet.
				var responseLength = (await GetBytesAsync(new ErrorDataReadRequest()).ConfigureAwait(false)).Length;
				if (!validErrorDataLengths.Contains(responseLength))
					throw new InvalidDataException("Ungültige Fehlerdatenantwortlänge.");
				bool isChunked = responseLength == 32;

				//Fehlerdatenposition erfragen
				var positionResponse = await GetBytesAsync(new ErrorDataPositionReadRequest()).ConfigureAwait(false);
				if (BitConverter.IsLittleEndian)  //big endian -> little endian (falls nötig)
					Array.Reverse(positionResponse, 0, 2);
				// Two-byte big-endian position, so 01 2C becomes 300; values outside the slot
				// range fall back to 0.
				position = BitConverter.ToUInt16(positionResponse, 0);
				if (position >= Bounds.MaximumErrorDataCount)
					position = 0;

				this.Log(LogLevel.Info, $"Position: {position}", nameof(GetErrorDataAsync));

				//Fehlerdatensätze holen
				int errorDataToReadCount = Bounds.MaximumErrorDataCount;
				// Integer division, so the packet count is MaximumErrorDataCount / 4.
				if (isChunked)
					errorDataToReadCount /= 4;  //Bei chunked werden 4 Datensätze in einem Paket übertragen
				this.Log(LogLevel.Info, $"Lese {errorDataToReadCount} Fehlerdatensätze ein...", nameof(GetErrorDataAsync));

				var sender = new RequestSender(SerialPort.BaseStream, _subject);
				var currentPosition = position;
				if (isChunked)
				{
					var unsortedErrorData = new List<ErrorData>();

					// The chunked format is read in ascending packet order from 0, whatever the
					// device position is.
					currentPosition = 0;
					while (currentPosition < errorDataToReadCount)
					{
						var request = new ErrorDataReadRequest()
						{
							Position = (ushort)currentPosition
						};
						var response = (ResponsePacket)await sender.SendRequestAsync(request).TimeoutAfter(Timeout).ConfigureAwait(false);

						for (int i = 0; i < 4; i++)
						{
							// Record i of the packet is content bytes i*8 to i*8+7. Its slot is
							// packet*4 + i, so packet 2, record 3 is slot 11. Records that fail to
							// parse are logged and skipped.
							var bytes = response.Content.Skip(i * 8).Take(8).ToArray();
							if (!bytes.All(digit => digit == 255))  //Ungültiger Datensatz (gefüllt mit 0xFF)?
							{
								try
								{
									ErrorData parsedData = ErrorData.FromBytes(bytes);
									parsedData.Position = currentPosition * 4 + i;
									unsortedErrorData.Add(parsedData);
								}
								catch (Exception ex)
								{
									this.Log(ex, LogLevel.Error, nameof(GetErrorDataAsync));
								}
							}
						}

						// Progress after each packet is (packet + 1) / packet count, reaching 1 on
						// the last one.
						progress?.Report((1.0 / errorDataToReadCount) * (currentPosition + 1));

						currentPosition++;
					}

					// The records are in slot order, so the newest is the last one at or before the
					// device position; that slot itself may be empty or unparsable. Without one, index
					// is -1 and the list is simply taken from its end.
					var index = unsortedErrorData.FindLastIndex(e => e.Position <= position);

					// Emits from the found record back to slot 0, then from the list's end down to
					// just after it. Example: slots 0, 1, 2, 5, 6 with device position 3 give
					// index 2 and the order 2, 1, 0, 6, 5.
					for (int i = index; i >= 0; i--)
						errorData.Add(unsortedErrorData[i]);
					for (int i = unsortedErrorData.Count - 1; i > index; i--)
						errorData.Add(unsortedErrorData[i]);
				}
				else
				{
					// An all-255 record is skipped, and a valid one resets the counter; the third
					// empty record in a row stops reading.
					int emptyCount = 0;
					int alreadyReadCount = 0;
					while (errorDataToReadCount > 0)
					{
						var request = new ErrorDataReadRequest()
						{
							Position = (ushort)currentPosition
						};
						var response = (ResponsePacket)await sender.SendRequestAsync(request).TimeoutAfter(Timeout).ConfigureAwait(false);

						bool isValid = true;
						if (response.Content.All(digit => digit == 255))  //Ungültiger Datensatz (gefüllt mit 0xFF)?
						{
							this.Log(LogLevel.Info, "Fehlerdatensatz ungültig => Abbruch des Einlesevorgangs!", nameof(GetErrorDataAsync));
							if (++emptyCount > 2)
								break;
							isValid = false;
						}
						else
							emptyCount = 0;

						if (isValid)
						{
							try
							{
								// Only FormatException is caught here; other parse exceptions
								// reach the outer catch and end the read.
								ErrorData parsedData = ErrorData.FromBytes(response.Content);
								parsedData.Position = currentPosition;
								errorData.Add(parsedData);
							}
							catch (FormatException ex)
							{
								this.Log(ex, LogLevel.Error, nameof(GetErrorDataAsync));
							}
						}

						// Progress is measured against all slots, not against the remaining count.
						progress?.Report((1.0 / Bounds.MaximumErrorDataCount) * (++alreadyReadCount));

						errorDataToReadCount--;
						if (--currentPosition < 0)
							currentPosition = Bounds.MaximumErrorDataCount - 1;
					}
				}

				progress?.Report(1);
			}
			catch (Exception ex)
			{
				this.Log(ex, LogLevel.Error, nameof(GetErrorDataAsync));
				exception = ex;
			}

			return new ErrorDataResult(errorData.AsEnumerable(), exception);
		}

		/// <inheritdoc/>
		public async Task<DateTime> GetTimestampAsync()
		{
			if (!IsConnected)
				throw new InvalidOperationException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.NotConnectedInvalidOperationException.Message"));

			var sender = new RequestSender(SerialPort.BaseStream, _subject);

			var response = (ResponsePacket)await sender.SendRequestAsync(new TimestampReadRequest()).TimeoutAfter(Timeout).ConfigureAwait(false);

			// The content is wrapped in a read-only stream and read as a TimeStamp struct, which
			// the cast converts to a DateTime.
			using (var memoryStream = new MemoryStream(response.Content, false))
			using (var reader = new BinaryReader(memoryStream))
			{
				return (DateTime)await reader.ReadStructAsync<TimeStamp>().TimeoutAfter(Timeout).ConfigureAwait(false);
			}
		}

		/// <inheritdoc/>
		public async Task SendRequestAsync(IWriteRequest request)
		{
			if (!IsConnected)
				throw new InvalidOperationException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.NotConnectedInvalidOperationException.Message"));

			var sender = new RequestSender(SerialPort.BaseStream, _subject);

			// The reply is awaited but discarded, so only failures and timeouts reach the caller.
			await sender.SendRequestAsync(request).TimeoutAfter(Timeout).ConfigureAwait(false);
		}

		/// <inheritdoc/>
		public void CleanUp() => CleanupResponseParser();

		/// <summary>
		/// Bereinigt den ResponseParser.
		/// </summary>
		private void CleanupResponseParser()
		{
			// Each disposal step ignores ObjectDisposedException and logs other errors. Its field
			// is cleared in finally, so repeated calls skip steps that were already done.
			try
			{
				_responseSubscription?.Dispose();
			}
			catch (ObjectDisposedException)
			{ }
			catch (Exception ex)
			{
				this.Log(ex, LogLevel.Error, nameof(CleanupResponseParser));
			}
			finally
			{
				_responseSubscription = null;
			}

			if (_responses != null)
			{
				try
				{
					(_responses as IDisposable)?.Dispose();
				}
				catch (ObjectDisposedException)
				{ }
				catch (Exception ex)
				{
					this.Log(ex, LogLevel.Error, nameof(CleanupResponseParser));
				}
				finally
				{
					_responses = null;
				}
			}

			_responseParser = null;
		}

		#region Event Handling

		private void ResponseParser_ResponseReceived(IResponsePacket packet)
		{
			this.Log(LogLevel.Debug, string.Empty, nameof(ResponseParser_ResponseReceived));

			if (packet == null)
			{
				this.Log(LogLevel.Info, "Es wurde kein Paket übergeben.", nameof(ResponseParser_ResponseReceived));
			}
			else
			{
				if (packet is AckPacket ackPacket)
				{
					if (ackPacket.IsValid())
						this.Log(LogLevel.Info, $"RequestNumber: {ackPacket.RequestNumber}, State: {ackPacket.State}", nameof(ResponseParser_ResponseReceived));
					else
						this.Log(LogLevel.Debug, "Das Bestätigungspaket ist nicht gültig.", nameof(ResponseParser_ResponseReceived));
				}

				if (packet is ResponsePacket responsePacket)
				{
					if (responsePacket.IsValid())
						this.Log(LogLevel.Info, $"Length: {responsePacket.Length}, RequestNumber: {responsePacket.RequestNumber}, Content: {string.Join(", ", responsePacket.Content.Select(b => $"0x{b:X2}"))}", nameof(ResponseParser_ResponseReceived));
					else
						this.Log(LogLevel.Debug, "Das Antwortpaket ist nicht gültig.", nameof(ResponseParser_ResponseReceived));
				}
			}

			// Every packet, including null and invalid ones, is forwarded, so senders waiting on
			// the subject see them too.
			_subject.OnNext(packet);
		}

		private void ResponseParser_Error(Exception exception)
		{
			this.Log(exception, LogLevel.Error, nameof(ResponseParser_Error));
			// The error terminates the subject before Disconnect disposes the subscription and
			// closes the port.
			_subject.OnError(exception);
			Disconnect();
		}

		private void ResponseParser_Completed()
		{
			this.Log(LogLevel.Trace, "Der ResponseParser ist fertig.", nameof(ResponseParser_Completed));
			// Completion ends the subject and drops the subscription, but the port itself stays
			// open.
			_subject.OnCompleted();
			CleanupResponseParser();
		}

		#endregion

		#region IDisposable Support

		/// <summary>
		/// The _disposed flag makes later calls do nothing. The subscription is removed before the
		/// port is disposed, and the watchers are stopped before they are disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					CleanupResponseParser();
					_serialPortInsertionWatcher.Stop();
					_serialPortRemovalWatcher.Stop();
					_serialPortInsertionWatcher.Dispose();
					_serialPortRemovalWatcher.Dispose();
					SerialPort.Dispose();
				}

				_disposed = true;
			}
		}

		/// <summary>
		/// This code added to correctly implement the disposable pattern.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		#endregion

		#region ICommunicationService implementations

		#region ICommunicationService.IsConnected
		/// <inheritdoc/>
		public bool IsConnected => SerialPort.IsOpen;
		#endregion

		#region ICommunicationService.CanConnect
		/// <inheritdoc/>
		public bool CanConnect => !IsConnected && !string.IsNullOrWhiteSpace(Port) && Port != DEFAULT_PORT && AvailablePorts.Contains(Port);
		#endregion

		#region ICommunicationService.AvailablePorts
		/// <inheritdoc/>
		public IEnumerable<string> AvailablePorts
		{
			get => _availablePorts;
			private set
			{
				// Equals on two arrays compares references, so each newly assigned array raises
				// all three notifications.
				if (Equals(_availablePorts, value)) return;
				_availablePorts = value;
				OnPropertyChanged(nameof(CanConnect));  //Weil sich hierdurch die Auswählbarkeit des Ports ändert
				OnPropertyChanged(nameof(Port));  //Weil sich Port ändert, wenn bisher keiner gewählt wurde
				OnPropertyChanged(nameof(AvailablePorts));
			}
		}
		#endregion

		#region ICommunicationService.Port
		/// <inheritdoc/>
		public string Port
		{
			get
			{
				// When no port name is set, the first available port is reported, or null if there
				// is none.
				if (string.IsNullOrWhiteSpace(SerialPort.PortName))  //Noch kein Port ausgewählt?
					return AvailablePorts.FirstOrDefault();

				return SerialPort.PortName;
			}
			set
			{
				// Compares against the getter's value, so assigning the port it already reports
				// does nothing. Changing the port while connected throws.
				if (string.Equals(Port, value, StringComparison.Ordinal)) return;
				if (IsConnected)
					throw new InvalidOperationException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.DisconnectFirstInvalidOperationException.Message"));

				SerialPort.PortName = value;

				OnPropertyChanged(nameof(CanConnect));  //Weil sich hierdurch die Auswählbarkeit des Ports ändert
				OnPropertyChanged(nameof(Port));
			}
		}
		#endregion

		#region ICommunicationService.Timeout
		/// <summary>
		/// Default wait for each reply is two seconds.
		/// </summary>
		private TimeSpan _timeout = TimeSpan.FromSeconds(2);

		/// <inheritdoc/>
		public TimeSpan Timeout
		{
			get => _timeout;
			set
			{
				if (EqualityComparer<TimeSpan>.Default.Equals(_timeout, value))
					return;

				const int minTimeoutInMilliseconds = 60;
				// Values below 60 ms are rejected before anything is stored.
				if (value.TotalMilliseconds < minTimeoutInMilliseconds)
					throw new ArgumentOutOfRangeException(Tx.T("SRF.Diagnostic.WPF:Services.CommunicationService.Error Messages.TimeoutTooShortArgumentOutOfRangeException.Message", "minValue", $"{minTimeoutInMilliseconds}"));

				SetProperty(ref _timeout, value, nameof(Timeout));
				OnPropertyChanged(nameof(Timeout));
			}
		}
		#endregion

		#endregion
	}
}
