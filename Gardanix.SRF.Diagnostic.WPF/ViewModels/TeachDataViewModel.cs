/*
 * Presents one teach-in record, deriving a DateTime timestamp from the record's bytes and
 * splitting its combined circuit/sensor byte.
 */
using System;
using System.Linq;
using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.Utilities;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
  internal class TeachDataViewModel : BaseViewModel
  {
    public TeachDataViewModel(TeachData model)
    {
      ModelObject = model;

      // A zero byte is prepended to the record's timestamp bytes before the explicit conversion to
      // DateTime.
      this.Timestamp = (DateTime)new TimeStamp 
      { 
        Bytes = new byte[] { 0x00 }.Concat(model.TimestampBytes).ToArray() 
      };
    }

    protected TeachData ModelObject { get; }

    public int Index
    {
      get { return _index; }
      set
      {
        if (_index == value)
          return;

        _index = value;
        OnPropertyChanged(nameof(Index));
      }
    }
    public byte CircuitNumber
    {
      // The high bits hold the circuit and the low five bits the sensor, e.g. 0x45 gives circuit
      // 2, sensor 5.
      get { return (byte)(ModelObject.CircuitAndSensorNumber >> 5); }
    }
    public byte SensorNumber
    {
      get { return (byte)(ModelObject.CircuitAndSensorNumber & 0x1F); }
    }
    public DateTime Timestamp { get; }

    private int _index;
  }
}
