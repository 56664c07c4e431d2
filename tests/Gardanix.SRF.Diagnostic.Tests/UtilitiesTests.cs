using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gardanix.Utilities;
using Xunit;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// Rules of the utility library that the jobs rest on: the charts' point limit and the request timeout.
	/// </summary>
	public class UtilitiesTests
	{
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
		}
	}
}
