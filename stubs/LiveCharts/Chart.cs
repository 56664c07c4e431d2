// Stand-in for LiveCharts (WPF): the chart controls. They keep series, axes and visual elements
// as bindable properties but draw nothing: a chart renderer is not rebuilt.
using System.Windows;
using System.Windows.Controls;
using LiveCharts.Definitions.Charts;

namespace LiveCharts.Wpf.Charts.Base
{
    /// <summary>Base of the chart controls (stand-in: draws nothing).</summary>
    public abstract class Chart : Control
    {
        public static readonly DependencyProperty UpdaterStateProperty = DependencyProperty.Register(
            nameof(UpdaterState), typeof(UpdaterState), typeof(Chart), new PropertyMetadata(UpdaterState.Running));

        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
            nameof(Series), typeof(SeriesCollection), typeof(Chart), new PropertyMetadata(null));

        public static readonly DependencyProperty AxisXProperty = DependencyProperty.Register(
            nameof(AxisX), typeof(AxesCollection), typeof(Chart), new PropertyMetadata(null));

        public static readonly DependencyProperty AxisYProperty = DependencyProperty.Register(
            nameof(AxisY), typeof(AxesCollection), typeof(Chart), new PropertyMetadata(null));

        public static readonly DependencyProperty VisualElementsProperty = DependencyProperty.Register(
            nameof(VisualElements), typeof(VisualElementsCollection), typeof(Chart), new PropertyMetadata(null));

        /// <summary>Gives each chart its own empty collections, so XAML can add items to them.</summary>
        protected Chart()
        {
            SetValue(SeriesProperty, new SeriesCollection());
            SetValue(AxisXProperty, new AxesCollection());
            SetValue(AxisYProperty, new AxesCollection());
            SetValue(VisualElementsProperty, new VisualElementsCollection());
        }

        /// <summary>Whether the chart follows data changes.</summary>
        public UpdaterState UpdaterState
        {
            get => (UpdaterState)GetValue(UpdaterStateProperty);
            set => SetValue(UpdaterStateProperty, value);
        }

        public SeriesCollection Series
        {
            get => (SeriesCollection)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        /// <summary>The X axes; series and visual elements refer to them by index.</summary>
        public AxesCollection AxisX
        {
            get => (AxesCollection)GetValue(AxisXProperty);
            set => SetValue(AxisXProperty, value);
        }

        /// <summary>The Y axes; series and visual elements refer to them by index.</summary>
        public AxesCollection AxisY
        {
            get => (AxesCollection)GetValue(AxisYProperty);
            set => SetValue(AxisYProperty, value);
        }

        /// <summary>Elements placed at chart coordinates (stand-in: kept, not shown).</summary>
        public VisualElementsCollection VisualElements
        {
            get => (VisualElementsCollection)GetValue(VisualElementsProperty);
            set => SetValue(VisualElementsProperty, value);
        }
    }
}

namespace LiveCharts.Wpf
{
    /// <summary>A chart with X and Y axes (stand-in: draws nothing).</summary>
    public class CartesianChart : Charts.Base.Chart
    {
    }
}
