using System;

namespace Gardanix.SRF.Diagnostic.Core
{
	/// <summary>
	/// Tells after each refresh cycle whether any circuit's detected sensor count differs from its
	/// configured length.
	/// </summary>
	public class SensorCountMismatchEventArgs : EventArgs
	{
		public SensorCountMismatchEventArgs(bool mismatchDetected)
		{
			MismatchDetected = mismatchDetected;
		}

		public bool MismatchDetected { get; }
	}
}
