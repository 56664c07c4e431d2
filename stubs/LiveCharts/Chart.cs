// Stand-in for LiveCharts (WPF): the chart controls. They keep series, axes and visual elements
// as bindable properties but do not plot anything: a chart renderer is not rebuilt. A chart
// draws only a plain placeholder, a thin frame with its series' titles.
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LiveCharts.Definitions.Charts;

namespace LiveCharts.Wpf.Charts.Base
{
    /// <summary>Base of the chart controls (stand-in: draws a placeholder only).</summary>
    public abstract class Chart : Control
    {
        /// <summary>Identifies <see cref="UpdaterState"/>.</summary>
        public static readonly DependencyProperty UpdaterStateProperty = DependencyProperty.Register(
            nameof(UpdaterState), typeof(UpdaterState), typeof(Chart), new PropertyMetadata(UpdaterState.Running));

        /// <summary>Identifies <see cref="Series"/>.</summary>
        public static readonly DependencyProperty SeriesProperty = DependencyProperty.Register(
            nameof(Series), typeof(SeriesCollection), typeof(Chart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Identifies <see cref="AxisX"/>.</summary>
        public static readonly DependencyProperty AxisXProperty = DependencyProperty.Register(
            nameof(AxisX), typeof(AxesCollection), typeof(Chart), new PropertyMetadata(null));

        /// <summary>Identifies <see cref="AxisY"/>.</summary>
        public static readonly DependencyProperty AxisYProperty = DependencyProperty.Register(
            nameof(AxisY), typeof(AxesCollection), typeof(Chart), new PropertyMetadata(null));

        /// <summary>Identifies <see cref="VisualElements"/>.</summary>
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

        /// <summary>The series shown.</summary>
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

        /// <summary>Draws the placeholder: a thin frame and the series' titles.</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            var bounds = new Rect(RenderSize);
            drawingContext.DrawRectangle(Brushes.Transparent, new Pen(Brushes.LightGray, 1), bounds);

            string titles = string.Join(", ", (Series ?? new SeriesCollection()).Select(series => series.Title).Where(title => !string.IsNullOrEmpty(title)));
            if (titles.Length == 0)
                return;

            var text = new FormattedText(titles, CultureInfo.CurrentUICulture, FlowDirection,
                                         new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize,
                                         Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            drawingContext.DrawText(text, new Point(4, 4));
        }
    }
}

namespace LiveCharts.Wpf
{
    /// <summary>A chart with X and Y axes (stand-in: draws a placeholder only).</summary>
    public class CartesianChart : Charts.Base.Chart
    {
    }
}
