using System.Collections.Generic;
using System.Threading.Tasks;

namespace Gardanix.Utilities.Services
{
	/// <summary>
	/// Shows messages, questions, file dialogs and windows to the user.
	/// </summary>
	public interface IDialogService : ISimpleDialogService
	{
		/// <summary>
		/// Asks the user to choose one of several answers.
		/// </summary>
		/// <param name="message">The question.</param>
		/// <param name="answers">The answers in the order they are offered: each key is an answer's title, its value a text that explains it.</param>
		/// <param name="title">The title.</param>
		/// <param name="headline">The headline above the question.</param>
		/// <returns>The index of the chosen answer in <paramref name="answers"/>.</returns>
		Task<int> AskUserAsync(string message, Dictionary<string, string> answers, string title, string headline);

		/// <summary>
		/// Lets the user pick a file to open.
		/// </summary>
		/// <param name="title">The title, or <c>null</c> for a default one.</param>
		/// <param name="initialDirectory">The directory shown first, or <c>null</c>.</param>
		/// <param name="filter">The file filter, such as "Texts|*.srf", or <c>null</c>.</param>
		/// <param name="fileName">The file name proposed, or <c>null</c>.</param>
		/// <returns>The path of the chosen file, or <c>null</c> when the user cancelled.</returns>
		Task<string> ShowOpenFileDialogAsync(string title, string initialDirectory, string filter, string fileName);

		/// <summary>
		/// Lets the user pick a file to save to.
		/// </summary>
		/// <param name="title">The title, or <c>null</c> for a default one.</param>
		/// <param name="initialDirectory">The directory shown first, or <c>null</c>.</param>
		/// <param name="filter">The file filter, such as "Texts|*.srf", or <c>null</c>.</param>
		/// <param name="fileName">The file name proposed, or <c>null</c>.</param>
		/// <returns>The path of the chosen file, or <c>null</c> when the user cancelled.</returns>
		Task<string> ShowSaveFileDialogAsync(string title, string initialDirectory, string filter, string fileName);

		/// <summary>
		/// Shows the window that belongs to <paramref name="viewModel"/>, without waiting for it
		/// to close.
		/// </summary>
		/// <param name="viewModel">The view model of the window.</param>
		void ShowWindow(object viewModel);
	}
}
