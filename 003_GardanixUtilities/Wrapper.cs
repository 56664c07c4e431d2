namespace Gardanix.Utilities
{
	/// <summary>
	/// Holds a value, so that a callee can hand a value back through a parameter, for example a
	/// command parameter.
	/// </summary>
	/// <typeparam name="T">The type of the value.</typeparam>
	public class Wrapper<T>
	{
		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public T Value { get; set; }
	}
}
