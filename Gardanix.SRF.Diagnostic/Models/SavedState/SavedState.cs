namespace Gardanix.SRF.Diagnostic.Models.SavedState
{
	/// <summary>
	/// The texts of circuits and sensors as a <c>.srf</c> file keeps them.
	/// </summary>
	public class SavedState
	{
		public Circuit[] Circuits { get; set; } = new Circuit[0];
	}

	public class Circuit
	{
		public byte ID { get; set; }

		public string Name { get; set; }

		public string Info { get; set; }

		public string MachineName { get; set; }

		public string MachinePosition { get; set; }

		public Sensor[] Sensors { get; set; } = new Sensor[0];
	}

	public class Sensor
	{
		public byte ID { get; set; }

		public string Name { get; set; }

		public string Position { get; set; }
	}
}
