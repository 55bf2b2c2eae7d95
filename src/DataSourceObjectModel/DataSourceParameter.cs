/*
 * Holds descriptive metadata for one data source parameter as seven strings, all set once by the
 * constructor. Only ComputingType and IsVisualized can be changed afterwards. A static dictionary
 * keyed by int makes parameter objects reachable across the assembly.
 */
using OceanSevenCalibration.DataSourceObjectModel;
using System;
using System.Collections.Generic;

namespace OceanSevenCalibration.DataSourceObjectModel
{
    public class DataSourceParameter
    {
        /// <summary>
        /// Equals the number of string fields and constructor arguments below, seven.
        /// </summary>
        public const Int32 GLOBALPARAM_MEMBERS = 7;

        private string _parameterCode;
        private string _shortName;
        private string _precision; // decimal precision = number of decimal digit
        private string _unit;
        /// <summary>
        /// IsDerived and IsVisualized are stored as strings, not bools, and nothing here parses
        /// them.
        /// </summary>
        private string _isDerived;
        private string _computingType;
        private string _isVisualized;

        public string ParameterCode { get { return _parameterCode; } private set { _parameterCode = value; } }
        public string ShortName { get { return _shortName; } private set { _shortName = value; } }
        public string Precision { get { return _precision; } private set { _precision = value; } }
        public string Unit { get { return _unit; } private set { _unit = value; } }
        public string IsDerived { get { return _isDerived; } private set { _isDerived = value; } }
        public string ComputingType { get { return _computingType; } set { _computingType = value; } }
        public string IsVisualized { get { return _isVisualized; } set { _isVisualized = value; } }        

        public DataSourceParameter(string code, string name, string precision, string unit, string isDerived, string computingType, string isVisualized)
        {
            this._parameterCode = code;
            this._shortName = name;
            this._precision = precision;
            this._unit = unit;
            this._isDerived = isDerived;
            this._computingType = computingType;
            this._isVisualized = isVisualized;
        }
    }

    internal static class DataSourceParameters
    {
        /// <summary>
        /// One process-wide instance, created empty when the type is first used. Add with a key
        /// already present throws ArgumentException, while the indexer replaces the entry.
        /// </summary>
        public static Dictionary<int, DataSourceParameter> DataSourceParameterDictionary = new Dictionary<int, DataSourceParameter>();
    }
}
