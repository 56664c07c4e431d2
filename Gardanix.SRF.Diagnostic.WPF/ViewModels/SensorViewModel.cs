/*
 * Wraps a Sensor model for a WPF view. It forwards refresh and reset calls to the model, re-raises
 * the model's property changes as its own, and keeps a rolling history of readings. Each time the
 * model's Data changes, a time-stamped data point is recorded, both chart series gain a point, and
 * Device is updated, which can ask the view to switch its data template. When the model has no
 * name or position, the display text falls back to localized patterns built from the circuit and
 * sensor IDs.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Models;
using Gardanix.SRF.Diagnostic.Services;
using Gardanix.SRF.Diagnostic.WPF.Helpers;
using Gardanix.SRF.Diagnostic.WPF.Models;
using Gardanix.SRF.Diagnostic.WPF.Selectors;
using Gardanix.Utilities;
using LiveCharts;
using LiveCharts.Defaults;
using Unclassified.TxLib;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
  internal class SensorViewModel : BaseViewModel<Sensor, Sensor>, ISelectable, ICanChangeDataTemplate
  {
    public SensorViewModel(Sensor sensor, ICommunicationService communicationService) : base(sensor)
    {
      if (sensor == null)
        throw new ArgumentNullException("sensor");
      this.CommunicationService = communicationService ?? throw new ArgumentNullException("communicationService");

      _data.CollectionChanged += Data_CollectionChanged;
      ModelObject.PropertyChanged += ModelObject_PropertyChanged;

      // Read-only view over _data for binding, so consumers cannot add points themselves.
      DataPoints = new ReadOnlyLimitedObservableCollection<DataPoint<DateTime, SensorDataViewModel>>(_data);

      // Seeds the history with the sensor's current data so Data is not null from the start. The
      // chart series are not fed here and start empty.
      DataPoint<DateTime, SensorDataViewModel> dataPoint = new DataPoint<DateTime, SensorDataViewModel>(DateTime.Now, new SensorDataViewModel(sensor.Data));
      _data.Add(dataPoint);

      _latestDataPoint = dataPoint;
    }
    public Task RefreshAsync()
    {
      return ModelObject.RefreshAsync();
    }
    public Task RefreshDataAsync()
    {
      return ModelObject.RefreshDataAsync();
    }
    public Task RefreshOpeningCountAsync()
    {
      return ModelObject.RefreshOpeningCountAsync();
    }
    public Task ResetOpeningCountAsync()
    {
      return ModelObject.ResetOpeningCountAsync();
    }

    /// <summary>
    /// Each forwarded property reads straight through to the model, so the model's change is
    /// re-announced under the same name. Names not listed are ignored.
    /// </summary>
    private void ModelObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case nameof(Name):
          OnPropertyChanged(nameof(Name));
          break;

        case nameof(Position):
          OnPropertyChanged(nameof(Position));
          break;

        case nameof(Openings):
          OnPropertyChanged(nameof(Openings));
          break;

        case nameof(Data):
          DataPoint<DateTime, SensorDataViewModel> dataPoint = new DataPoint<DateTime, SensorDataViewModel>(DateTime.Now, new SensorDataViewModel(ModelObject.Data));
          // _latestDataPoint must be set before the add, because adding raises
          // Data_CollectionChanged, which announces Data, and the Data getter must already return
          // the new point.
          _latestDataPoint = dataPoint;
          _data.Add(dataPoint);

          this.SupplyVoltageChartValues.Add(new DateTimePoint(dataPoint.Key, dataPoint.Value.SupplyVoltage));
          this.TemperatureChartValues.Add(new DateTimePoint(dataPoint.Key, dataPoint.Value.Temperature));

          // Goes through the Device setter, which does nothing when the kind is unchanged and
          // otherwise requests a template change.
          this.Device = dataPoint.Value.Device;

          break;

        case nameof(IsPreviousSensorOpen):
          OnPropertyChanged(nameof(IsPreviousSensorOpen));
          break;

        case nameof(HasNextSensorOssdError):
          OnPropertyChanged(nameof(HasNextSensorOssdError));
          break;

        case nameof(IsOpen):
          OnPropertyChanged(nameof(IsOpen));
          break;

        case nameof(IsLoaded):
          OnPropertyChanged(nameof(IsLoaded));
          break;

        case nameof(HasLoadingError):
          OnPropertyChanged(nameof(HasLoadingError));
          break;
      }
    }
    private void Data_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      OnPropertyChanged(nameof(Data));
    }

    /// <summary>
    /// History of readings, constructed with a limit of 30. IsSelected also reads its Limit as a
    /// number of seconds.
    /// </summary>
    private readonly LimitedObservableCollection<DataPoint<DateTime, SensorDataViewModel>> _data = new LimitedObservableCollection<DataPoint<DateTime, SensorDataViewModel>>(30);

    private DataPoint<DateTime, SensorDataViewModel> _latestDataPoint;

    public byte ID
    {
      get
      {
        return ModelObject.ID;
      }
    }

    public string Name
    {
      get
      {
        // Without a model name, the device kind picks the pattern. Circuit and sensor IDs are
        // shown 1-based, and the sensor is padded to two digits, so circuit ID 0 and sensor ID 4
        // give "1" and "05".
        if (string.IsNullOrEmpty(ModelObject.Name))
        {
          switch (ModelObject.Data.GetDevice())
          {
            case Device.EmergencyStopPattern:
              return Tx.T("SRF.Diagnostic.WPF:ViewModels.SensorViewModel.Emergency stop patterns.Name",
                          "circuitID", $"{ModelObject.Circuit.ID + 1}",
                          "sensorID", $"{ID + 1:00}");

            case Device.ConnectionBoxPattern:
              return Tx.T("SRF.Diagnostic.WPF:ViewModels.SensorViewModel.Connection box patterns.Name",
                          "circuitID", $"{ModelObject.Circuit.ID + 1}",
                          "sensorID", $"{ID + 1:00}");

            default:
              return Tx.T("SRF.Diagnostic.WPF:ViewModels.SensorViewModel.Default patterns.Name",
                          "circuitID", $"{ModelObject.Circuit.ID + 1}",
                          "sensorID", $"{ID + 1:00}");
          }
        }

        return ModelObject.Name;
      }
      set
      {
        // Compares against the displayed name. Assigning the current fallback text while the model
        // name is empty therefore leaves the model unchanged.
        if (Name != value)
        {
          ModelObject.Name = value;
          OnPropertyChanged(nameof(Name));
        }
      }
    }
    public string Position
    {
      get
      {
        if (!string.IsNullOrEmpty(ModelObject.Position))
          return ModelObject.Position;

        return Tx.T("SRF.Diagnostic.WPF:ViewModels.SensorViewModel.Default patterns.Position",
                    "circuitID", $"{ModelObject.Circuit.ID + 1}",
                    "sensorID", $"{ID + 1:00}");
      }
      set
      {
        if (Position != value)
        {
          ModelObject.Position = value;
          OnPropertyChanged(nameof(Position));
        }
      }
    }
    public Device Device
    {
      get { return _device; }
      private set
      {
        if (_device == value)
          return;

        // The callback raises DataTemplateShouldBeChanged so the view can choose a template for
        // the new device kind. Name is announced as well because its fallback text depends on the
        // device kind.
        this.SetProperty(ref _device, value, nameof(Device), () => this.OnDataTemplateShouldBeChanged());

        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(Device));
      }
    }

    private Device _device;

    public uint Openings
    {
      get
      {
        return ModelObject.Openings;
      }
    }

    public SensorDataViewModel Data
    {
      get
      {
        return _latestDataPoint?.Value;
      }
    }
    public ReadOnlyLimitedObservableCollection<DataPoint<DateTime, SensorDataViewModel>> DataPoints { get; }
    public Func<double, string> XAxisLabelFormatter
    {
      get
      {
        return value =>
               {
                 // The negated comparison also catches NaN, so negative and NaN values give an
                 // empty label. Other values are read as DateTime ticks.
                 if (!(value >= 0))
                   return string.Empty;

                 return new DateTime((long)value).ToLongTimeString();
               };
      }
    }
    public Func<double, string> SupplyVoltageYAxisLabelFormatter
    {
      get
      {
        // One decimal, e.g. 24.03 becomes "24.0 V".
        return value => $"{value:N1} V";
      }
    }
    public Func<double, string> TemperatureYAxisLabelFormatter
    {
      get
      {
        return value => $"{value:N1}°C";
      }
    }

    public bool IsOpen
    {
      get
      {
        return ModelObject.IsOpen;
      }
    }
    public bool IsPreviousSensorOpen
    {
      get
      {
        return ModelObject.IsPreviousSensorOpen;
      }
    }
    public bool HasNextSensorOssdError
    {
      get
      {
        return ModelObject.HasNextSensorOssdError;
      }
    }

    public bool IsLoaded
    {
      get { return ModelObject.IsLoaded; }
    }
    public bool HasLoadingError
    {
      get { return ModelObject.HasLoadingError; }
    }

    #region ISelectable

    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        if (_isSelected == value)
          return;

        if (this.SetProperty(ref _isSelected, value, nameof(IsSelected)))
        {
          // Clears stale chart points when the newest reading is older than Limit seconds. With a
          // limit of 30, a last point at 12:00:00 and the time now 12:00:45 gives 12:00:30 <
          // 12:00:45, so both series are cleared.
          if (DataPoints.Any() && (DataPoints.Last().Key.AddSeconds(_data.Limit) < DateTime.Now))
          {
            this.SupplyVoltageChartValues.Clear();
            this.TemperatureChartValues.Clear();
          }
        }

        OnPropertyChanged(nameof(IsSelected));
      }
    }

    private bool _isSelected;

    #endregion

    #region ICanChangeDataTemplate

    public event EventHandler DataTemplateShouldBeChanged;
    protected void OnDataTemplateShouldBeChanged()
    {
      DataTemplateShouldBeChanged?.Invoke(this, EventArgs.Empty);
    }

    #endregion

    protected ICommunicationService CommunicationService { get; }

    /// <summary>
    /// Ten seconds expressed in ticks (100,000,000), matching the tick-based x values that
    /// XAxisLabelFormatter decodes.
    /// </summary>
    public long XAxisSteps { get; } = TimeSpan.FromSeconds(10).Ticks;
    /// <summary>
    /// Constructed with a limit of 10. It receives one point per Data change.
    /// </summary>
    public LimitedChartValues<DateTimePoint> SupplyVoltageChartValues { get; } = new LimitedChartValues<DateTimePoint>(10);
    public LimitedChartValues<DateTimePoint> TemperatureChartValues { get; } = new LimitedChartValues<DateTimePoint>(10);
  }
}
