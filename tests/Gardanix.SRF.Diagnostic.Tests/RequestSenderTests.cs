using System;
using System.Diagnostics;
using System.Text;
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
		public async Task ReadIsAnsweredAndWriteIsAcknowledged()
		{
			var device = new SrfDevice { HardwareVersion = "HW 2.1" };
			using (var communication = new LoopbackCommunicationService(device))
			{
				var response = Assert.IsType<ResponsePacket>(await communication.Sender.SendRequestAsync(new HardwareVersionReadRequest()));
				Assert.StartsWith("HW 2.1", Encoding.ASCII.GetString(response.Content));

				await communication.Sender.SendRequestAsync(new TimestampWriteRequest { Timestamp = new DateTime(2030, 1, 2, 3, 4, 5) });
				Assert.InRange(device.Clock, new DateTime(2030, 1, 2, 3, 4, 5), new DateTime(2030, 1, 2, 3, 4, 15));
			}
		}

		[Fact]
		public async Task BusyIsRetriedAndUnknownCommandThrownAtOnce()
		{
			var device = new SrfDevice { HardwareVersion = "HW", BusyAnswers = 2 };
			using (var communication = new LoopbackCommunicationService(device))
			{
				Assert.IsType<ResponsePacket>(await communication.Sender.SendRequestAsync(new HardwareVersionReadRequest()));
				Assert.Equal(0, device.BusyAnswers);

				var stopwatch = Stopwatch.StartNew();
				await Assert.ThrowsAsync<UnknownCommandException>(() => communication.Sender.SendRequestAsync(new ScrCountsReadRequest()));
				Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(2));
			}
		}
	}
}
