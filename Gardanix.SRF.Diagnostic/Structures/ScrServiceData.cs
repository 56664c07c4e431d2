using System;
using System.Linq;
using System.Text;

namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// Service data of an SCR controller: supply voltage in 0.1 V, temperature in 0.1 °C (both
	/// big-endian, the temperature signed), then the safety software number as text.
	/// </summary>
	public struct ScrServiceData
	{
		public double Voltage { get; private set; }

		public double Temperature { get; private set; }

		public string SafetySoftwareNumber { get; private set; }

		public static ScrServiceData FromBytes(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 4)
				throw new FormatException("Service data needs at least 4 bytes.");

			return new ScrServiceData
			{
				Voltage = BigEndian.ToUInt16(bytes, 0) / 10.0,
				Temperature = (short)BigEndian.ToUInt16(bytes, 2) / 10.0,
				SafetySoftwareNumber = Encoding.GetEncoding(Parameters.CodePage).GetString(bytes.Skip(4).TakeWhile(b => b != 0 && b != 255).ToArray()),
			};
		}
	}
}
