// Stand-in for LiveCharts (WPF): the point types of namespace LiveCharts.Defaults.
// No WPF types here, so these run under Mono.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LiveCharts.Defaults
{
    public class ObservablePoint : INotifyPropertyChanged
    {
        private double _x;
        private double _y;

        public ObservablePoint(double x, double y)
        {
            _x = x;
            _y = y;
        }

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

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class DateTimePoint
    {
        public DateTimePoint(DateTime dateTime, double value)
        {
            DateTime = dateTime;
            Value = value;
        }

        /// <summary>
        /// Get-only in this stub, so a point cannot change after construction, unlike LiveCharts,
        /// whose DateTimePoint has settable DateTime and Value.
        /// </summary>
        public DateTime DateTime { get; }

        public double Value { get; }
    }
}
