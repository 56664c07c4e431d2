using Gardanix.Utilities;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	/// <summary>
	/// The configured number of sensors of one circuit, editable in the configuration window.
	/// </summary>
	internal class CircuitLengthViewModel : ObservableObject
	{
		private int circuitID;

		private byte length;

		/// <summary>
		/// Gets or sets the zero-based ID of the circuit.
		/// </summary>
		public int CircuitID
		{
			get { return this.circuitID; }
			set
			{
				if (this.SetProperty(ref this.circuitID, value))
				{
					this.OnPropertyChanged(nameof(this.Number));
				}
			}
		}

		/// <summary>
		/// Gets the circuit's number as shown to the user, counted from 1.
		/// </summary>
		public int Number => this.CircuitID + 1;

		/// <summary>
		/// Gets or sets the number of sensors of the circuit.
		/// </summary>
		public byte Length
		{
			get { return this.length; }
			set { this.SetProperty(ref this.length, value); }
		}
	}
}
