/*
 * Backs the teach-in data window. It reads teach-in records from the communication service in
 * increments and lists them newest first. Loading the view triggers the first read, and
 * RefreshTeachDataCommand, enabled only while connected, starts each later read at the position
 * returned by the previous one. While a read runs, IsBusy is set, progress is shown, and closing
 * is refused. The localized title follows dictionary changes until the view has been closed.
 */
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
  internal class TeachDataWindowViewModel : BaseViewModel, ICanBeFocussed, ICanCloseViews, IWantToBeNotifiedWhenMyViewHasBeenLoaded, IWantToBeNotifiedWhenMyViewIsBeingClosed, IWantToBeNotifiedWhenMyViewHasBeenClosed
  {
    public TeachDataWindowViewModel(ICommunicationService communicationService, IDialogService dialogService)
    {
      this.CommunicationService = communicationService ?? throw new ArgumentNullException(nameof(communicationService));
      this.DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

      this.Title = Tx.T("SRF.Diagnostic.WPF:ViewModels.TeachDataWindowViewModel.Title");
      // Recomputes the title whenever the TxLib dictionary changes, so a language switch updates
      // it. The handler is removed when the view has been closed.
      Tx.DictionaryChanged += _dictionaryChanged = (sender, e) =>
      {
        this.Title = Tx.T("SRF.Diagnostic.WPF:ViewModels.TeachDataWindowViewModel.Title");
      };

      this.RefreshTeachDataCommand = new RelayCommand(RefreshTeachDataAsync, CanRefreshTeachData);
    }

    public ObservableCollection<TeachDataViewModel> TeachData { get; } = new ObservableCollection<TeachDataViewModel>();
    public ProgressViewModel ProgressViewModel { get; } = new ProgressViewModel();

    #region ICanBeFocussed

    public void Focus()
    {
      this.OnFocusRequested();
    }

    #endregion

    #region ICanCloseViews

    public void Close()
    {
      this.OnCloseRequested();
    }

    #endregion

    #region IWantToBeNotifiedWhenMyViewHasBeenLoaded

    void IWantToBeNotifiedWhenMyViewHasBeenLoaded.ViewLoaded()
    {
      // The method is async void, so nothing is awaited here; its errors are handled inside it.
      this.RefreshTeachDataAsync(null);
    }

    #endregion

    #region IWantToBeNotifiedWhenMyViewIsBeingClosed

    bool IWantToBeNotifiedWhenMyViewIsBeingClosed.CanCloseView()
    {
      // Refuses closing while a read is in progress and tells the user why with an info dialog.
      if (this.IsBusy)
      {
        DialogService.ShowInfo(Tx.T("SRF.Diagnostic.WPF:ViewModels.TeachDataWindowViewModel.Error Messages.Close after update info.Text"), Tx.T("SRF.Diagnostic.WPF:ViewModels.TeachDataWindowViewModel.Error Messages.Close after update info.Title"));
        return false;
      }

      return true;
    }

    #endregion

    #region IWantToBeNotifiedWhenMyViewHasBeenClosed

    void IWantToBeNotifiedWhenMyViewHasBeenClosed.ViewClosed()
    {
      // Tx.DictionaryChanged is reached through the type, so without removal the handler would
      // keep this view model referenced after the window is gone.
      Tx.DictionaryChanged -= _dictionaryChanged;
      this.OnClosed();
    }

    #endregion

    #region CloseCommand

    public event EventHandler Closed;
    protected void OnClosed()
    {
      Closed?.Invoke(this, EventArgs.Empty);
    }
    #endregion

    public ICommand RefreshTeachDataCommand { get; }
    private async void RefreshTeachDataAsync(object parameter)
    {
      try
      {
        this.IsBusy = true;

        this.ProgressViewModel.Text = Tx.T("SRF.Diagnostic.WPF:ViewModels.TeachDataWindowViewModel.Progress.Text");
        this.ProgressViewModel.Progress = 0;
        this.ProgressViewModel.IsVisible = true;

        // Reports arrive as fractions and are scaled to percent, so 0.25 shows as 25.
        var progress = new Progress<double>(value => this.ProgressViewModel.Progress = value * 100);

        // Null on the first read. Later reads pass the position the service returned last time.
        var result = await CommunicationService.GetTeachDataAsync(_lastTeachDataReadPosition, progress);
        // New records are sorted oldest first and each is inserted at index 0, which leaves the
        // newest on top. For example, records at 10:00 and 10:05 end up as 10:05, 10:00, then the
        // previously loaded items.
        foreach (var teach in result.TeachData.Select(t => new TeachDataViewModel(t)).OrderBy(t => t.Timestamp).ToArray())
        {
          this.TeachData.Insert(0, teach);
        }

        // Renumbers every row because the inserts shift all earlier items down.
        for (int index = 0; index < this.TeachData.Count; index++)
        {
          this.TeachData[index].Index = index;
        }

        // Only reached on success, so after a failed read the next refresh starts from the same
        // position again.
        _lastTeachDataReadPosition = result.Position;
      }
      catch (Exception ex)
      {
        // Any failure, including one from the service call, is shown as an error dialog instead of
        // escaping the async void method.
        await DialogService.ShowErrorAsync(ex.ToDetailledString(), Tx.T("SRF.Diagnostic.WPF:ViewModels.TeachDataWindowViewModel.Error Messages.Teach-in data reading error.Title"), Tx.T("SRF.Diagnostic.WPF:ViewModels.TeachDataWindowViewModel.Error Messages.Teach-in data reading error.Text"));
      }
      finally
      {
        this.IsBusy = false;
        // IsBusy is cleared first, so the window can close during the pause. The finished progress
        // stays visible for 1.5 seconds before it is hidden.
        await Task.Delay(1500);
        this.ProgressViewModel.IsVisible = false;
      }
    }
    private bool CanRefreshTeachData(object parameter)
    {
      // Re-evaluated by the command, so refreshing is disabled while the service reports no
      // connection.
      return CommunicationService.IsConnected;
    }
    protected IDialogService DialogService { get; }
    protected ICommunicationService CommunicationService { get; }

    public event EventHandler CloseRequested;
    protected void OnCloseRequested()
    {
      CloseRequested?.Invoke(this, EventArgs.Empty);
    }
    public event EventHandler FocusRequested;
    protected void OnFocusRequested()
    {
      FocusRequested?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Null until the first successful read.
    /// </summary>
    private int? _lastTeachDataReadPosition;

    private readonly EventHandler _dictionaryChanged;
  }
}
