// Stand-in for LiveCharts (WPF): the collection type of Chart.VisualElements, in namespace
// LiveCharts.Definitions.Charts, and its AddRange helper in namespace LiveCharts.Helpers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LiveCharts.Definitions.Charts;
using LiveCharts.Wpf;

namespace LiveCharts.Definitions.Charts
{
    /// <summary>The visual elements of a chart.</summary>
    public class VisualElementsCollection : ObservableCollection<VisualElement>
    {
    }
}

namespace LiveCharts.Helpers
{
    /// <summary>Helpers for chart collections.</summary>
    public static class Extensions
    {
        /// <summary>Adds each of <paramref name="items"/> to <paramref name="collection"/>, in order.</summary>
        public static void AddRange(this VisualElementsCollection collection, IEnumerable<VisualElement> items)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));
            if (items == null)
                throw new ArgumentNullException(nameof(items));

            foreach (var item in items)
                collection.Add(item);
        }
    }
}
