// Stand-in for LiveCharts (WPF): series, axes and visual elements of namespace LiveCharts.Wpf,
// kept as plain dependency properties so XAML can bind them; nothing here plots.
// Series, axes and separators are Freezables held in FreezableCollections, so their {Binding}s
// find the chart's DataContext without being in the visual tree.
using System;
using System.Collections;
using System.Windows;

namespace LiveCharts.Wpf
{
    public abstract class Series : Freezable
    {
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
            nameof(Values), typeof(IEnumerable), typeof(Series), new PropertyMetadata(null));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(Series), new PropertyMetadata(null));

        /// <summary>The points, e.g. a ChartValues&lt;ObservablePoint&gt; or ChartValues&lt;DateTimePoint&gt;.</summary>
        public IEnumerable Values
        {
            get => (IEnumerable)GetValue(ValuesProperty);
            set => SetValue(ValuesProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }

    public class LineSeries : Series
    {
        protected override Freezable CreateInstanceCore() => new LineSeries();
    }

    public class SeriesCollection : FreezableCollection<Series>
    {
        protected override Freezable CreateInstanceCore() => new SeriesCollection();
    }

    public class Axis : Freezable
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(Axis), new PropertyMetadata(null));

        public static readonly DependencyProperty LabelFormatterProperty = DependencyProperty.Register(
            nameof(LabelFormatter), typeof(Func<double, string>), typeof(Axis), new PropertyMetadata(null));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            nameof(MinValue), typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            nameof(MaxValue), typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty SeparatorProperty = DependencyProperty.Register(
            nameof(Separator), typeof(Separator), typeof(Axis), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowLabelsProperty = DependencyProperty.Register(
            nameof(ShowLabels), typeof(bool), typeof(Axis), new PropertyMetadata(true));

        /// <summary>Gives each axis its own separator.</summary>
        public Axis()
        {
            SetValue(SeparatorProperty, new Separator());
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>Turns a value on the axis into its label; null for the default.</summary>
        public Func<double, string> LabelFormatter
        {
            get => (Func<double, string>)GetValue(LabelFormatterProperty);
            set => SetValue(LabelFormatterProperty, value);
        }

        /// <summary>The lowest value shown; NaN to follow the data.</summary>
        public double MinValue
        {
            get => (double)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        /// <summary>The highest value shown; NaN to follow the data.</summary>
        public double MaxValue
        {
            get => (double)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>The lines across the chart at steps of this axis.</summary>
        public Separator Separator
        {
            get => (Separator)GetValue(SeparatorProperty);
            set => SetValue(SeparatorProperty, value);
        }

        public bool ShowLabels
        {
            get => (bool)GetValue(ShowLabelsProperty);
            set => SetValue(ShowLabelsProperty, value);
        }

        protected override Freezable CreateInstanceCore() => new Axis();
    }

    public class AxesCollection : FreezableCollection<Axis>
    {
        protected override Freezable CreateInstanceCore() => new AxesCollection();
    }

    public class Separator : Freezable
    {
        public static readonly DependencyProperty StepProperty = DependencyProperty.Register(
            nameof(Step), typeof(double), typeof(Separator), new PropertyMetadata(double.NaN));

        /// <summary>The distance between two lines in axis units; NaN to choose it from the data.</summary>
        public double Step
        {
            get => (double)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        protected override Freezable CreateInstanceCore() => new Separator();
    }

    /// <summary>A UI element placed on a chart at (<see cref="X"/>, <see cref="Y"/>) of the axes it names.</summary>
    public class VisualElement : FrameworkElement
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register(
            nameof(X), typeof(double), typeof(VisualElement), new PropertyMetadata(0d));

        public static readonly DependencyProperty YProperty = DependencyProperty.Register(
            nameof(Y), typeof(double), typeof(VisualElement), new PropertyMetadata(0d));

        public static readonly DependencyProperty AxisXProperty = DependencyProperty.Register(
            nameof(AxisX), typeof(int), typeof(VisualElement), new PropertyMetadata(0));

        public static readonly DependencyProperty AxisYProperty = DependencyProperty.Register(
            nameof(AxisY), typeof(int), typeof(VisualElement), new PropertyMetadata(0));

        public static readonly DependencyProperty UIElementProperty = DependencyProperty.Register(
            nameof(UIElement), typeof(UIElement), typeof(VisualElement), new PropertyMetadata(null));

        /// <summary>The X position in units of axis <see cref="AxisX"/>.</summary>
        public double X
        {
            get => (double)GetValue(XProperty);
            set => SetValue(XProperty, value);
        }

        /// <summary>The Y position in units of axis <see cref="AxisY"/>.</summary>
        public double Y
        {
            get => (double)GetValue(YProperty);
            set => SetValue(YProperty, value);
        }

        /// <summary>Index of the X axis in the chart's AxisX.</summary>
        public int AxisX
        {
            get => (int)GetValue(AxisXProperty);
            set => SetValue(AxisXProperty, value);
        }

        /// <summary>Index of the Y axis in the chart's AxisY.</summary>
        public int AxisY
        {
            get => (int)GetValue(AxisYProperty);
            set => SetValue(AxisYProperty, value);
        }

        public UIElement UIElement
        {
            get => (UIElement)GetValue(UIElementProperty);
            set => SetValue(UIElementProperty, value);
        }
    }
}
