/*
 * Contract for view models that raise CloseRequested to close views.
 */
using System;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces
{
    interface ICanCloseViews
    {
        event EventHandler CloseRequested;
    }
}
