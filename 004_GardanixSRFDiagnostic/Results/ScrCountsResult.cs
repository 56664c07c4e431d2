namespace Gardanix.SRF.Diagnostic.Results
{
	/// <summary>
	/// The switch cycle counters of an SCR controller.
	/// </summary>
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
