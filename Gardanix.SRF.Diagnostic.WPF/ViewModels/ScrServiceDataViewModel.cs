using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.Utilities;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	/// <summary>
	/// Presents one reading of the safety controller's service data.
	/// </summary>
	internal class ScrServiceDataViewModel : BaseViewModel<ScrServiceData, ScrServiceData>
	{
		public ScrServiceDataViewModel(ScrServiceData data)
			: base(data)
		{
		}

		public double Voltage => this.ModelObject.Voltage;

		public double Temperature => this.ModelObject.Temperature;

		public string SafetySoftwareNumber => this.ModelObject.SafetySoftwareNumber;
	}
}
