using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Structures;

namespace Gardanix.SRF.Diagnostic.Services
{
	/// <summary>
	/// Reads the device's data responses and acknowledgements from a stream (see <see cref="Frame"/>).
	/// </summary>
	public class ResponseParsingService
	{
		private readonly Func<bool> _condition;

		public ResponseParsingService(Func<bool> condition)
		{
			_condition = condition ?? throw new ArgumentNullException(nameof(condition));
		}

		/// <summary>
		/// Hands on each frame read, also one whose checksum fails, and skips bytes that start no
		/// frame. A failed read ends the sequence with its error; the end of the stream, or the
		/// condition turning false, completes it.
		/// </summary>
		public IObservable<IResponsePacket> ReadResponses(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException(nameof(stream));

			return Observable.Create<IResponsePacket>(async (observer, cancellationToken) =>
			{
				var buffer = new byte[1];
				async Task<int> ReadByteAsync() => await stream.ReadAsync(buffer, 0, 1, cancellationToken).ConfigureAwait(false) == 1 ? buffer[0] : -1;

				while (_condition() && !cancellationToken.IsCancellationRequested)
				{
					int start = await ReadByteAsync();
					if (start < 0)
						break;
					if (start != Frame.ResponseStart && start != Frame.AckStart)
						continue;

					int requestNumber = await ReadByteAsync();
					int length = await ReadByteAsync();
					var content = new byte[Math.Max(length, 0)];
					int read = 0, next = 0;
					while (read < content.Length && (next = await ReadByteAsync()) >= 0)
						content[read++] = (byte)next;
					int checksum = await ReadByteAsync();
					if (requestNumber < 0 || length < 0 || next < 0 || checksum < 0)
						break;

					if (start == Frame.ResponseStart)
						observer.OnNext(new ResponsePacket((byte)requestNumber, content, (byte)checksum));
					else
						observer.OnNext(new AckPacket((byte)requestNumber, (RequestSuccess)(length == 1 ? content[0] : 0), (byte)checksum));
				}

				observer.OnCompleted();
			});
		}
	}
}
