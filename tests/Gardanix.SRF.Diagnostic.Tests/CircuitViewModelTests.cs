/*
 * Builds circuit tabs from the first circuit that CircuitService reads through the loopback
 * service, then drives them and checks the result on both the view models and the SrfDevice behind
 * the stream. Commands run asynchronously, so the tests poll ViewModelTests.WaitUntilAsync until
 * they see both the effect and the end of IsBusy.
 */
using System.Linq;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.Stubs;
using Gardanix.SRF.Diagnostic.WPF.ViewModels;
using Xunit;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// A circuit's tab: its sensors' data and charts, the opening counter and the texts.
	/// </summary>
	public class CircuitViewModelTests
	{
		/// <summary>
		/// Reads every circuit from the device and wraps only the first, which on the default
		/// device holds three sensors.
		/// </summary>
		private static async Task<CircuitViewModel> LoadAsync(LoopbackCommunicationService communication, RecordingDialogService dialogService) =>
			new CircuitViewModel((await new CircuitService(communication).GetCircuitsAsync(null)).Circuits.First(), communication, dialogService);

		[Fact]
		public async Task SensorDataReachesSnapshotsAndCharts()
		{
			var device = SrfDevice.CreateDefault();
			using (var communication = new LoopbackCommunicationService(device))
			{
				var circuit = await LoadAsync(communication, new RecordingDialogService());
				var sensor = circuit.Sensors[1];
				// The device value changes only after loading, so the refresh alone has to carry
				// it to the view models.
				device.Circuits[0].Sensors[1].SupplyVoltage = 21.5;

				await sensor.RefreshDataAsync();

				Assert.Equal(21.5, sensor.Data.SupplyVoltage);
				Assert.Equal(21.5, sensor.SupplyVoltageChartValues.Last().Value);
				// The circuit's chart point at index 1 belongs to the sensor refreshed here.
				Assert.Equal(21.5, circuit.SupplyVoltageChartValues[1].Y);
				// Two data points are expected after this single refresh.
				Assert.Equal(2, sensor.DataPoints.Count);
				circuit.SelectedSensor = sensor;
				Assert.True(sensor.IsSelected);
			}
		}

		[Fact]
		public async Task ChartPointsFollowSensorIdsNotPositions()
		{
			var device = SrfDevice.CreateDefault();
			using (var communication = new LoopbackCommunicationService(device))
			{
				var model = (await new CircuitService(communication).GetCircuitsAsync(null)).Circuits.First();
				// Dropping the first sensor shifts the rest, so the last view model sits at
				// position 1 while its sensor is still number 2 on the device.
				model.Sensors.RemoveAt(0);
				var circuit = new CircuitViewModel(model, communication, new RecordingDialogService());
				device.Circuits[0].Sensors[2].Temperature = 41.5;

				await circuit.Sensors.Last().RefreshDataAsync();

				// Keyed by position, the value would be at X == 1; finding it at X == 2 shows the
				// chart follows the sensor id.
				Assert.Equal(41.5, circuit.TemperatureChartValues.Single(point => point.X == 2).Y);
			}
		}

		[Fact]
		public async Task ResetOpeningsAfterConfirmation()
		{
			var device = SrfDevice.CreateDefault();
			using (var communication = new LoopbackCommunicationService(device))
			{
				// Answer 0 takes the first offered answer, which the test relies on being the
				// confirmation.
				var dialogService = new RecordingDialogService { Answer = 0 };
				var circuit = await LoadAsync(communication, dialogService);
				var sensor = circuit.Sensors[0];
				Assert.True(circuit.ResetOpeningsCommand.CanExecute(sensor));

				// Execute returns before the write ends, so the effect is polled for.
				circuit.ResetOpeningsCommand.Execute(sensor);
				await ViewModelTests.WaitUntilAsync(() => sensor.Openings == 0 && !circuit.IsBusy);

				Assert.Equal(0u, device.Circuits[0].Sensors[0].DoorOpenCount);
			}
		}

		[Fact]
		public async Task EditedTextsAreCommitted()
		{
			var device = SrfDevice.CreateDefault();
			using (var communication = new LoopbackCommunicationService(device))
			{
				var dialogService = new RecordingDialogService();
				var circuit = await LoadAsync(communication, dialogService);
				circuit.EditCommand.Execute(null);
				// The edit dialog is not shown on screen; the recording dialog service keeps the
				// view model it was given, and the test drives it.
				var edit = Assert.IsType<EditCircuitViewModel>(dialogService.Windows.Single());
				bool closeRequested = false;
				edit.CloseRequested += (sender, e) => closeRequested = true;
				edit.Info = "Neue Info";
				edit.Sensors[2].Name = "Not-Halt";

				edit.OKCommand.Execute(null);
				// OK writes the texts and then asks to close, so waiting for both the close and
				// the end of IsBusy means the writes are done before the device is read.
				await ViewModelTests.WaitUntilAsync(() => closeRequested && !circuit.IsBusy);

				Assert.Equal("Neue Info", device.Circuits[0].Info);
				Assert.Equal("Not-Halt", device.Circuits[0].Sensors[2].Name);
				Assert.Equal("Neue Info", circuit.Info);
				Assert.Empty(dialogService.Errors);
			}
		}
	}
}
