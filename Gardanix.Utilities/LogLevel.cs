namespace Gardanix.Utilities
{
	/// <summary>
	/// The severity of a log entry, from the least to the most severe.
	/// </summary>
	public enum LogLevel
	{
		Trace,

		Debug,

		Info,

		Warning,

		Error,
	}
}
