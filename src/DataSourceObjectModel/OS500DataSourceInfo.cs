/*
 * Holds probe description data with no device access. DataSourceInfo is a property bag of strings,
 * a string array, an int and a dictionary of ProbeParameter entries keyed by int. ProbeParameter
 * extends DataSourceParameter with calibration date, coefficient count, raw length and a
 * coefficient list, plus per-reading state: frame offset, raw bytes, current value and its status.
 * Values are only stored, never validated or derived here.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;

namespace OceanSevenCalibration.DataSourceObjectModel
{

    /// <summary>
    /// Setters accept any value, including null; the class checks nothing.
    /// </summary>
    public class DataSourceInfo
    {
        //------------------------------
        // DataSourceInfo::Public
        //------------------------------
        private string _firmwareVersion;
        private string _hardwareVersion;
        private string _serialNumber;
        private string _probeProtocol;
        private string _probeBatteryVoltage;
        private string[] _paraListSS;
        /// <summary>
        /// Keys are whatever ints the filler chooses; this class neither assigns nor checks them.
        /// </summary>
        private Dictionary<int,ProbeParameter> _probeParameterDictionary;
        private string _rosetteType;
        private string _rosettePosition;
        private string _rosetteFireTimeOut;
        private string _rosetteHomeTimeOut;
        /// <summary>
        /// Stays 0 until set; nothing here computes it.
        /// </summary>
        private int _frameSize;

        //-------------------------
        // PUBLIC METHODS
        //-------------------------
        public string FirmwareVersion
        {
            get { return _firmwareVersion;}
            set { _firmwareVersion = value;}
        }

        public string HardwareVersion
        {
            get { return _hardwareVersion; }
            set { _hardwareVersion = value; }
        }
        
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }
        
        public string ProbeProtocol
        {
            get { return _probeProtocol; }
            set { _probeProtocol = value; }
        }
        public string ProbeBatteryVoltage
        {
            get { return _probeBatteryVoltage; }
            set { _probeBatteryVoltage = value; }
        }
        
        public String[] ParaListSS
        {
            get { return _paraListSS; }
            set { _paraListSS = value; }
        }
    
        public Dictionary<int,ProbeParameter> ProbeParameterDictionary
        {
            get { return _probeParameterDictionary; }
            set { _probeParameterDictionary = value; }
        }
        
        public string RosetteType
        {
            get { return _rosetteType; }
            set { _rosetteType = value; }
        }
        
        public string RosettePosition
        {
            get { return _rosettePosition; }
            set { _rosettePosition = value; }
        }
        public string RosetteFireTimeOut
        {
            get { return _rosetteFireTimeOut; }
            set { _rosetteFireTimeOut = value; }
        }
        public string RosetteHomeTimeOut
        {
            get { return _rosetteHomeTimeOut; }
            set { _rosetteHomeTimeOut = value; }
        }
        public int FrameSize
        {
            get { return _frameSize; }
            set { _frameSize = value; }
        }
        
        //----------------
        //----------------
        // Constructor
        //----------------
        //----------------
        public DataSourceInfo() {

            // Every string starts empty, the array empty and the dictionary allocated, so a fresh
            // instance returns no null until a setter stores one.
            _firmwareVersion = string.Empty;
            _serialNumber = string.Empty;
            _probeProtocol = string.Empty;
            _hardwareVersion = string.Empty;
            _probeBatteryVoltage = string.Empty;
            // An empty array instead of null, so callers can read Length or iterate without a null
            // check.
            _paraListSS = new String[0];
            _probeParameterDictionary = new Dictionary<int, ProbeParameter>();
            _rosetteType = string.Empty;
            _rosettePosition = string.Empty;
            _rosetteFireTimeOut = string.Empty;
            _rosetteHomeTimeOut = string.Empty;
            _frameSize = 0;
        }


        //----------------
        //----------------
        // Destructor
        //----------------
        //----------------
        ~DataSourceInfo() {

        }
    }

    /// <summary>
    /// The first seven constructor arguments go to DataSourceParameter unchanged; the last three
    /// are kept here as strings.
    /// </summary>
    public class ProbeParameter : DataSourceParameter
    {
        /// <summary>
        /// This class handles the intake and outpu of Probe Parameter Information
        /// </summary>
        /// <param name="parameterCode">The SeaSoft Code for the Parameter</param>
        /// <param name="name">The Name of the parameter</param>
        /// <param name="precision">The Precision with which to show the Data</param>
        /// <param name="unit">The Units of Measure</param>
        /// <param name="isDerived">is it Calculated</param>
        /// <param name="computingType">the Algorythm to use for calculations</param>
        /// <param name="isVisualized">Should it be shown to the user</param>
        /// <param name="calibrationDate">When was the firmware calibrated for this Parameter</param>
        /// <param name="coefficientCount">How many Parameters are used in the Computing Type</param>
        /// <param name="rawLength">The Length of the raw string</param>
        public ProbeParameter(string parameterCode, string name, string precision, string unit,
                string isDerived, string computingType, string isVisualized, string calibrationDate,
                string coefficientCount, string rawLength)
            : base(parameterCode, name, precision, unit, isDerived, computingType, isVisualized)
        {
            try
            {
                // new string(ToCharArray()) makes a separate string with the same text. A null
                // calibrationDate, coefficientCount or rawLength throws NullReferenceException,
                // which the catch logs, leaving this field and those after it null.
                _sCalibrationDate = new string(calibrationDate.ToCharArray());
                _sCalibrationDataCount = new string(coefficientCount.ToCharArray());
                _sRawDataLength = new string(rawLength.ToCharArray());

                // Parsed with InvC, which is CultureInfo("") (the invariant culture) and is
                // initialized before this body runs. The number is only the ArrayList's initial
                // capacity: "4" gives an empty list with room for four. An empty count leaves the
                // list null, and a non-numeric or negative count throws, is logged and also leaves
                // it null.
                if (!string.IsNullOrEmpty(coefficientCount))
                    _sCalibrationDataList = new ArrayList(int.Parse(coefficientCount, InvC));
            }
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(System.Diagnostics.EventLogEntryType.Error,"[ProbeParameter] - Constructor",e);
            }
        }
        /// <summary>
        /// Invalid (0) is what CurrentValueStatus holds on construction.
        /// </summary>
        public enum eCurrentValueStatus
        {
            Invalid = 0,
            Ready,
            Unready,
            CURRENT_VALUE_STATUS_LENGTH
        }

        // calibration date
        private string _sCalibrationDate;
        public string CalibrationDate
        {
            get { return _sCalibrationDate; }
        }
        private string _sRawDataLength;
        public string RawDataLength
        {
            get { return _sRawDataLength; }
        }
        private string _sCalibrationDataCount;
        private ArrayList _sCalibrationDataList;
        /// <summary>
        /// Only the getter is public; coefficients are added through the returned list, which is
        /// null when the constructor could not create it.
        /// </summary>
        public ArrayList CalibrationDataList
        {
            get { return _sCalibrationDataList; }
            private set { _sCalibrationDataList = value; }
        }



        // probe frame offset value
        private int probeFrameOffset;
        /// <summary>
        /// Stays 0 until set.
        /// </summary>
        public int ProbeFrameOffset
        {
            get { return probeFrameOffset; }
            set { probeFrameOffset = value; }
        }

        // raw value
        private Byte[] rawValue;
        public Byte[] RawValue
        {
            get { return rawValue; }
            set { rawValue = value; }
        }

        // current value
        private string currentValue;
        public string CurrentValue
        {
            get { return currentValue; }
            set { currentValue = value; }
        }
        // current value status
        private ProbeParameter.eCurrentValueStatus currentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
        public ProbeParameter.eCurrentValueStatus CurrentValueStatus
        {
            get { return currentValueStatus; }
            set { currentValueStatus = value; }
        }

        // invariant culture info
        private System.Globalization.CultureInfo InvC = new System.Globalization.CultureInfo("");

        /// <summary>
        /// Clears the coefficient list when the object is finalized; nothing unmanaged is released.
        /// </summary>
        ~ProbeParameter()
        {
            if (_sCalibrationDataList != null && _sCalibrationDataList.Count > 0)
            {
                _sCalibrationDataList.Clear();
            }
        }
    }
}
