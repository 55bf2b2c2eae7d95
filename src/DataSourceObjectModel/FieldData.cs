using System;
using System.Linq;

namespace OceanSevenCalibration.DataSourceObjectModel
{
    /// <summary>
    /// Measuring field data as they are read from the sensors
    /// </summary>
    public class FieldData
    {
        private DateTime _timeStamp;                                // Time stamp package has been read
        private double _temperature;                                // Temperature of SBE19Plus
        private double _temperatureRaw;                             // Temperature raw data of SBE19Plus
        private double _temperatureDouble;                          // Temperature of double SBE19Plus
        private double _temperatureDoubleRaw;                       // Temperature raw data of double SBE19Plus
        private double _pressure;                                   // Pressure of SBE19Plus
        private double _pressureRaw;                                // Pressure raw data of SBE19Plus
        private double _conductivity;                               // Conductivity of SBE19Plus
        private double _conductivityRaw;                            // Conductivity raw data of SBE19Plus
        private double _conductivityDouble;                         // Conductivity of double SBE19Plus
        private double _conductivityDoubleRaw;                      // Conductivity raw data of double SBE19Plus

        #region public properties

        /// <summary>
        /// Time stamp of last measurement/read
        /// </summary>
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }
        /// <summary>
        /// Temperature of single SBE19Plus (measured by SBE19Plus);
        /// </summary>
        public double Temperature
        {
            get
            {
                return _temperature;
            }
            set
            {
                _temperature = value;
            }
        }
        /// <summary>
        /// Raw temperature data of single SBE19Plus;
        /// </summary>
        public double TemperatureRaw
        {
            get
            {
                return _temperatureRaw;
            }
            set
            {
                _temperatureRaw = value;
            }
        }
        /// <summary>
        /// Temperature of double SBE19Plus (measured by both SBE19Plus);
        /// </summary>        
        public double TemperatureDouble
        {
            get
            {
                return _temperatureDouble;
            }
            set
            {
                _temperatureDouble = value;
            }
        }
        /// <summary>
        /// Raw temperature data of double SBE19Plus;
        /// </summary>
        public double TemperatureDoubleRaw
        {
            get
            {
                return _temperatureDoubleRaw;
            }
            set
            {
                _temperatureDoubleRaw = value;
            }
        }
        /// <summary>
        /// Pressure of SBE19Plus;
        /// </summary>
        public double Pressure
        {
            get
            {
                return _pressure;
            }
            set
            {
                _pressure = value;
            }
        }
        /// <summary>
        /// Raw Pressure data of SBE19Plus;
        /// </summary>
        public double PressureRaw
        {
            get
            {
                return _pressureRaw;
            }
            set
            {
                _pressureRaw = value;
            }
        }
        /// <summary>
        /// Conductivity of single SBE19Plus;
        /// </summary>
        public double Conductivity
        {
            get
            {
                return _conductivity;
            }
            set
            {
                _conductivity = value;
            }
        }
        /// <summary>
        /// Raw Conductivity of single SBE19Plus;
        /// </summary>
        public double ConductivityRaw
        {
            get
            {
                return _conductivityRaw;
            }
            set
            {
                _conductivityRaw = value;
            }
        }
        /// <summary>
        /// Conductivity of double SBE19Plus;
        /// </summary>
        public double ConductivityDouble
        {
            get
            {
                return _conductivityDouble;
            }
            set
            {
                _conductivityDouble = value;
            }
        }
        /// <summary>
        /// Raw Conductivity of double SBE19Plus;
        /// </summary>
        public double ConductivityDoubleRaw
        {
            get
            {
                return _conductivityDoubleRaw;
            }
            set
            {
                _conductivityDoubleRaw = value;
            }
        }
        #endregion public properties
        #region construction
        /// <summary>
        /// default constructor
        /// </summary>
        public FieldData()
        {
            _timeStamp = DateTime.MinValue;
            _temperature = Double.NaN;
            _temperatureRaw = Double.NaN;
            _temperatureDouble = Double.NaN;
            _temperatureDoubleRaw = Double.NaN;
            _pressure = Double.NaN;
            _pressureRaw = Double.NaN;
            _conductivity = Double.NaN;
            _conductivityRaw = Double.NaN;
            _conductivityDouble = Double.NaN;
            _conductivityDoubleRaw = Double.NaN;
        }
        #endregion construction
    } //end of FieldData
} //end of Namespace OceanSevenCalibration.DataSourceObjectModel
