using System.Threading.Tasks;

namespace Gardanix.Utilities.Services
{
	/// <summary>
	/// Shows error and info messages to the user.
	/// </summary>
	public interface ISimpleDialogService
	{
		void ShowError(string message, string title = null, string buttonText = null);

		Task ShowErrorAsync(string message, string title = null, string buttonText = null);

		void ShowInfo(string message, string title = null, string buttonText = null);

		Task ShowInfoAsync(string message, string title = null, string buttonText = null);
	}
}
