using System;
using System.Diagnostics;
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
