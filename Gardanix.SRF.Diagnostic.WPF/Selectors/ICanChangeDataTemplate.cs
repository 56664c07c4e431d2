/*
 * Lets an object signal that its data template should be swapped.
 */
using System;

namespace Gardanix.SRF.Diagnostic.WPF.Selectors
{
    internal interface ICanChangeDataTemplate
    {
        event EventHandler DataTemplateShouldBeChanged;
    }
}
