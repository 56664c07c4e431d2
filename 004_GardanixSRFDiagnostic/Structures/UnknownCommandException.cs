using System;

namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// The device does not know the command of a request.
	/// </summary>
	public class UnknownCommandException : Exception
	{
		public UnknownCommandException(string message)
			: base(message)
		{
		}
	}
}
