/*
 * Holds one timestamped acquisition for binding to the view. It carries pressure, temperature and
 * conductivity, each as an engineering value and a raw value, plus second temperature and
 * conductivity channels named Double with their own raw values. Every setter compares the new
 * value with the stored one and raises PropertyChanged, carrying the property name, only on a real
 * change, so repeated identical readings trigger no refresh. The constructors write the fields
 * directly and raise no notifications, so bindings pick up their values only when they first read
 * the object.
 */
using System;
using System.ComponentModel;

namespace OceanSevenCalibration.Model.DataModel
{
    class AcquiredMeasure : INotifyPropertyChanged
    {
        /// <summary>
        /// Kept as a string; the class neither parses nor formats it, so its layout is whatever the
        /// caller supplies.
        /// </summary>
        private String _measureDateTime;
        private Double _temperature;
        private Double _temperatureDouble;
        private Double _temperatureRaw;
        private Double _temperatureDoubleRaw;

        private Double _pressure;
        private Double _pressureRaw;

        private Double _conductivity;
        private Double _conductivityDouble;
        private Double _conductivityRaw;
        private Double _conductivityDoubleRaw;

        public String MeasureDateTime 
        { 
            get { return _measureDateTime; }
            set
            {
                // String inequality compares contents, so assigning an equal but distinct string
                // raises nothing, and null to null raises nothing either.
                if (_measureDateTime != value)
                {
                    _measureDateTime = value;
                    // The name passed must match the property name exactly. If a property is
                    // renamed and this string is not, WPF bindings stop updating without any
                    // error.
                    RaisePropertyChanged("MeasureDateTime");
                }
            }
        }

        public Double Temperature 
        { 
            get { return _temperature; }
            set
            {
                // NaN never equals itself, so assigning NaN when NaN is already stored still
                // raises the event every time. For example, two NaN readings in a row give two
                // notifications.
                if (_temperature != value)
                {
                    _temperature = value;
                    RaisePropertyChanged("Temperature");
                }
            }
        }

        public Double TemperatureDouble
        {
            get { return _temperatureDouble; }
            set
            {
                if (_temperatureDouble != value)
                {
                    _temperatureDouble = value;
                    RaisePropertyChanged("TemperatureDouble");
                }
            }
        }

        public Double TemperatureRaw 
        { 
            get { return _temperatureRaw; }
            set
            {
                if (_temperatureRaw != value)
                {
                    _temperatureRaw = value;
                    RaisePropertyChanged("TemperatureRaw");
                }
            }
        }

        public Double TemperatureDoubleRaw
        {
            get { return _temperatureDoubleRaw; }
            set
            {
                if (_temperatureDoubleRaw != value)
                {
                    _temperatureDoubleRaw = value;
                    RaisePropertyChanged("TemperatureDoubleRaw");
                }
            }
        }

        public Double Pressure 
        {
            get { return _pressure; }
            set
            {
                if (_pressure != value)
                {
                    _pressure = value;
                    RaisePropertyChanged("Pressure");
                }
            }
        }

        public Double PressureRaw
        {
            get { return _pressureRaw; }
            set
            {
                if (_pressureRaw != value)
                {
                    _pressureRaw = value;
                    RaisePropertyChanged("PressureRaw");
                }
            }
        }

        public Double Conductivity 
        { 
            get { return _conductivity; }
            set
            {
                if (_conductivity != value)
                {
                    _conductivity = value;
                    RaisePropertyChanged("Conductivity");
                }
            }
        }

        public Double ConductivityDouble
        {
            get { return _conductivityDouble; }
            set
            {
                if (_conductivityDouble != value)
                {
                    _conductivityDouble = value;
                    RaisePropertyChanged("ConductivityDouble");
                }
            }
        }

        public Double ConductivityRaw 
        { 
            get { return _conductivityRaw; }
            set
            {
                if (_conductivityRaw != value)
                {
                    _conductivityRaw = value;
                    RaisePropertyChanged("ConductivityRaw");
                }
            }
        }
        public Double ConductivityDoubleRaw
        {
            get { return _conductivityDoubleRaw; }
            set
            {
                if (_conductivityDoubleRaw != value)
                {
                    _conductivityDoubleRaw = value;
                    RaisePropertyChanged("ConductivityDoubleRaw");
                }
            }
        }

        /// <summary>
        /// Zeroes six fields that are already 0.0 by default. The four Double-channel fields also
        /// stay 0.0 and MeasureDateTime stays null.
        /// </summary>
        public AcquiredMeasure()
        {
            this._temperature = 0.0;
            this._pressure = 0.0;
            this._conductivity = 0.0;

            this._temperatureRaw = 0.0;
            this._pressureRaw = 0.0;
            this._conductivityRaw = 0.0;
        }

        /// <summary>
        /// The argument order differs from the field order: pressure, then temperature, then
        /// conductivity, each followed by its raw value, then the Double channels with raw after
        /// each. Swapping two positional Double arguments compiles silently and stores values in
        /// the wrong fields.
        /// </summary>
        public AcquiredMeasure(String measureDateTime, Double pressure, Double pressureRaw, Double temperature, Double temperatureRaw, Double conductivity, Double conductivityRaw,
            Double temperatureDouble, Double temperatureDoubleRaw, Double conductivityDouble, Double conductivityDoubleRaw)
        {
            this._measureDateTime = measureDateTime;
            this._temperature = temperature;
            this._pressure = pressure;
            this._conductivity = conductivity;
            this._temperatureRaw = temperatureRaw;
            this._pressureRaw = pressureRaw;
            this._conductivityRaw = conductivityRaw;

            this._temperatureDouble = temperatureDouble;
            this._temperatureDoubleRaw = temperatureDoubleRaw;
            this._conductivityDouble = conductivityDouble;
            this._conductivityDoubleRaw = conductivityDoubleRaw;
        }

        /// <summary>
        /// Raises PropertyChanged with this as sender, and does nothing when no handler is
        /// attached.
        /// </summary>
        private void RaisePropertyChanged(String prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        #region INotifyPropertyChanged Members  
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion 
    }
}
