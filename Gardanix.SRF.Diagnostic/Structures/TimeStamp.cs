using System;
using System.Runtime.InteropServices;

namespace Gardanix.SRF.Diagnostic.Structures
{
	/// <summary>
	/// Device time in six bytes: second, minute, hour, day, month, year since 2000. Log records
	/// store the last five; a 0x00 put in front makes them whole.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TimeStamp
	{
		public byte Second;
		public byte Minute;
		public byte Hour;
		public byte Day;
		public byte Month;
		public byte Year;

		/// <summary>
		/// The six bytes in device order.
		/// </summary>
		public byte[] Bytes
		{
			get => new[] { Second, Minute, Hour, Day, Month, Year };
			set
			{
				Second = value[0];
				Minute = value[1];
				Hour = value[2];
				Day = value[3];
				Month = value[4];
				Year = value[5];
			}
		}

		public static explicit operator DateTime(TimeStamp timeStamp) =>
			new DateTime(2000 + timeStamp.Year, timeStamp.Month, timeStamp.Day, timeStamp.Hour, timeStamp.Minute, timeStamp.Second);

		public static explicit operator TimeStamp(DateTime dateTime) =>
			new TimeStamp { Bytes = new[] { (byte)dateTime.Second, (byte)dateTime.Minute, (byte)dateTime.Hour, (byte)dateTime.Day, (byte)dateTime.Month, (byte)(dateTime.Year - 2000) } };
	}
}
