namespace Gardanix.Utilities
{
	/// <summary>
	/// The severity of a log entry, from the least to the most severe.
	/// </summary>
	public enum LogLevel
	{
		/// <summary>Step-by-step tracing.</summary>
		Trace,

		/// <summary>Details for debugging.</summary>
		Debug,

		/// <summary>Normal operation.</summary>
		Info,

		/// <summary>Something went wrong, but work goes on.</summary>
		Warning,

		/// <summary>Something failed.</summary>
		Error,
	}
}
