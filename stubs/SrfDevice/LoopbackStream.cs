// Stand-in for the SRF device: a device is not rebuilt; this answers the protocol from a kept
// state so the program and tests can run. This file holds the in-memory line between the two.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Gardanix.SRF.Diagnostic.Stubs
{
	/// <summary>
	/// One end of an in-memory duplex line: what one end writes the other end reads. A read waits
	/// until bytes are there and returns 0 once the line is closed and drained. Disposing either
	/// end closes the line; writes after that are dropped.
	/// </summary>
	public sealed class LoopbackStream : Stream
	{
		private readonly Pipe _input;
		private readonly Pipe _output;
		private bool _disposed;

		private LoopbackStream(Pipe input, Pipe output)
		{
			_input = input;
			_output = output;
		}

		public static void CreatePair(out LoopbackStream first, out LoopbackStream second)
		{
			var toSecond = new Pipe();
			var toFirst = new Pipe();
			first = new LoopbackStream(toFirst, toSecond);
			second = new LoopbackStream(toSecond, toFirst);
		}

		public override bool CanRead => !_disposed;

		public override bool CanWrite => !_disposed;

		public override bool CanSeek => false;

		public override long Length => throw new NotSupportedException();

		public override long Position
		{
			get => throw new NotSupportedException();
			set => throw new NotSupportedException();
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

		public override void SetLength(long value) => throw new NotSupportedException();

		public override int Read(byte[] buffer, int offset, int count) =>
			ReadAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();

		public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
		{
			if (_disposed)
				throw new ObjectDisposedException(nameof(LoopbackStream));
			return _input.ReadAsync(buffer, offset, count, cancellationToken);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (_disposed)
				throw new ObjectDisposedException(nameof(LoopbackStream));
			_output.Write(buffer, offset, count);
		}

		public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			Write(buffer, offset, count);
			return Task.CompletedTask;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && !_disposed)
			{
				_disposed = true;
				_input.Close();
				_output.Close();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// A one-way queue of bytes; a waiting read is woken by the next write or by closing.
		/// </summary>
		private sealed class Pipe
		{
			private readonly Queue<byte> _bytes = new Queue<byte>();
			private TaskCompletionSource<bool> _changed = NewSignal();
			private bool _closed;

			private static TaskCompletionSource<bool> NewSignal() =>
				new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

			public void Write(byte[] buffer, int offset, int count)
			{
				TaskCompletionSource<bool> changed;
				lock (_bytes)
				{
					if (_closed)
						return;
					for (int i = 0; i < count; i++)
						_bytes.Enqueue(buffer[offset + i]);
					changed = _changed;
					_changed = NewSignal();
				}
				changed.TrySetResult(true);
			}

			public void Close()
			{
				TaskCompletionSource<bool> changed;
				lock (_bytes)
				{
					_closed = true;
					changed = _changed;
				}
				changed.TrySetResult(true);
			}

			public async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
			{
				while (true)
				{
					cancellationToken.ThrowIfCancellationRequested();
					Task changed;
					lock (_bytes)
					{
						if (_bytes.Count > 0 || _closed || count == 0)
						{
							int read = 0;
							while (read < count && _bytes.Count > 0)
								buffer[offset + read++] = _bytes.Dequeue();
							return read;
						}
						changed = _changed.Task;
					}

					var cancelled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
					using (cancellationToken.Register(() => cancelled.TrySetResult(true)))
						await Task.WhenAny(changed, cancelled.Task).ConfigureAwait(false);
				}
			}
		}
	}
}
