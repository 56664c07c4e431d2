/*
 * Runs DataRefreshService on circuits read from the default SrfDevice. It checks that the service
 * reads nothing while its pause function returns true, and that once released it reports the
 * sensor-count check and SCR data.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Models;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.Stubs;
using Gardanix.Utilities;
using Xunit;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// The core services against the device stand-in.
	/// </summary>
	public class ServiceTests
	{
		[Fact]
		public async Task RefreshServiceWaitsWhileToldTo()
		{
			var device = SrfDevice.CreateDefault();
			using (var communication = new LoopbackCommunicationService(device))
			{
				var circuits = (await new CircuitService(communication).GetCircuitsAsync(null)).Circuits.ToArray();
				bool pause = true;
				int dataReads = 0;
				var mismatch = new TaskCompletionSource<bool>();
				var serviceData = new TaskCompletionSource<double>();
				// Counts reads of the first sensor through its Data change notifications.
				circuits[0].Sensors[0].PropertyChanged += (sender, e) => dataReads += e.PropertyName == nameof(Sensor.Data) ? 1 : 0;

				using (var service = new DataRefreshService(circuits, () => pause, communication, new ScrServiceDataService(communication)))
				{
					service.SensorCountMismatchDetected += (sender, e) => mismatch.TrySetResult(e.MismatchDetected);
					service.ScrServiceDataReceived += (sender, e) => serviceData.TrySetResult(e.Voltage);
					service.Start();
					// With the pause on, 600 ms must pass without a single read.
					await Task.Delay(600);
					Assert.Equal(0, dataReads);

					pause = false;
					// The default device matches its configured lengths, so the check reports no
					// mismatch.
					Assert.False(await mismatch.Task.TimeoutAfter(TimeSpan.FromSeconds(10)));
					Assert.Equal(device.ScrVoltage, await serviceData.Task.TimeoutAfter(TimeSpan.FromSeconds(10)), 1);
					Assert.True(dataReads > 0);
				}
			}
		}
	}
}
