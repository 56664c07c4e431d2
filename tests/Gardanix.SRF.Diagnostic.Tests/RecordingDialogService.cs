/*
 * Implements IDialogService for tests. Errors, questions and opened windows are recorded in lists,
 * the first info message completes Info, and every question is answered at once with Answer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardanix.Utilities.Services;

namespace Gardanix.SRF.Diagnostic.Tests
{
	/// <summary>
	/// Test helper: records the messages the view models show; only the members the tests reach.
	/// </summary>
	internal sealed class RecordingDialogService : IDialogService
	{
		public List<string> Errors { get; } = new List<string>();

		/// <summary>
		/// TrySetResult keeps only the first info message and drops later ones, so tests can await
		/// the first.
		/// </summary>
		public TaskCompletionSource<string> Info { get; } = new TaskCompletionSource<string>();

		public void ShowError(string message, string title = null, string buttonText = null) => Errors.Add(message);

		public Task ShowErrorAsync(string message, string title = null, string buttonText = null)
		{
			Errors.Add(message);
			return Task.CompletedTask;
		}

		public void ShowInfo(string message, string title = null, string buttonText = null) => Info.TrySetResult(message);

		public Task ShowInfoAsync(string message, string title = null, string buttonText = null)
		{
			Info.TrySetResult(message);
			return Task.CompletedTask;
		}

		public List<string> Questions { get; } = new List<string>();

		/// <summary>
		/// Index of the answer every question gets.
		/// </summary>
		public int Answer { get; set; }

		/// <summary>
		/// Returns Answer at once, which defaults to 0, the first answer; the answers dictionary is
		/// ignored.
		/// </summary>
		public Task<int> AskUserAsync(string message, Dictionary<string, string> answers, string title, string headline)
		{
			Questions.Add(message);
			return Task.FromResult(Answer);
		}

		public Task<string> ShowOpenFileDialogAsync(string title, string initialDirectory, string filter, string fileName) => throw new NotSupportedException();

		public Task<string> ShowSaveFileDialogAsync(string title, string initialDirectory, string filter, string fileName) => throw new NotSupportedException();

		public List<object> Windows { get; } = new List<object>();

		/// <summary>
		/// Windows are not shown; tests take the view model from Windows and drive it themselves.
		/// </summary>
		public void ShowWindow(object viewModel) => Windows.Add(viewModel);
	}
}
