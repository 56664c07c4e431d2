/*
 * Combines close requests and a closing check with Close() and a nullable override.
 */
using System;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces
{
    interface ICanOverrideCloseValues : ICanCloseViews, IWantToBeNotifiedWhenMyViewIsBeingClosed
    {
        void Close();

        Nullable<bool> CanCloseViewOverrideValue { get; set; }
    }
}
