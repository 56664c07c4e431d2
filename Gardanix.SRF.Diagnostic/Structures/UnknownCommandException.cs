/*
 * Exception carrying only a caller-supplied message and no data of its own.
 */
using System;

namespace Gardanix.SRF.Diagnostic.Structures
{
	public class UnknownCommandException : Exception
	{
		public UnknownCommandException(string message)
			: base(message)
		{
		}
	}
}
