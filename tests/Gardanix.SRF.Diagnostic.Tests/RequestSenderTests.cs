/*
 * Sends requests through the program's RequestSender over the loopback service to configured
 * SrfDevice instances, checking how busy answers, unknown commands and timeouts are handled.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Stubs;
using Gardanix.SRF.Diagnostic.Structures;
using Xunit;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// The program's RequestSender against the device stand-in.
	/// </summary>
	public class RequestSenderTests
	{
		[Fact]
		public async Task BusyIsRetriedAndUnknownCommandThrownAtOnce()
		{
			// The device answers busy twice before it replies, so the sender has to retry through
			// both.
			var device = new SrfDevice { HardwareVersion = "HW", BusyAnswers = 2 };
			using (var communication = new LoopbackCommunicationService(device))
			{
				Assert.IsType<ResponsePacket>(await communication.Sender.SendRequestAsync(new HardwareVersionReadRequest()));
				Assert.Equal(0, device.BusyAnswers);

				var stopwatch = Stopwatch.StartNew();
				// An unknown command fails at once instead of being retried until the timeout; two
				// seconds is the limit asserted.
				await Assert.ThrowsAsync<UnknownCommandException>(() => communication.Sender.SendRequestAsync(new ScrCountsReadRequest()));
				Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(2));
			}
		}

		[Fact]
		public async Task WriteFailsWithoutSuccessAndSucceedsAfterATimedOutAttempt()
		{
			// Ten busy answers outlast the sender's attempts, so the write ends in
			// TimeoutException.
			var device = new SrfDevice { BusyAnswers = 10 };
			using (var communication = new LoopbackCommunicationService(device))
			{
				var write = new TimestampWriteRequest { Timestamp = new DateTime(2020, 5, 4, 3, 2, 1) };
				await Assert.ThrowsAsync<TimeoutException>(() => communication.Sender.SendRequestAsync(write));

				// The device answers the first attempt only after it has timed out.
				var sender = communication.Sender;
				sender.Timeout = TimeSpan.FromSeconds(1);
				var held = new SemaphoreSlim(0);
				// The device is held under its lock for 1.5 s, longer than the 1 s timeout; held
				// signals once the lock is taken, so the send starts only then.
				var holding = Task.Run(() => { lock (device.SyncRoot) { held.Release(); Thread.Sleep(1500); } });
				await held.WaitAsync();
				await sender.SendRequestAsync(write);
				await holding;

				Assert.Equal(2020, device.Clock.Year);
			}
		}
	}
}
