/*
 * Wraps one SensorData snapshot for binding by handing it to the generic base. It exposes the
 * snapshot's device type, state flags, supply voltage and temperature as read-only properties that
 * read through to the wrapped model object.
 */
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.Utilities;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	/// <summary>
	/// Presents one snapshot of a sensor's live data.
	/// </summary>
	internal class SensorDataViewModel : BaseViewModel<SensorData, SensorData>
	{
		public SensorDataViewModel(SensorData data)
			: base(data)
		{
		}

		/// <summary>
		/// Device type as the snapshot reports it, such as Srf or ScrDi.
		/// </summary>
		public Device Device => this.ModelObject.Device;

		public bool IsOpen => this.ModelObject.IsOpen;

		public bool IsPreviousSensorOpen => this.ModelObject.IsPreviousSensorOpen;

		public bool HasNextSensorOssdError => this.ModelObject.HasNextSensorOssdError;

		public bool IsTriggerNearEdgeOfDetectionRange => this.ModelObject.IsTriggerNearEdgeOfDetectionRange;

		public bool HasWrongTrigger => this.ModelObject.HasWrongTrigger;

		public double SupplyVoltage => this.ModelObject.SupplyVoltage;

		public double Temperature => this.ModelObject.Temperature;
	}
}
