// Stand-in for LiveCharts (WPF): series, axes and visual elements of namespace LiveCharts.Wpf,
// kept as plain dependency properties so XAML can bind them; nothing here plots.
// Series, axes and separators are Freezables held in FreezableCollections, so their {Binding}s
// find the chart's DataContext without being in the visual tree.
using System;
using System.Collections;
using System.Windows;

namespace LiveCharts.Wpf
{
    /// <summary>Base of the series types.</summary>
    public abstract class Series : Freezable
    {
        /// <summary>Identifies <see cref="Values"/>.</summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
            nameof(Values), typeof(IEnumerable), typeof(Series), new PropertyMetadata(null));

        /// <summary>Identifies <see cref="Title"/>.</summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(Series), new PropertyMetadata(null));

        /// <summary>The points, e.g. a ChartValues&lt;ObservablePoint&gt; or ChartValues&lt;DateTimePoint&gt;.</summary>
        public IEnumerable Values
        {
            get => (IEnumerable)GetValue(ValuesProperty);
            set => SetValue(ValuesProperty, value);
        }

        /// <summary>The series' name, e.g. for a legend.</summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }

    /// <summary>A series drawn as a line through its points.</summary>
    public class LineSeries : Series
    {
        /// <inheritdoc />
        protected override Freezable CreateInstanceCore() => new LineSeries();
    }

    /// <summary>The series of a chart.</summary>
    public class SeriesCollection : FreezableCollection<Series>
    {
        /// <inheritdoc />
        protected override Freezable CreateInstanceCore() => new SeriesCollection();
    }

    /// <summary>An axis of a chart.</summary>
    public class Axis : Freezable
    {
        /// <summary>Identifies <see cref="Title"/>.</summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(Axis), new PropertyMetadata(null));

        /// <summary>Identifies <see cref="LabelFormatter"/>.</summary>
        public static readonly DependencyProperty LabelFormatterProperty = DependencyProperty.Register(
            nameof(LabelFormatter), typeof(Func<double, string>), typeof(Axis), new PropertyMetadata(null));

        /// <summary>Identifies <see cref="MinValue"/>.</summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            nameof(MinValue), typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

        /// <summary>Identifies <see cref="MaxValue"/>.</summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            nameof(MaxValue), typeof(double), typeof(Axis), new PropertyMetadata(double.NaN));

        /// <summary>Identifies <see cref="Separator"/>.</summary>
        public static readonly DependencyProperty SeparatorProperty = DependencyProperty.Register(
            nameof(Separator), typeof(Separator), typeof(Axis), new PropertyMetadata(null));

        /// <summary>Identifies <see cref="ShowLabels"/>.</summary>
        public static readonly DependencyProperty ShowLabelsProperty = DependencyProperty.Register(
            nameof(ShowLabels), typeof(bool), typeof(Axis), new PropertyMetadata(true));

        /// <summary>Gives each axis its own separator.</summary>
        public Axis()
        {
            SetValue(SeparatorProperty, new Separator());
        }

        /// <summary>The axis' title.</summary>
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

        /// <summary>Whether the axis shows its labels.</summary>
        public bool ShowLabels
        {
            get => (bool)GetValue(ShowLabelsProperty);
            set => SetValue(ShowLabelsProperty, value);
        }

        /// <inheritdoc />
        protected override Freezable CreateInstanceCore() => new Axis();
    }

    /// <summary>The axes of one direction of a chart.</summary>
    public class AxesCollection : FreezableCollection<Axis>
    {
        /// <inheritdoc />
        protected override Freezable CreateInstanceCore() => new AxesCollection();
    }

    /// <summary>The separator lines of an axis.</summary>
    public class Separator : Freezable
    {
        /// <summary>Identifies <see cref="Step"/>.</summary>
        public static readonly DependencyProperty StepProperty = DependencyProperty.Register(
            nameof(Step), typeof(double), typeof(Separator), new PropertyMetadata(double.NaN));

        /// <summary>The distance between two lines in axis units; NaN to choose it from the data.</summary>
        public double Step
        {
            get => (double)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        /// <inheritdoc />
        protected override Freezable CreateInstanceCore() => new Separator();
    }

    /// <summary>A UI element placed on a chart at (<see cref="X"/>, <see cref="Y"/>) of the axes it names.</summary>
    public class VisualElement : FrameworkElement
    {
        /// <summary>Identifies <see cref="X"/>.</summary>
        public static readonly DependencyProperty XProperty = DependencyProperty.Register(
            nameof(X), typeof(double), typeof(VisualElement), new PropertyMetadata(0d));

        /// <summary>Identifies <see cref="Y"/>.</summary>
        public static readonly DependencyProperty YProperty = DependencyProperty.Register(
            nameof(Y), typeof(double), typeof(VisualElement), new PropertyMetadata(0d));

        /// <summary>Identifies <see cref="AxisX"/>.</summary>
        public static readonly DependencyProperty AxisXProperty = DependencyProperty.Register(
            nameof(AxisX), typeof(int), typeof(VisualElement), new PropertyMetadata(0));

        /// <summary>Identifies <see cref="AxisY"/>.</summary>
        public static readonly DependencyProperty AxisYProperty = DependencyProperty.Register(
            nameof(AxisY), typeof(int), typeof(VisualElement), new PropertyMetadata(0));

        /// <summary>Identifies <see cref="UIElement"/>.</summary>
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

        /// <summary>The element to show.</summary>
        public UIElement UIElement
        {
            get => (UIElement)GetValue(UIElementProperty);
            set => SetValue(UIElementProperty, value);
        }
    }
}
