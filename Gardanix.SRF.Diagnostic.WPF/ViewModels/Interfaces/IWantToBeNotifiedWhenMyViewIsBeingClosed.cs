/*
 * Contract whose CanCloseView reports whether the view may be closed.
 */
namespace Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces
{
    interface IWantToBeNotifiedWhenMyViewIsBeingClosed
    {
        bool CanCloseView();
    }
}
