/*
 * Contract with a ViewClosed method for notification after the view closes.
 */
namespace Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces
{
    interface IWantToBeNotifiedWhenMyViewHasBeenClosed
    {                       
        void ViewClosed();  
    }
}
