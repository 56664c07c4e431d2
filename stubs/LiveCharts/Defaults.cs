// Stand-in for LiveCharts (WPF): the point types of namespace LiveCharts.Defaults.
// No WPF types here, so these run under Mono.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LiveCharts.Defaults
{
    /// <summary>A point with X and Y that tells when either changes.</summary>
    public class ObservablePoint : INotifyPropertyChanged
    {
        private double _x;
        private double _y;

        /// <summary>Creates the point (<paramref name="x"/>, <paramref name="y"/>).</summary>
        public ObservablePoint(double x, double y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>The X value.</summary>
        public double X
        {
            get => _x;
            set
            {
                if (_x.Equals(value))
                    return;
                _x = value;
                OnPropertyChanged();
            }
        }

        /// <summary>The Y value.</summary>
        public double Y
        {
            get => _y;
            set
            {
                if (_y.Equals(value))
                    return;
                _y = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>A value at a point in time.</summary>
    public class DateTimePoint
    {
        /// <summary>Creates the point (<paramref name="dateTime"/>, <paramref name="value"/>).</summary>
        public DateTimePoint(DateTime dateTime, double value)
        {
            DateTime = dateTime;
            Value = value;
        }

        /// <summary>The time.</summary>
        public DateTime DateTime { get; }

        /// <summary>The value.</summary>
        public double Value { get; }
    }
}
