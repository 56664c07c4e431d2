namespace Gardanix.Utilities
{
	/// <summary>
	/// Holds a value so that a callee can hand it back through a parameter, e.g. a command parameter.
	/// </summary>
	public class Wrapper<T>
	{
		public T Value { get; set; }
	}
}
