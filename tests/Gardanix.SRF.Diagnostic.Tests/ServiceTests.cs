using System;
using System.Linq;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Core;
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
		public async Task CircuitsLoadWithTextsAndSensors()
		{
			var device = SrfDevice.CreateDefault();
			using (var communication = new LoopbackCommunicationService(device))
			{
				var result = await new CircuitService(communication).GetCircuitsAsync(null);

				Assert.Null(result.Exception);
				var circuits = result.Circuits.ToArray();
				Assert.Equal(new[] { 3, 2 }, circuits.Select(c => c.Sensors.Count));
				Assert.Equal(device.Circuits[0].Name, circuits[0].Name);
				Assert.Equal(device.Circuits[0].MachinePosition, circuits[0].MachinePosition);
				var sensor = circuits[0].Sensors[1];
				Assert.True(sensor.IsLoaded);
				Assert.Equal(device.Circuits[0].Sensors[1].Name, sensor.Name);
				Assert.Equal(device.Circuits[0].Sensors[1].DoorOpenCount, sensor.Openings);
				Assert.Equal(device.Circuits[0].Sensors[1].IsOpen, sensor.IsOpen);
				Assert.Same(circuits[0], sensor.Circuit);
			}
		}

		[Fact]
		public async Task SensorCountMismatchIsReportedFirst()
		{
			var device = SrfDevice.CreateDefault();
			device.CircuitLengths = new byte[] { 3, 4 };
			using (var communication = new LoopbackCommunicationService(device))
			{
				var result = await new CircuitService(communication).GetCircuitsAsync(null);

				var mismatch = Assert.IsType<SensorCountMismatchException>(Assert.IsType<AggregateException>(result.Exception).InnerException);
				Assert.Equal(1, mismatch.CircuitID);
				Assert.Equal(2, mismatch.ActualSensorCount);
				Assert.Equal(4, mismatch.ExpectedSensorCount);
				Assert.Equal(2, result.Circuits.Count());
			}
		}

		[Fact]
		public async Task CircuitAndSensorTextsAreWrittenAndReadBack()
		{
			var device = SrfDevice.CreateDefault();
			using (var communication = new LoopbackCommunicationService(device))
			{
				var circuit = (await new CircuitService(communication).GetCircuitsAsync(null)).Circuits.Last();
				circuit.Name = "Halle Süd";
				circuit.MachinePosition = "Tor 3";
				circuit.Sensors[0].Position = "oben";
				await circuit.CommitAsync(null);
				await circuit.Sensors[0].CommitAsync(null);

				var reloaded = new Circuit(circuit.ID, communication);
				await reloaded.RefreshAsync(null);
				await reloaded.RefreshSensorsAsync(null);
				Assert.Equal("Halle Süd", reloaded.Name);
				Assert.Equal("Tor 3", reloaded.MachinePosition);
				Assert.Equal(circuit.Info, reloaded.Info);
				Assert.Equal("oben", reloaded.Sensors[0].Position);
			}
		}

		[Fact]
		public async Task ConfigurationIsWrittenAndReadBack()
		{
			var device = SrfDevice.CreateDefault();
			using (var communication = new LoopbackCommunicationService(device))
			{
				var service = new ConfigurationService(communication);
				await service.WriteCircuitLengthsAsync(new byte[] { 5, 2 });
				var configuration = await service.GetConfigurationAsync();

				Assert.Equal(new byte[] { 5, 2 }, configuration.CircuitLengths);
				Assert.Equal(device.Device, configuration.Device);
				Assert.Equal(device.HardwareVersion, configuration.HardwareVersion);
			}
		}

		[Fact]
		public async Task ScrCountsAreReadAndResetAndNullWithoutCounters()
		{
			var device = SrfDevice.CreateDefault();
			using (var communication = new LoopbackCommunicationService(device))
			{
				var service = new ScrServiceDataService(communication);
				var counts = await service.GetCountsAsync();
				Assert.Equal(device.ScrCounts.SafetyRelaySwitchCycleCount, counts.SafetyRelaySwitchCycleCount);
				Assert.NotEqual(0u, counts.ExternalFeedbackCircuitSwitchCycleCount);

				await service.ResetExternalFeedbackCicuitSwitchCycleCountAsync();
				Assert.Equal(0u, (await service.GetCountsAsync()).ExternalFeedbackCircuitSwitchCycleCount);

				device.ScrCounts = null;
				Assert.Null(await service.GetCountsAsync());
			}
		}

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
				circuits[0].Sensors[0].PropertyChanged += (sender, e) => dataReads += e.PropertyName == nameof(Sensor.Data) ? 1 : 0;

				using (var service = new DataRefreshService(circuits, () => pause, communication, new ScrServiceDataService(communication)))
				{
					service.SensorCountMismatchDetected += (sender, e) => mismatch.TrySetResult(e.MismatchDetected);
					service.ScrServiceDataReceived += (sender, e) => serviceData.TrySetResult(e.Voltage);
					service.Start();
					await Task.Delay(600);
					Assert.Equal(0, dataReads);

					pause = false;
					Assert.False(await mismatch.Task.TimeoutAfter(TimeSpan.FromSeconds(10)));
					Assert.Equal(device.ScrVoltage, await serviceData.Task.TimeoutAfter(TimeSpan.FromSeconds(10)), 1);
					Assert.True(dataReads > 0);
				}
			}
		}
	}
}
