using System.Collections.Generic;
using System.Threading.Tasks;

namespace Gardanix.Utilities.Services
{
	/// <summary>
	/// Shows messages, questions, file dialogs and windows to the user.
	/// </summary>
	public interface IDialogService : ISimpleDialogService
	{
		Task<int> AskUserAsync(string message, Dictionary<string, string> answers, string title, string headline);

		Task<string> ShowOpenFileDialogAsync(string title, string initialDirectory, string filter, string fileName);

		Task<string> ShowSaveFileDialogAsync(string title, string initialDirectory, string filter, string fileName);

		/// <summary>
		/// Shows the window of <paramref name="viewModel"/> without waiting for it to close.
		/// </summary>
		void ShowWindow(object viewModel);
	}
}
