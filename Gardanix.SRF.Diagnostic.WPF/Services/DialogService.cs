using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Gardanix.SRF.Diagnostic.WPF.UI.Windows;
using Gardanix.SRF.Diagnostic.WPF.ViewModels;
using Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces;
using Gardanix.Utilities;
using Gardanix.Utilities.Services;
using Microsoft.Win32;
using Unclassified.TxLib;

namespace Gardanix.SRF.Diagnostic.WPF.Services
{
	/// <summary>
	/// Shows messages in message boxes, questions in a <see cref="QuestionWindow"/>, the file
	/// dialogs of Windows, and the window of each view model. Everything runs on the UI thread.
	/// </summary>
	internal class DialogService : IDialogService
	{
		/// <summary>
		/// The window type for each view model type that <see cref="ShowWindow"/> accepts.
		/// </summary>
		private static readonly Dictionary<Type, Func<Window>> WindowFactories = new Dictionary<Type, Func<Window>>
		{
			[typeof(ConfigurationWindowViewModel)] = () => new ConfigurationWindow(),
			[typeof(TeachDataWindowViewModel)] = () => new TeachDataWindow(),
			[typeof(ErrorDataWindowViewModel)] = () => new ErrorDataWindow(),
			[typeof(LoadTextsWindowViewModel)] = () => new LoadTextsWindow(),
			[typeof(EditCircuitViewModel)] = () => new EditCircuitWindow(),
			[typeof(LicenseInfoWindowViewModel)] = () => new LicenseInfoWindow(),
		};

		/// <summary>
		/// Message boxes cannot label their button, so <paramref name="buttonText"/> is not shown.
		/// </summary>
		public void ShowError(string message, string title = null, string buttonText = null)
		{
			this.ShowMessage(message, title ?? Tx.T("SRF.Diagnostic.WPF:Services.DialogService.Error.Title"), MessageBoxImage.Error);
		}

		public Task ShowErrorAsync(string message, string title = null, string buttonText = null)
		{
			return DispatcherHelper.RunAsync(() =>
			{
				this.ShowError(message, title, buttonText);
				return Task.CompletedTask;
			});
		}

		/// <summary>
		/// Message boxes cannot label their button, so <paramref name="buttonText"/> is not shown.
		/// </summary>
		public void ShowInfo(string message, string title = null, string buttonText = null)
		{
			this.ShowMessage(message, title ?? Tx.T("SRF.Diagnostic.WPF:Services.DialogService.Info.Title"), MessageBoxImage.Information);
		}

		public Task ShowInfoAsync(string message, string title = null, string buttonText = null)
		{
			return DispatcherHelper.RunAsync(() =>
			{
				this.ShowInfo(message, title, buttonText);
				return Task.CompletedTask;
			});
		}

		/// <summary>
		/// Returns the index of the chosen answer, or -1 when the window is closed without one.
		/// </summary>
		public async Task<int> AskUserAsync(string message, Dictionary<string, string> answers, string title, string headline)
		{
			int answer = -1;
			await DispatcherHelper.RunAsync(() =>
			{
				var window = new QuestionWindow(message, answers, title, headline) { Owner = GetActiveWindow() };
				window.ShowDialog();
				answer = window.ChosenIndex;
				return Task.CompletedTask;
			});

			return answer;
		}

		public Task<string> ShowOpenFileDialogAsync(string title, string initialDirectory, string filter, string fileName)
		{
			return ShowFileDialogAsync(new OpenFileDialog(), title, initialDirectory, filter, fileName);
		}

		public Task<string> ShowSaveFileDialogAsync(string title, string initialDirectory, string filter, string fileName)
		{
			return ShowFileDialogAsync(new SaveFileDialog(), title, initialDirectory, filter, fileName);
		}

		/// <summary>
		/// Opens the window of <paramref name="viewModel"/> without waiting for it, and connects
		/// the view model's close, focus, loaded and closing requests and notices to it.
		/// </summary>
		public void ShowWindow(object viewModel)
		{
			if (viewModel == null)
			{
				throw new ArgumentNullException(nameof(viewModel));
			}

			if (!WindowFactories.TryGetValue(viewModel.GetType(), out var createWindow))
			{
				throw new NotSupportedException($"No window is known for {viewModel.GetType()}.");
			}

			Window window = createWindow();
			window.DataContext = viewModel;
			window.Owner = Application.Current?.MainWindow != window ? Application.Current?.MainWindow : null;

			EventHandler closeRequested = (sender, e) => DispatcherHelper.CheckBeginInvokeOnUI(window.Close);
			EventHandler focusRequested = (sender, e) => DispatcherHelper.CheckBeginInvokeOnUI(() => window.Activate());

			if (viewModel is ICanCloseViews canCloseViews)
			{
				canCloseViews.CloseRequested += closeRequested;
			}

			if (viewModel is ICanBeFocussed canBeFocussed)
			{
				canBeFocussed.FocusRequested += focusRequested;
			}

			if (viewModel is IWantToBeNotifiedWhenMyViewHasBeenLoaded wantsLoaded)
			{
				window.Loaded += (sender, e) => wantsLoaded.ViewLoaded();
			}

			if (viewModel is IWantToBeNotifiedWhenMyViewIsBeingClosed wantsClosing)
			{
				window.Closing += (sender, e) => e.Cancel = e.Cancel || !wantsClosing.CanCloseView();
			}

			window.Closed += (sender, e) =>
			{
				if (viewModel is ICanCloseViews closingViewModel)
				{
					closingViewModel.CloseRequested -= closeRequested;
				}

				if (viewModel is ICanBeFocussed focussedViewModel)
				{
					focussedViewModel.FocusRequested -= focusRequested;
				}

				(viewModel as IWantToBeNotifiedWhenMyViewHasBeenClosed)?.ViewClosed();
			};

			window.Show();
		}

		private void ShowMessage(string message, string title, MessageBoxImage image)
		{
			Window owner = GetActiveWindow();
			if (owner != null)
			{
				MessageBox.Show(owner, message, title, MessageBoxButton.OK, image);
			}
			else
			{
				MessageBox.Show(message, title, MessageBoxButton.OK, image);
			}
		}

		private static async Task<string> ShowFileDialogAsync(FileDialog dialog, string title, string initialDirectory, string filter, string fileName)
		{
			string result = null;
			await DispatcherHelper.RunAsync(() =>
			{
				if (title != null)
				{
					dialog.Title = title;
				}

				if (initialDirectory != null)
				{
					dialog.InitialDirectory = initialDirectory;
				}

				if (filter != null)
				{
					dialog.Filter = filter;
				}

				if (fileName != null)
				{
					dialog.FileName = fileName;
				}

				Window owner = GetActiveWindow();
				if ((owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog()) == true)
				{
					result = dialog.FileName;
				}

				return Task.CompletedTask;
			});

			return result;
		}

		/// <summary>
		/// Gets the active window of the program, else its main window, to own a dialog.
		/// </summary>
		private static Window GetActiveWindow()
		{
			return Application.Current?.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive) ?? Application.Current?.MainWindow;
		}
	}
}
