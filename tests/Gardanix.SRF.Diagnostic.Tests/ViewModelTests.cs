/*
 * Drives the program's window view models for teach data, error log, configuration, saved texts,
 * connection, language and license without WPF. Device-backed tests go through the loopback
 * service, while the teach and error logs come from results queued on it. View models that load
 * when their view appears are started by calling ViewLoaded through
 * IWantToBeNotifiedWhenMyViewHasBeenLoaded. Their background work is awaited with WaitUntilAsync,
 * which other test classes also use.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Results;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.SRF.Diagnostic.Stubs;
using Gardanix.SRF.Diagnostic.WPF.Models;
using Gardanix.SRF.Diagnostic.WPF.Services;
using Gardanix.SRF.Diagnostic.WPF.ViewModels;
using Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces;
using Gardanix.Utilities;
using Unclassified.TxLib;
using Xunit;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// The program's view models that run without WPF.
	/// </summary>
	public class ViewModelTests
	{
		/// <summary>
		/// Polls every 50 ms, up to 200 times or about ten seconds, then asserts the condition once
		/// more so that a timeout fails the test.
		/// </summary>
		internal static async Task WaitUntilAsync(Func<bool> condition)
		{
			for (int i = 0; i < 200 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition());
		}

		/// <summary>
		/// Builds a teach record for circuit 1 at the given minute, so the minutes decide which
		/// record is newer.
		/// </summary>
		private static TeachData Teach(int sensor, int minute) =>
			TeachData.FromBytes(SrfDevice.TeachRecord(1, sensor, new DateTime(2026, 12, 1, 10, minute, 0)));

		[Fact]
		public async Task TeachData_ListedNewestFirstRenumberedAndContinuedFromLastPosition()
		{
			using (var communication = new LoopbackCommunicationService(new SrfDevice()))
			{
				// The first load ends at position 2; the refresh must ask to continue from there
				// and receives the next two records.
				communication.TeachDataResults.Enqueue(new TeachDataResult(2, new[] { Teach(2, 20), Teach(1, 10) }));
				communication.TeachDataResults.Enqueue(new TeachDataResult(4, new[] { Teach(4, 40), Teach(3, 30) }));
				var viewModel = new TeachDataWindowViewModel(communication, new RecordingDialogService());

				((IWantToBeNotifiedWhenMyViewHasBeenLoaded)viewModel).ViewLoaded();
				// ViewLoaded starts the first load, with no last position.
				await WaitUntilAsync(() => viewModel.TeachData.Count == 2 && !viewModel.IsBusy);
				viewModel.RefreshTeachDataCommand.Execute(null);
				await WaitUntilAsync(() => viewModel.TeachData.Count == 4 && !viewModel.IsBusy);

				// Records from both loads are merged newest first, sensors 4, 3, 2, 1 by minutes
				// 40, 30, 20, 10, and then numbered again from 0.
				Assert.Equal(new byte[] { 4, 3, 2, 1 }, viewModel.TeachData.Select(t => t.SensorNumber));
				Assert.Equal(new[] { 0, 1, 2, 3 }, viewModel.TeachData.Select(t => t.Index));
				// The first call passes null, and the refresh passes 2, the position returned by
				// the first load.
				Assert.Equal(new int?[] { null, 2 }, communication.TeachDataLastPositions);
			}
		}

		[Fact]
		public async Task ErrorLog_ListedNewestFirstNumberedAndReportsException()
		{
			using (var communication = new LoopbackCommunicationService(new SrfDevice()))
			{
				// Local helper for a restart record of circuit 0 at the given minute.
				ErrorData Error(int sensor, int minute) => ErrorData.FromBytes(SrfDevice.ErrorRecord(ErrorFlags.Restart, 0, sensor, new DateTime(2026, 12, 1, 10, minute, 0)));
				// The result carries records and an exception together; the records are still
				// listed and the exception's message is reported.
				communication.ErrorDataResult = new ErrorDataResult(new[] { Error(1, 10), Error(2, 20) }, new InvalidDataException("chunk missing"));
				var dialogService = new RecordingDialogService();
				var viewModel = new ErrorDataWindowViewModel(communication, dialogService);

				await viewModel.RefreshErrorDataAsync();

				// Given oldest first, listed newest first.
				Assert.Equal(new byte[] { 2, 1 }, viewModel.ErrorData.Select(e => e.SensorNumber));
				Assert.Equal(new[] { 0, 1 }, viewModel.ErrorData.Select(e => e.Index));
				Assert.Contains(dialogService.Errors, error => error.Contains("chunk missing"));
			}
		}

		[Fact]
		public async Task Configuration_OkWritesLengthsAndChecksThemByReadingBack()
		{
			var device = SrfDevice.CreateDefault();
			using (var communication = new LoopbackCommunicationService(device))
			{
				var dialogService = new RecordingDialogService();
				var viewModel = new ConfigurationWindowViewModel(new ConfigurationService(communication), new ScrServiceDataService(communication), dialogService);
				var closed = new TaskCompletionSource<bool>();
				viewModel.CloseRequested += (sender, e) => closed.TrySetResult(true);

				((IWantToBeNotifiedWhenMyViewHasBeenLoaded)viewModel).ViewLoaded();
				// ViewLoaded reads the two circuit lengths and the SCR software number.
				await WaitUntilAsync(() => viewModel.CircuitLengths.Count == 2 && !viewModel.IsBusy);
				Assert.Equal(device.ScrSoftwareNumber, viewModel.SafetySoftwareVersion);
				// The second circuit goes from 2 to 4 sensors.
				viewModel.CircuitLengths[1].Length = 4;
				viewModel.OKCommand.Execute(null);

				await closed.Task.TimeoutAfter(TimeSpan.FromSeconds(10));
				// The written lengths are checked by reading them back, and success is shown as
				// info.
				Assert.Equal(new byte[] { 3, 4 }, device.CircuitLengths);
				Assert.True(dialogService.Info.Task.IsCompleted);
				Assert.Empty(dialogService.Errors);
			}
		}

		[Fact]
		public async Task SavedTexts_LoadAndAreWrittenToMatchingCircuitsAndSensors()
		{
			var device = SrfDevice.CreateDefault();
			using (var communication = new LoopbackCommunicationService(device))
			{
				var dialogService = new RecordingDialogService();
				var circuits = (await new CircuitService(communication).GetCircuitsAsync(null)).Circuits
					.Select(circuit => new CircuitViewModel(circuit, communication, dialogService)).ToArray();
				circuits[1].Name = "Halle Nord";
				circuits[1].Sensors[0].Position = "hinten";
				// The saved state is taken here; the texts are then changed so that only the file
				// can bring back the saved ones.
				var saved = MainWindowViewModel.CreateSavedState(circuits);
				circuits[1].Name = "unsaved";
				circuits[1].Sensors[0].Position = "unsaved";
				string path = Path.GetTempFileName();
				try
				{
					using (var stream = File.Create(path))
						await new SerializationService().SerializeAsync(saved, stream);

					var viewModel = new LoadTextsWindowViewModel(circuits, new SerializationService(), dialogService);
					// Another program has the file open for reading.
					using (File.OpenRead(path))
					{
						// Setting the path loads the file, which must work while another handle
						// holds it open for reading.
						viewModel.Filepath = path;
						await WaitUntilAsync(() => viewModel.SavedCircuits.Count() == 2);
					}
					// OK writes the loaded texts to the matching circuits and sensors and reports
					// success as info.
					viewModel.OKCommand.Execute(null);
					await dialogService.Info.Task.TimeoutAfter(TimeSpan.FromSeconds(10));

					Assert.Empty(dialogService.Errors);
					Assert.Equal("Halle Nord", device.Circuits[1].Name);
					Assert.Equal("hinten", device.Circuits[1].Sensors[0].Position);
				}
				finally
				{
					File.Delete(path);
				}
			}
		}

		[Fact]
		public void Connection_ButtonFollowsStateChangedByTheService()
		{
			using (var communication = new LoopbackCommunicationService(new SrfDevice()))
			{
				// The service starts connected, so the button starts as the disconnect command.
				var viewModel = new ConnectionViewModel(new RecordingDialogService(), communication);
				Assert.Same(viewModel.DisconnectCommand, viewModel.ConnectDisconnectButtonCommand);
				bool buttonChanged = false;
				viewModel.PropertyChanged += (sender, e) => buttonChanged |= e.PropertyName == nameof(viewModel.ConnectDisconnectButtonCommand);

				// Only the service's PropertyChanged tells the view model of the change.
				communication.SetConnected(false);

				Assert.True(buttonChanged);
				Assert.Same(viewModel.ConnectCommand, viewModel.ConnectDisconnectButtonCommand);
			}
		}

		[Fact]
		public void LanguageSelection_SwitchesTxCulture()
		{
			// Loads the translations embedded in the program so that Tx has both languages.
			using (var dictionary = typeof(LanguageService).Assembly.GetManifestResourceStream("Gardanix.SRF.Diagnostic.WPF.Dictionary.txd"))
				Tx.LoadFromStream(dictionary);
			var viewModel = new LanguageSelectionViewModel(new LanguageService());
			string key = "SRF.Diagnostic.WPF:ViewModels.TeachDataWindowViewModel.Title";
			try
			{
				Assert.Equal(new[] { "de-DE", "en-US" }, viewModel.AvailableLanguages.Select(l => l.Culture.Name));
				// Selecting English first gives a text to compare against.
				viewModel.SelectedLanguage = new Language { Culture = CultureInfo.GetCultureInfo("en-US") };
				string english = Tx.T(key);

				// The first available language is de-DE.
				viewModel.SelectedLanguage = viewModel.AvailableLanguages.First();

				Assert.Equal("de-DE", Tx.CurrentThreadLanguage);
				Assert.NotEqual(english, Tx.T(key));
			}
			finally
			{
				// The Tx culture is shared by all tests, so it is set back even when an assertion
				// fails.
				Tx.SetCulture("en-US");
			}
		}

		[Fact]
		public void LicenseInfo_ReadsEmbeddedText()
		{
			// The license text is an embedded resource and must mention Unity, which the program
			// uses as its container.
			Assert.Contains("Unity", new LicenseInfoWindowViewModel().Text);
		}
	}
}
