using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Models.SavedState;
using Gardanix.SRF.Diagnostic.Services;
using Xunit;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// The saved-texts file.
	/// </summary>
	public class SerializationServiceTests
	{
		[Fact]
		public async Task SavedTexts_RoundTrip()
		{
			var saved = new SavedState
			{
				Circuits = new[]
				{
					new Circuit { ID = 1, Name = "Halle=2", Info = "Süd", MachineName = "Presse", MachinePosition = "Tor", Sensors = new[] { new Sensor { ID = 3, Name = "Tür", Position = "links" } } },
					new Circuit { ID = 2, Name = "Leer" },
				}
			};
			var service = new SerializationService();
			var stream = new MemoryStream();

			await service.SerializeAsync(saved, stream);
			stream.Position = 0;
			var loaded = await service.DeserializeAsync(stream);

			Assert.Equal(new byte[] { 1, 2 }, loaded.Circuits.Select(c => c.ID));
			Assert.Equal("Halle=2", loaded.Circuits[0].Name);
			Assert.Equal("Presse", loaded.Circuits[0].MachineName);
			Assert.Equal("Tür", loaded.Circuits[0].Sensors.Single().Name);
			Assert.Equal(3, loaded.Circuits[0].Sensors.Single().ID);
			Assert.Empty(loaded.Circuits[1].Sensors);
		}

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
