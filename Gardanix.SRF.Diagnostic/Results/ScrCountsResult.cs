/*
 * Holds the two switch cycle counters decoded from an SCR counts read: the safety relay count,
 * then the external feedback circuit count.
 */
namespace Gardanix.SRF.Diagnostic.Results
{
	public class ScrCountsResult
	{
		public ScrCountsResult(uint safetyRelaySwitchCycleCount, uint externalFeedbackCircuitSwitchCycleCount)
		{
			SafetyRelaySwitchCycleCount = safetyRelaySwitchCycleCount;
			ExternalFeedbackCircuitSwitchCycleCount = externalFeedbackCircuitSwitchCycleCount;
		}

		public uint SafetyRelaySwitchCycleCount { get; }

		public uint ExternalFeedbackCircuitSwitchCycleCount { get; }
	}
}
