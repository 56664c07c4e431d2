using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces;
using Gardanix.Utilities;
using Gardanix.Utilities.Services;
using Unclassified.TxLib;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
	/// <summary>
	/// Error log window. Every read fetches the whole log; entries are listed newest first.
	/// </summary>
	internal class ErrorDataWindowViewModel : BaseViewModel, ICanBeFocussed, ICanCloseViews, IWantToBeNotifiedWhenMyViewHasBeenLoaded, IWantToBeNotifiedWhenMyViewIsBeingClosed, IWantToBeNotifiedWhenMyViewHasBeenClosed
	{
		public ErrorDataWindowViewModel(ICommunicationService communicationService, IDialogService dialogService)
		{
			this.CommunicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
			this.DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

			this.Title = Tx.T("SRF.Diagnostic.WPF:ViewModels.ErrorDataWindowViewModel.Title");
			Tx.DictionaryChanged += (sender, e) =>
			{
				this.Title = Tx.T("SRF.Diagnostic.WPF:ViewModels.ErrorDataWindowViewModel.Title");
			};

			this.RefreshErrorDataCommand = new RelayCommand(async parameter => await this.RefreshErrorDataAsync(), this.CanRefreshErrorData);
		}

		public ObservableCollection<ErrorDataViewModel> ErrorData { get; } = new ObservableCollection<ErrorDataViewModel>();

		public ProgressViewModel ProgressViewModel { get; } = new ProgressViewModel();

		public ICommand RefreshErrorDataCommand { get; }

		/// <summary>
		/// Reads the error log and replaces the list with its entries, newest first, numbered from
		/// 0 for the newest. Entries read before a failure are listed too; the failure, whether
		/// thrown or reported in the result, is shown as an error.
		/// </summary>
		public async Task RefreshErrorDataAsync()
		{
			try
			{
				this.IsBusy = true;

				this.ProgressViewModel.Text = Tx.T("SRF.Diagnostic.WPF:ViewModels.ErrorDataWindowViewModel.Progress.Text");
				this.ProgressViewModel.Progress = 0;
				this.ProgressViewModel.IsVisible = true;

				// The service reports 0 to 1 and the progress bar expects percent.
				var progress = new Progress<double>(value => this.ProgressViewModel.Progress = value * 100);

				var result = await this.CommunicationService.GetErrorDataAsync(progress);

				// The sort is stable, so entries with the same timestamp keep the device's order,
				// which is newest first.
				this.ErrorData.Clear();
				foreach (var entry in result.ErrorData.Select(data => new ErrorDataViewModel(data)).OrderByDescending(entry => entry.Timestamp))
				{
					entry.Index = this.ErrorData.Count;
					this.ErrorData.Add(entry);
				}

				if (result.Exception != null)
				{
					await this.ShowReadErrorAsync(result.Exception);
				}
			}
			catch (Exception ex)
			{
				this.Log(ex);
				await this.ShowReadErrorAsync(ex);
			}
			finally
			{
				// As in the teach-in window: closing is allowed at once, the progress bar stays
				// visible for 1.5 s.
				this.IsBusy = false;
				await Task.Delay(1500);
				this.ProgressViewModel.IsVisible = false;
			}
		}

		private Task ShowReadErrorAsync(Exception exception)
		{
			return this.DialogService.ShowErrorAsync(exception.ToDetailledString(), Tx.T("SRF.Diagnostic.WPF:ViewModels.ErrorDataWindowViewModel.Error Messages.Error data reading error.Title"), Tx.T("SRF.Diagnostic.WPF:ViewModels.ErrorDataWindowViewModel.Error Messages.Error data reading error.Text"));
		}

		private bool CanRefreshErrorData(object parameter)
		{
			return !this.IsBusy && this.CommunicationService.IsConnected;
		}

		#region ICanBeFocussed

		public void Focus()
		{
			this.OnFocusRequested();
		}

		public event EventHandler FocusRequested;
		protected void OnFocusRequested()
		{
			this.FocusRequested?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region ICanCloseViews

		public void Close()
		{
			this.OnCloseRequested();
		}

		public event EventHandler CloseRequested;
		protected void OnCloseRequested()
		{
			this.CloseRequested?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region IWantToBeNotifiedWhenMyViewHasBeenLoaded

		async void IWantToBeNotifiedWhenMyViewHasBeenLoaded.ViewLoaded()
		{
			// RefreshErrorDataAsync catches every exception itself.
			await this.RefreshErrorDataAsync();
		}

		#endregion

		#region IWantToBeNotifiedWhenMyViewIsBeingClosed

		bool IWantToBeNotifiedWhenMyViewIsBeingClosed.CanCloseView()
		{
			// Closing is refused while a read is running.
			if (this.IsBusy)
			{
				this.DialogService.ShowInfo(Tx.T("SRF.Diagnostic.WPF:ViewModels.ErrorDataWindowViewModel.Error Messages.Close after update info.Text"), Tx.T("SRF.Diagnostic.WPF:ViewModels.ErrorDataWindowViewModel.Error Messages.Close after update info.Title"));
				return false;
			}

			return true;
		}

		#endregion

		#region IWantToBeNotifiedWhenMyViewHasBeenClosed

		void IWantToBeNotifiedWhenMyViewHasBeenClosed.ViewClosed()
		{
			this.OnClosed();
		}

		public event EventHandler Closed;
		protected void OnClosed()
		{
			this.Closed?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		protected IDialogService DialogService { get; }

		protected ICommunicationService CommunicationService { get; }
	}
}
