/*
 * Contract for objects that raise FocusRequested to ask for focus.
 */
using System;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces
{
    internal interface ICanBeFocussed
    {
        event EventHandler FocusRequested;
    }
}
