using System;

namespace Gardanix.SRF.Diagnostic.Enumerations
{
	/// <summary>
	/// Flags of an error log record (two bytes, big-endian).
	/// </summary>
	[Flags]
	public enum ErrorFlags : ushort
	{
		None = 0,
		ErrTriggerNearEdgeOfDetectionRange = 1 << 0,
		ErrWrongTrigger = 1 << 1,
		Restart = 1 << 2,
		Err24VOperation = 1 << 3,
		ErrUbTooLow = 1 << 4,
		ErrTriggerNotTeached = 1 << 5,
		CrossOver = 1 << 6,
		ErrSafetyInputs = 1 << 7,
		ErrActuatorDetected = 1 << 8,
	}
}
