using System.Threading.Tasks;

namespace Gardanix.Utilities.Services
{
	/// <summary>
	/// Shows error and info messages to the user.
	/// </summary>
	public interface ISimpleDialogService
	{
		/// <summary>
		/// Shows an error message and returns when the user has closed it.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="title">The title, or <c>null</c> for a default one.</param>
		/// <param name="buttonText">The text of the close button, or <c>null</c> for a default one.</param>
		void ShowError(string message, string title = null, string buttonText = null);

		/// <summary>
		/// Shows an error message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="title">The title, or <c>null</c> for a default one.</param>
		/// <param name="buttonText">The text of the close button, or <c>null</c> for a default one.</param>
		/// <returns>A task that completes when the user has closed the message.</returns>
		Task ShowErrorAsync(string message, string title = null, string buttonText = null);

		/// <summary>
		/// Shows an info message and returns when the user has closed it.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="title">The title, or <c>null</c> for a default one.</param>
		/// <param name="buttonText">The text of the close button, or <c>null</c> for a default one.</param>
		void ShowInfo(string message, string title = null, string buttonText = null);

		/// <summary>
		/// Shows an info message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="title">The title, or <c>null</c> for a default one.</param>
		/// <param name="buttonText">The text of the close button, or <c>null</c> for a default one.</param>
		/// <returns>A task that completes when the user has closed the message.</returns>
		Task ShowInfoAsync(string message, string title = null, string buttonText = null);
	}
}
