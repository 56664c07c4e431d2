/*
 * Checks that each malformed texts file makes DeserializeAsync throw InvalidDataException: a line
 * without a key, an unexpected key, a sensor section with no circuit section before it, and a key
 * outside any section.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Services;
using Xunit;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// The saved-texts file.
	/// </summary>
	public class SerializationServiceTests
	{
		[Theory]
		[InlineData("[Circuit 0]\n=Name\n")]
		[InlineData("[Circuit 0]\nColour=red\n")]
		[InlineData("[Sensor 0]\nName=x\n")]
		[InlineData("Name=x\n")]
		public async Task FaultyContent_ThrowsInvalidDataException(string content)
		{
			var stream = new MemoryStream(Encoding.UTF8.GetBytes(content));

			await Assert.ThrowsAsync<InvalidDataException>(() => new SerializationService().DeserializeAsync(stream));
		}
	}
}
