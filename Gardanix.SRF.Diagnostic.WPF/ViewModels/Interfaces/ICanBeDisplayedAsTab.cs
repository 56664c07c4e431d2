/*
 * Contract exposing a read-only Name for view models displayed as tabs.
 */
namespace Gardanix.SRF.Diagnostic.WPF.ViewModels.Interfaces
{
    interface ICanBeDisplayedAsTab
    {
        string Name { get; }
    }
}
