using Gardanix.Utilities;
using Gardanix.SRF.Diagnostic.Models.SavedState;
using Unclassified.TxLib;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	/// <summary>
	/// Model for selecting saved circuits in UI.
	/// </summary>
	public class SelectableSavedCircuit : Selectable<Circuit>
	{
		public SelectableSavedCircuit()
		{
		}

		/// <summary>
		/// Wraps a circuit read from a saved state file.
		/// </summary>
		public SelectableSavedCircuit(Circuit value)
			: base(value)
		{
		}
	}
}
