// Stand-in for LiveCharts (WPF): ChartValues<T> and UpdaterState of namespace LiveCharts.
// No WPF types here, so these run under Mono.
using System.Collections.ObjectModel;

namespace LiveCharts
{
    /// <summary>
    /// The points of one series. A plain observable collection; subclasses may override
    /// <see cref="Collection{T}.InsertItem"/> (e.g. to drop old points).
    /// </summary>
    public class ChartValues<T> : ObservableCollection<T>
    {
    }

    /// <summary>Whether a chart follows changes of its data.</summary>
    public enum UpdaterState
    {
        /// <summary>The chart follows data changes (the default).</summary>
        Running,

        Paused,
    }
}
