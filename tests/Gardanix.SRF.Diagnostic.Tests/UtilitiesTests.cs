using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Gardanix.Utilities;
using Xunit;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// Rules of the utility library.
	/// </summary>
	public class UtilitiesTests
	{
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct Sample
		{
			public byte First;
			public ushort Second;
		}

		private class BusyViewModel : BaseViewModel
		{
		}

		[Fact]
		public void LimitedObservableCollection_DropsOldestItemPastLimit()
		{
			var collection = new LimitedObservableCollection<int>(3) { 1, 2, 3, 4 };

			Assert.Equal(new[] { 2, 3, 4 }, collection.ToArray());
		}

		[Fact]
		public async Task TimeoutAfter_ThrowsTimeoutExceptionForLateTask()
		{
			var late = new TaskCompletionSource<int>().Task;

			await Assert.ThrowsAsync<TimeoutException>(() => late.TimeoutAfter(TimeSpan.FromMilliseconds(50)));
			await Assert.ThrowsAsync<TimeoutException>(() => ((Task)late).TimeoutAfter(TimeSpan.FromMilliseconds(50)));
		}

		[Fact]
		public async Task TimeoutAfter_PassesTimelyResultThrough()
		{
			Assert.Equal(42, await Task.Run(() => 42).TimeoutAfter(TimeSpan.FromSeconds(5)));
		}

		[Fact]
		public async Task ReadStructAsync_ReadsStructFromBytes()
		{
			using (var reader = new BinaryReader(new MemoryStream(new byte[] { 0x07, 0x34, 0x12, 0xFF })))
			{
				Sample sample = await reader.ReadStructAsync<Sample>();

				Assert.Equal(0x07, sample.First);
				Assert.Equal(0x1234, sample.Second);
				Assert.Equal(3, reader.BaseStream.Position);
			}
		}

		[Fact]
		public void BeginTaskEndTask_KeepIsBusyUntilLastEndTask()
		{
			var viewModel = new BusyViewModel();

			viewModel.BeginTask();
			viewModel.BeginTask();
			viewModel.EndTask();
			Assert.True(viewModel.IsBusy);

			viewModel.EndTask();
			Assert.False(viewModel.IsBusy);
		}
	}
}
