/*
 * Combines view loaded and closed notifications with a HasView flag.
 */
namespace Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces
{
    interface IKnowIfIHaveAView : IWantToBeNotifiedWhenMyViewHasBeenLoaded, IWantToBeNotifiedWhenMyViewHasBeenClosed
    {
        bool HasView { get; }
    }
}
