/*
 * Wraps the SCR-specific requests: service data decoded by ScrServiceData, the two counters
 * decoded big-endian, and the reset of the external feedback counter.
 */
using System;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Results;
using Gardanix.SRF.Diagnostic.Structures;

namespace Gardanix.SRF.Diagnostic.Services
{
	public class ScrServiceDataService
	{
		private readonly ICommunicationService _communicationService;

		public ScrServiceDataService(ICommunicationService communicationService)
		{
			_communicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
		}

		public async Task<ScrServiceData> GetServiceDataAsync() =>
			ScrServiceData.FromBytes(await _communicationService.GetBytesAsync(new ScrServiceDataReadRequest()));

		/// <summary>
		/// The switch cycle counters, or null where the device has none.
		/// </summary>
		public async Task<ScrCountsResult> GetCountsAsync()
		{
			try
			{
				byte[] counts = await _communicationService.GetBytesAsync(new ScrCountsReadRequest());
				// Eight bytes: the safety relay counter in bytes 0 to 3 and the external feedback
				// counter in bytes 4 to 7. For example, 00 00 01 02 gives 258.
				return new ScrCountsResult(BigEndian.ToUInt32(counts, 0), BigEndian.ToUInt32(counts, 4));
			}
			catch (UnknownCommandException)
			{
				// A device without counters rejects the command as unknown. Returning null lets
				// DataRefreshService skip its counts event.
				return null;
			}
		}

		public Task ResetExternalFeedbackCircuitSwitchCycleCountAsync() =>
			_communicationService.SendRequestAsync(new ScrExternalFeedbackCounterResetRequest());
	}
}
