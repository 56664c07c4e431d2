/*
 * Feeds hand-built byte sequences to ResponseParsingService through memory streams and collects
 * the whole packet sequence. It then checks the decoding of timestamps and of the sensor, teach
 * and error structures. Each frame here ends in the XOR of all its earlier bytes, and that
 * checksum tells the valid frames from the broken one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Requests;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.Structures;
using Xunit;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// Frames, structures and timestamps of the device protocol.
	/// </summary>
	public class ProtocolTests
	{
		/// <summary>
		/// ToArray waits for the stream to end, so it returns every packet the bytes hold.
		/// </summary>
		private static Task<IResponsePacket[]> ParseAsync(params byte[] bytes) =>
			new ResponseParsingService(() => true).ReadResponses(new MemoryStream(bytes)).ToArray().ToTask();

		[Fact]
		public async Task ResponseParsingService_ReadsFramesSkipsNoiseAndHandsOnBadChecksums()
		{
			// A 0xA6 frame: request number 7, length 2, two content bytes, then the XOR checksum.
			byte[] response = { 0xA6, 0x07, 0x02, 0x11, 0x22, 0xA6 ^ 0x07 ^ 0x02 ^ 0x11 ^ 0x22 };
			byte[] ack = { 0xA7, 0x08, 0x01, 0x02, 0xA7 ^ 0x08 ^ 0x01 ^ 0x02 };
			// The final 0x00 does not match the XOR of the other bytes.
			byte[] broken = { 0xA6, 0x09, 0x01, 0x33, 0x00 };

			// The noise bytes 0x00, 0x42 and 0x13 sit before and between the frames and must be
			// skipped.
			var packets = await ParseAsync(new byte[] { 0x00, 0x42 }.Concat(response).Concat(new byte[] { 0x13 }).Concat(ack).Concat(broken).ToArray());

			Assert.Equal(3, packets.Length);
			var data = Assert.IsType<ResponsePacket>(packets[0]);
			Assert.True(data.IsValid());
			Assert.Equal(7, data.RequestNumber);
			Assert.Equal(new byte[] { 0x11, 0x22 }, data.Content);
			var acknowledgement = Assert.IsType<AckPacket>(packets[1]);
			Assert.True(acknowledgement.IsValid());
			Assert.Equal(RequestSuccess.Busy, acknowledgement.State);
			// A frame with a bad checksum is still handed on, with its request number and IsValid
			// false.
			Assert.Equal(9, packets[2].RequestNumber);
			Assert.False(packets[2].IsValid());
		}

		[Fact]
		public async Task ResponseParsingService_EndsWithErrorWhenReadFails()
		{
			var failing = new ResponseParsingService(() => true).ReadResponses(new FailingStream());

			// The read error ends the sequence as an error rather than as a normal end.
			await Assert.ThrowsAsync<IOException>(async () => await failing.ToArray());
		}

		[Fact]
		public void TimeStamp_FromFiveLogBytesWithLeadingZero()
		{
			// A leading 0x00, then the minute, hour, day, month and two-digit year.
			var timestamp = (DateTime)new TimeStamp { Bytes = new byte[] { 0x00, 30, 14, 24, 12, 26 } };

			Assert.Equal(new DateTime(2026, 12, 24, 14, 30, 0), timestamp);
		}

		[Fact]
		public void Structures_FromBytes()
		{
			var sensorData = SensorData.FromBytes(new byte[] { (byte)Device.SrfJBoxWayfider, 0x19, 0x00, 0xF0, 0xFF, 0xEC });
			Assert.True(sensorData.IsOpen);
			Assert.False(sensorData.IsPreviousSensorOpen);
			Assert.True(sensorData.IsTriggerNearEdgeOfDetectionRange);
			Assert.True(sensorData.HasWrongTrigger);
			Assert.Equal(24.0, sensorData.SupplyVoltage);
			Assert.Equal(-2.0, sensorData.Temperature);
			Assert.Equal(Device.ConnectionBoxPattern, sensorData.GetDevice());

			// The first byte is the combined circuit and sensor number, and the next five are the
			// timestamp.
			var teachData = TeachData.FromBytes(new byte[] { 0x45, 1, 2, 3, 4, 5 });
			Assert.Equal(0x45, teachData.CircuitAndSensorNumber);
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, teachData.TimestampBytes);

			// Two flag bytes, then the combined number and five timestamp bytes; seven bytes are
			// one short and throw FormatException.
			var errorData = ErrorData.FromBytes(new byte[] { 0x01, 0x02, 0x45, 1, 2, 3, 4, 5 });
			Assert.Equal(ErrorFlags.ErrActuatorDetected | ErrorFlags.ErrWrongTrigger, errorData.ErrorFlags);
			Assert.Equal(0x45, errorData.CircuitAndSensorNumber);
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, errorData.TimestampBytes);
			Assert.Throws<FormatException>(() => ErrorData.FromBytes(new byte[7]));
		}

		private class FailingStream : MemoryStream
		{
			/// <summary>
			/// Fails every asynchronous read.
			/// </summary>
			public override Task<int> ReadAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken) =>
				throw new IOException("port closed");
		}
	}
}
