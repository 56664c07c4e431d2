/*
 * Wraps one ErrorData record for display by unpacking its combined circuit/sensor value,
 * converting its timestamp bytes to a DateTime once at construction, and exposing each error flag
 * as its own bool. Only Index can change and raise a notification; every other property is read
 * from the model.
 */
using System;
using System.Linq;

using Gardanix.SRF.Diagnostic.Enumerations;
using Gardanix.SRF.Diagnostic.Structures;
using Gardanix.Utilities;

namespace Gardanix.SRF.Diagnostic.WPF.ViewModels
{
    internal class ErrorDataViewModel : BaseViewModel
    {
        internal ErrorData ModelObject { get; }

        private int index;
        public ErrorDataViewModel(ErrorData model)
        {
            ModelObject = model;
            // A zero byte is placed before the model's timestamp bytes before conversion, so N
            // bytes become N+1.
            Timestamp = (DateTime)new TimeStamp { Bytes = new byte[] { 0 }.Concat(model.TimestampBytes).ToArray() };
        }

        public int Index
        {
            get { return index; }
            set
            {
                // Returning early on an unchanged value avoids needless binding refreshes.
                if (index == value)
                    return;
                index = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The bits above the low five give the circuit and the low five give the sensor, so 0x65
        /// (101) yields circuit 3 and sensor 5.
        /// </summary>
        public byte CircuitNumber => (byte) (ModelObject.CircuitAndSensorNumber >> 5);
        public byte SensorNumber => (byte) (ModelObject.CircuitAndSensorNumber & 0b00011111);
        public DateTime Timestamp { get;}
        public int Position => ModelObject.Position;

        /// <summary>
        /// HasFlag is true only when every bit of the named flag is set in ErrorFlags.
        /// </summary>
        public bool IsTriggerNearEdgeOfDetectionRange => ModelObject.ErrorFlags.HasFlag(ErrorFlags.ErrTriggerNearEdgeOfDetectionRange);
        public bool IsWrongTrigger => ModelObject.ErrorFlags.HasFlag(ErrorFlags.ErrWrongTrigger);
        public bool IsRestartAfterReset => ModelObject.ErrorFlags.HasFlag(ErrorFlags.Restart);
        public bool IsOperatingVoltage24V => ModelObject.ErrorFlags.HasFlag(ErrorFlags.Err24VOperation);
        public bool IsOperatingVoltageTooLow => ModelObject.ErrorFlags.HasFlag(ErrorFlags.ErrUbTooLow);
        public bool IsTriggerNotTeached => ModelObject.ErrorFlags.HasFlag(ErrorFlags.ErrTriggerNotTeached);
        public bool IsCrossOverDetected => ModelObject.ErrorFlags.HasFlag(ErrorFlags.CrossOver);
        public bool IsSafetyInputsErrorDetected => ModelObject.ErrorFlags.HasFlag(ErrorFlags.ErrSafetyInputs);
        public bool IsActuatorDetected => ModelObject.ErrorFlags.HasFlag(ErrorFlags.ErrActuatorDetected);

    }
}
