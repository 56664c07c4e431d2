using System;
using System.Collections.Generic;
using Gardanix.SRF.Diagnostic.Models;

namespace Gardanix.SRF.Diagnostic.Results
{
	/// <summary>
	/// The circuits loaded from the device, and what went wrong while loading them.
	/// </summary>
	public class GetCircuitResult
	{
		public GetCircuitResult(IEnumerable<Circuit> circuits, Exception exception)
		{
			Circuits = circuits;
			Exception = exception;
		}

		public IEnumerable<Circuit> Circuits { get; }

		/// <summary>
		/// An <see cref="AggregateException"/> of the failures, a sensor count mismatch first; null
		/// when all went well.
		/// </summary>
		public Exception Exception { get; }
	}
}
