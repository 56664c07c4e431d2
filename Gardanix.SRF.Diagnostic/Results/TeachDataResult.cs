using System.Collections.Generic;
using Gardanix.SRF.Diagnostic.Structures;

namespace Gardanix.SRF.Diagnostic.Results
{
	/// <summary>
	/// Teach-in records read newest first, and the device's position they were read from.
	/// </summary>
	public class TeachDataResult
	{
		public TeachDataResult(int position, IEnumerable<TeachData> teachData)
		{
			Position = position;
			TeachData = teachData;
		}

		public int Position { get; }

		public IEnumerable<TeachData> TeachData { get; }
	}
}
