using System;

namespace Gardanix.SRF.Diagnostic.Core
{
	/// <summary>
	/// The device detects another number of sensors on a circuit than its configuration names.
	/// </summary>
	public class SensorCountMismatchException : Exception
	{
		public SensorCountMismatchException(int circuitID, int actualSensorCount, int expectedSensorCount)
			: base($"Circuit {circuitID + 1}: {actualSensorCount} sensors detected, {expectedSensorCount} configured.")
		{
			CircuitID = circuitID;
			ActualSensorCount = actualSensorCount;
			ExpectedSensorCount = expectedSensorCount;
		}

		/// <summary>
		/// Zero-based circuit number.
		/// </summary>
		public int CircuitID { get; }

		public int ActualSensorCount { get; }

		public int ExpectedSensorCount { get; }
	}
}
