using System;
using System.Collections.Generic;
using Gardanix.SRF.Diagnostic.Structures;

namespace Gardanix.SRF.Diagnostic.Results
{
	/// <summary>
	/// Error records read newest first, and the error that ended the read, if any.
	/// </summary>
	public class ErrorDataResult
	{
		public ErrorDataResult(IEnumerable<ErrorData> errorData, Exception exception)
		{
			ErrorData = errorData;
			Exception = exception;
		}

		public IEnumerable<ErrorData> ErrorData { get; }

		public Exception Exception { get; }
	}
}
