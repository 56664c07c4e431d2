/*
 * Implements ICommunicationService for tests by joining an SrfDevice stream to the program's own
 * request and parsing code, so requests travel as real frames. The constructor opens the stream
 * and pipes every parsed packet into one subject. Each RequestSender built by Sender writes to
 * that stream and waits on that subject. Reads and writes pass through SendAsync, which counts
 * them so Dispose can wait for them before detaching the subject and cancelling the device
 * connection. Teach and error logs are not read from the device but taken from TeachDataResults
 * and ErrorDataResult, and the connection members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Results;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.SRF.Diagnostic.Stubs;
using Gardanix.SRF.Diagnostic.WPF.Services;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// Test helper: sends through the program's <see cref="RequestSender"/> and
	/// <see cref="ResponseParsingService"/> to the device stand-in over a loopback stream. The
	/// logs are handed out as the test sets them. Only the members the code under test calls.
	/// </summary>
	internal sealed class LoopbackCommunicationService : ICommunicationService
	{
		/// <summary>
		/// Cancelling this token closes the device connection; it is cancelled only at the end of
		/// Dispose.
		/// </summary>
		private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
		private readonly Subject<IResponsePacket> _subject = new Subject<IResponsePacket>();
		private readonly Stream _stream;
		private readonly IDisposable _subscription;
		/// <summary>
		/// Number of requests currently inside SendAsync, changed only with Interlocked.
		/// </summary>
		private int _pending;
		private volatile bool _disposed;

		public LoopbackCommunicationService(SrfDevice device)
		{
			_stream = device.Connect(_cancellation.Token);
			_subscription = new ResponseParsingService(() => true).ReadResponses(_stream).Subscribe(_subject);
		}

		public Queue<TeachDataResult> TeachDataResults { get; } = new Queue<TeachDataResult>();

		public List<int?> TeachDataLastPositions { get; } = new List<int?>();

		public ErrorDataResult ErrorDataResult { get; set; }

		/// <summary>
		/// A new sender is built on every access, so a Timeout set on one instance stays with that
		/// instance.
		/// </summary>
		public RequestSender Sender => new RequestSender(_stream, _subject);

		public bool IsConnected { get; private set; } = true;

		/// <summary>
		/// Changes <see cref="IsConnected"/> and tells it, as the port does when the device goes away.
		/// </summary>
		public void SetConnected(bool value)
		{
			IsConnected = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsConnected)));
		}

		public async Task<byte[]> GetBytesAsync(IReadRequest request) => ((ResponsePacket)await SendAsync(() => Sender.SendRequestAsync(request))).Content;

		/// <summary>
		/// The text ends at the first 0 or 255 byte: content {a, b, 0, c} decodes only a and b, and
		/// content with neither byte is decoded whole.
		/// </summary>
		public async Task<string> GetStringAsync(IReadRequest request) =>
			Encoding.GetEncoding(Parameters.CodePage).GetString((await GetBytesAsync(request)).TakeWhile(b => b != 0 && b != 255).ToArray());

		/// <summary>
		/// Content with no bytes makes the indexer throw.
		/// </summary>
		public async Task<byte> GetByteAsync(IReadRequest request) => (await GetBytesAsync(request))[0];

		public async Task<SensorData> GetSensorDataAsync(SensorDataReadRequest request) => SensorData.FromBytes(await GetBytesAsync(request));

		/// <summary>
		/// The first four bytes are big-endian: {0, 0, 1, 2} is reversed to {2, 1, 0, 0}, which
		/// BitConverter reads as 258 on a little-endian machine.
		/// </summary>
		public async Task<uint> GetDoorOpenCountAsync(DoorOpenCountReadRequest request) => BitConverter.ToUInt32((await GetBytesAsync(request)).Take(4).Reverse().ToArray(), 0);

		/// <summary>
		/// SendAsync needs a result type, so the write returns a dummy 0.
		/// </summary>
		public Task SendRequestAsync(IWriteRequest request) => SendAsync(async () => { await Sender.SendRequestAsync(request); return 0; });

		/// <summary>
		/// Counts the requests in flight, so that <see cref="Dispose"/> lets them end instead of leaving the
		/// sender's shared semaphore to their timeouts; after it, requests fail at once.
		/// </summary>
		private async Task<T> SendAsync<T>(Func<Task<T>> send)
		{
			// The count goes up before the flag is checked. If Dispose has already set the flag,
			// the request throws; if it has not, Dispose already sees this request and waits for
			// it.
			Interlocked.Increment(ref _pending);
			try
			{
				if (_disposed)
					throw new ObjectDisposedException(nameof(LoopbackCommunicationService));
				return await send();
			}
			finally
			{
				Interlocked.Decrement(ref _pending);
			}
		}

		public async Task<DateTime> GetTimestampAsync() => (DateTime)new TimeStamp { Bytes = await GetBytesAsync(new TimestampReadRequest()) };

		/// <summary>
		/// Records the position asked for and hands out the next queued result; an empty queue
		/// makes Dequeue throw. The progress is never reported.
		/// </summary>
		public Task<TeachDataResult> GetTeachDataAsync(int? lastPosition = null, IProgress<double> progress = null)
		{
			TeachDataLastPositions.Add(lastPosition);
			return Task.FromResult(TeachDataResults.Dequeue());
		}

		public Task<ErrorDataResult> GetErrorDataAsync(IProgress<double> progress = null) => Task.FromResult(ErrorDataResult);

		public void Dispose()
		{
			_disposed = true;
			// Waits at most five seconds for running requests; after that the teardown goes on
			// regardless.
			SpinWait.SpinUntil(() => Volatile.Read(ref _pending) == 0, TimeSpan.FromSeconds(5));
			// The subject is detached before the connection is cancelled, so the end of the stream
			// never reaches it.
			_subscription.Dispose();
			_cancellation.Cancel();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public bool CanConnect => throw new NotSupportedException();

		public IEnumerable<string> AvailablePorts => throw new NotSupportedException();

		public string Port { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

		public TimeSpan Timeout { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

		public Task ConnectAsync() => throw new NotSupportedException();

		public void Disconnect() => throw new NotSupportedException();

		public void UpdatePorts() => throw new NotSupportedException();


		public void CleanUp() => throw new NotSupportedException();
	}
}
