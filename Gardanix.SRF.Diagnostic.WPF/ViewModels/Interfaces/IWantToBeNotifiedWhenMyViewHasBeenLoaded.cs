/*
 * Contract with a ViewLoaded method for notification once the view loads.
 */
namespace Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces
{
    interface IWantToBeNotifiedWhenMyViewHasBeenLoaded
    {                       
        void ViewLoaded();  
    }
}
