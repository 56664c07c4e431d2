/*
 * Resolves MachineInfoViewModel from a Unity container holding the loopback communication service
 * and a recording dialog service. It then checks loading of circuits, the sensor-count check, the
 * SCR tab and the device clock against an SrfDevice. Loading the circuits also creates the refresh
 * service and the SCR tab, which keep reading the device in the background. A test that needs a
 * read caused by a command therefore stops that service first. Each test disposes both the view
 * model and the communication service.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Results;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.Stubs;
using Gardanix.SRF.Diagnostic.WPF.ViewModels;
using Gardanix.Utilities.Services;
using Unity;
using Xunit;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// Circuits and device clock of the main window, joined through the Unity container as the
	/// program joins them.
	/// </summary>
	public class MachineInfoViewModelTests
	{
		/// <summary>
		/// The communication service is handed out so the caller can dispose it and reach its
		/// helpers.
		/// </summary>
		private static MachineInfoViewModel Create(SrfDevice device, out LoopbackCommunicationService communication, out RecordingDialogService dialogService)
		{
			var container = new UnityContainer();
			communication = new LoopbackCommunicationService(device);
			dialogService = new RecordingDialogService();
			container.RegisterInstance<ICommunicationService>(communication);
			container.RegisterInstance<IDialogService>(dialogService);
			return container.Resolve<MachineInfoViewModel>();
		}

		[Fact]
		public async Task CircuitsLoadWithRefreshServiceAndScrTab()
		{
			var device = SrfDevice.CreateDefault();
			using (var viewModel = Create(device, out var communication, out var dialogService))
			using (communication)
			{
				await viewModel.RefreshCircuitsAsync(null);

				// The default device has two circuits, with three and two sensors.
				Assert.Equal(new[] { 3, 2 }, viewModel.Circuits.Select(c => c.Sensors.Count));
				Assert.Same(viewModel.Circuits[0], viewModel.SelectedCircuit);
				Assert.NotNull(viewModel.DataRefreshService);
				Assert.NotNull(viewModel.ScrServiceDataWindowViewModel);
				Assert.True(viewModel.DidRequestCircuits);
				Assert.Empty(dialogService.Errors);
			}
		}

		[Fact]
		public async Task SensorCountMismatchAskedAndActualCountWritten()
		{
			var device = SrfDevice.CreateDefault();
			// Configured lengths of 3 and 4 against the two sensors actually in the second circuit
			// create the mismatch.
			device.CircuitLengths = new byte[] { 3, 4 };
			using (var viewModel = Create(device, out var communication, out var dialogService))
			using (communication)
			{
				bool? notice = null;
				viewModel.WantsToShowSensorCountDifferenceNotice += (sender, show) => notice = show;
				// Answer 0 chooses to write the counts found on the device.
				dialogService.Answer = 0;

				await viewModel.RefreshCircuitsAsync(null);

				Assert.True(notice);
				Assert.Single(dialogService.Questions);
				// The configured lengths now equal the sensors found, 3 and 2.
				Assert.Equal(new byte[] { 3, 2 }, device.CircuitLengths);
				Assert.True(dialogService.Info.Task.IsCompleted);
				Assert.Empty(dialogService.Errors);
			}
		}

		[Fact]
		public async Task SensorCountNoticeFollowsDevice()
		{
			var device = SrfDevice.CreateDefault();
			using (var viewModel = Create(device, out var communication, out var dialogService))
			using (communication)
			{
				bool? notice = null;
				viewModel.WantsToShowSensorCountDifferenceNotice += (sender, show) => notice = show;
				await viewModel.RefreshCircuitsAsync(null);

				// The device serves requests on another thread, so its sensors are changed under
				// its lock.
				lock (device.SyncRoot)
					device.Circuits[0].Sensors.RemoveAt(2);
				// No command runs here, so only the background refresh can notice this change.
				await ViewModelTests.WaitUntilAsync(() => notice == true);

				// Lengths of 2 and 2 match the device again, so the next check clears the notice.
				await new ConfigurationService(communication).WriteCircuitLengthsAsync(new byte[] { 2, 2 });
				await ViewModelTests.WaitUntilAsync(() => notice == false);
			}
		}

		[Fact]
		public async Task ScrTabShowsLiveDataAndReadsCountsBackAfterReset()
		{
			var device = SrfDevice.CreateDefault();
			using (var viewModel = Create(device, out var communication, out var dialogService))
			using (communication)
			{
				await viewModel.RefreshCircuitsAsync(null);
				var scrTab = viewModel.ScrServiceDataWindowViewModel;
				// Waits for the first SCR data and for a non-zero count read in the background, so
				// the reset below has something to clear.
				await ViewModelTests.WaitUntilAsync(() => scrTab.ScrServiceData != null && scrTab.ExternalFeedbackCircuitSwitchCycleCount != 0);
				// Compared to one decimal place.
				Assert.Equal(device.ScrVoltage, scrTab.SupplyVoltageChartValues.Last().Value, 1);
				// Stopping the refresh and giving a running cycle time to end leaves the reset as
				// the only source of the next count read.
				viewModel.DataRefreshService.Stop();
				await Task.Delay(500);
				// Raising the safety relay count gives the read after the reset a value to match,
				// and 412 makes the external count non-zero.
				device.ScrCounts = new ScrCountsResult(device.ScrCounts.SafetyRelaySwitchCycleCount + 1, 412);
				dialogService.Answer = 0;

				scrTab.ResetExternalFeedbackCircuitSwitchCycleCountCommand.Execute(null);
				// The new safety relay count can only arrive through the read after the reset.
				await ViewModelTests.WaitUntilAsync(() => scrTab.SafetyRelaySwitchCycleCount == device.ScrCounts.SafetyRelaySwitchCycleCount);

				Assert.Equal(0u, device.ScrCounts.ExternalFeedbackCircuitSwitchCycleCount);
				Assert.Equal(0u, scrTab.ExternalFeedbackCircuitSwitchCycleCount);
				Assert.Empty(dialogService.Errors);
			}
		}

		[Fact]
		public async Task DeviceClockIsSetToPcTime()
		{
			// The clock starts in a past year, so a match with the current year shows the write
			// happened.
			var device = new SrfDevice { Clock = new DateTime(2001, 1, 1) };
			using (var viewModel = Create(device, out var communication, out var dialogService))
			using (communication)
			{
				viewModel.SetTimestampCommand.Execute(null);
				// Polls up to 100 times, 50 ms apart, until the clock read back shows the current
				// year.
				for (int i = 0; i < 100 && viewModel.Timestamp?.Year != DateTime.Now.Year; i++)
					await Task.Delay(50);

				// The window allows five seconds before now and one second after.
				Assert.InRange(viewModel.Timestamp.Value, DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(1));
				Assert.InRange(device.Clock, DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(1));
			}
		}
	}
}
