/*
 * Pairs a raw reading with its engineering value for binding. Each setter raises PropertyChanged
 * only when the new value differs from the stored one. The constructors set the fields without
 * notifying.
 */
using System;
using System.ComponentModel;

namespace OceanSevenCalibration.Model.DataModel
{
    class Measure : INotifyPropertyChanged
    {
        private Double _engineeringValue;
        private Double _rawValue;

        public Double EngineeringValue
        {
            get { return _engineeringValue; }
            set
            {
                if (_engineeringValue != value)
                {
                    _engineeringValue = value;
                    // The string must match the property name, or bound views miss the update.
                    RaisePropertyChanged("EngineeringValue");
                }
            }
        }

        public Double RawValue 
        { 
            get { return _rawValue; }
            set
            {
                if (_rawValue != value)
                {
                    _rawValue = value;
                    RaisePropertyChanged("RawValue");
                }
            }
        }

        public Measure()
        {
            this._rawValue = 0.0;
            this._engineeringValue = 0.0;
        }

        /// <summary>
        /// Takes raw first, then engineering, the reverse of the property declaration order, so
        /// positional callers must follow this order.
        /// </summary>
        public Measure(Double rawValue, Double engineeringValue)
        {
            this._rawValue = rawValue;
            this._engineeringValue = engineeringValue;
        }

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
