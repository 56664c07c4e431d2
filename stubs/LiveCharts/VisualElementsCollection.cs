// Stand-in for LiveCharts (WPF): the collection type of Chart.VisualElements, in namespace
// LiveCharts.Definitions.Charts, and its AddRange helper in namespace LiveCharts.Helpers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LiveCharts.Definitions.Charts;
using LiveCharts.Wpf;

namespace LiveCharts.Definitions.Charts
{
    public class VisualElementsCollection : ObservableCollection<VisualElement>
    {
    }
}

namespace LiveCharts.Helpers
{
    public static class Extensions
    {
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
