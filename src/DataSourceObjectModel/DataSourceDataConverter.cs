/*
 * Turns the raw bytes and calibration coefficients of probe parameters into numeric text.
 * DecodeValue is the entry point. It either evaluates the calibration list as a plain polynomial
 * or dispatches on the parameter code to a formula. The formulas for derived quantities, such as
 * salinity, depth, sound velocity or dissolved oxygen, look up their base parameters in the shared
 * dictionary by code. A base parameter whose CurrentValueStatus is Unready is decoded on demand
 * through DecodeValue and its CurrentValue written back, so later lookups reuse that text while
 * the status stays Ready. Most decoders record success or failure in CurrentValueStatus and log
 * errors rather than let them escape DecodeValue or DecodeRawValue.
 */
using System;
using System.Collections.Generic;
using OceanSevenCalibration.Logger;
using System.Diagnostics;
using System.Globalization;
using DeviceTftProtocol;

namespace OceanSevenCalibration.DataSourceObjectModel
{
    /// <summary>
    /// This class is aimed to compute probe's parameters using a given dictionary.
    /// </summary>
    public class DataSourceDataConverter
    {
        /// <summary>
        /// CONDF1..CONDF4 are the coefficients of the cubic temperature factor in
        /// Conductivity20Decoding, applied as CONDF1 - CONDF2*t + CONDF3*t² - CONDF4*t³. At t = 20
        /// the factor comes to about 0.99969, so a reading at that temperature is left almost
        /// unchanged.
        /// </summary>
        private const double CONDF1 = 1.721183;
        private const double CONDF2 = 0.05413696;
        private const double CONDF3 = 0.0011484224;
        private const double CONDF4 = 0.00001226563;

        /// <summary>
        /// OXYC1 and oc2 multiply temperature and pressure inside the exponential of O2SatDecoding.
        /// OXYC1 is negative, so the factor falls as temperature rises, while pressure raises it
        /// slightly. With both inputs at zero the exponential is exactly 1.
        /// </summary>
        private const double OXYC1 = -0.029;
        private const double oc2 = 0.000115;

        /// <summary>
        /// oa1..oa4 form the temperature part of the exponent in O2ppmDecoding. They are combined
        /// with 100/ts, ln(ts/100) and ts/100, where ts is the temperature plus 273.15.
        /// </summary>
        private const double oa1 = -173.4292;
        private const double oa2 = 249.6339;
        private const double oa3 = 143.3483;
        private const double oa4 = -21.8492;

        /// <summary>
        /// ob1..ob3 give the salinity term in O2ppmDecoding as salinity * (ob1 + ob2*tts +
        /// ob3*tts²), added to the same exponent. With salinity 0, including the 0.0 fallback, the
        /// term vanishes.
        /// </summary>
        private const double ob1 = -0.033096;
        private const double ob2 = 0.014259;
        private const double ob3 = -0.0017;

        /// <summary>
        /// Multiplier applied to the exponential in O2ppmDecoding before the result is scaled by
        /// the saturation value and divided by 100.
        /// </summary>
        private const double oO = 1.428;

        /// <summary>
        /// Used by PhDecoding only when calibration entry 1 equals exactly 1.0. The divisor then
        /// becomes cosph3 + temperature*cosph1, for example 54.2 + 25*0.1984 = 59.16 at temperature
        /// 25.
        /// </summary>
        private const double cosph1 = 0.1984;
        private const double cosph3 = 54.2;

        /// <summary>
        /// Number of leading calibration coefficients that PressureDecoding and
        /// ConductivityDecoding pass to Polynomial, which gives a polynomial of degree four at
        /// most. Later entries in the list, such as index 7 used by PressureDecoding as an offset,
        /// are not part of the polynomial.
        /// </summary>
        private const int COEFFICIENTCOUNT = 5;

        /// <summary>
        /// Culture passed to every Convert and ToString call in the class, so parsing and
        /// formatting of numeric text depend on this one fixed culture rather than on the thread's
        /// current culture. Dependent decoders read back the values written into CurrentValue with
        /// the same culture. Both writing and reading must keep using it, or cached values would
        /// parse differently.
        /// </summary>
        private CultureInfo InvC = new CultureInfo("");

        // Different computing types.
        private enum eComputingType : int
        {
            /// <summary>
            /// The numeric values matter. DecodeValue converts the parameter's ComputingType text
            /// to an int and casts it straight to this enum, so 0 routes the parameter to the
            /// per-code formulas in Custom.
            /// </summary>
            CUSTOM = 0,
            /// <summary>
            /// 1 evaluates the whole calibration list as a polynomial in the converted raw value,
            /// with list entry i as the coefficient of x to the power i.
            /// </summary>
            POLYNOMIAL = 1,
            /// <summary>
            /// Count of computing types. DecodeValue has no case for this value or for any other
            /// unlisted number, so such parameters decode to an empty string and their status is
            /// left as it was.
            /// </summary>
            COMPUTING_TYPE_LENGTH = 2
        }

        /// <summary>
        /// Cosntructor.
        /// </summary>
        public DataSourceDataConverter()
        {

        }

        // Decode a raw value using a given probe's parameter.
        // IN : param : The probe's parameter used to extract the raw value
        // Return the decoded raw value as string.
        // !!! WARNING : The format used only works with letter of "point" rather than comma !!!
        // NOTE : With a RawDataLength == 4 the value is a Float (as the probe stores it)
        //      : With a RawDataLength == 3 the value is an Integer
        //      ->  The Integer value is coded on 23 bits (the 24th is for the sign)
        //      ->  The integer value is then divided by 10 in order to get the reel numeric value
        public unsafe string DecodeRawValue(ProbeParameter param)
        {
            // Returns only the converted raw reading, without any calibration, formatted with
            // InvC. Pinning the first array element hands convertRawDataBytes a pointer into
            // RawValue. An empty or null RawValue makes the pin throw, which is logged, and the
            // empty string is returned. CurrentValueStatus is not touched on this path.
            string convertedValue = string.Empty;
            
            try
            {
                // The fixed block stops the garbage collector from moving the array while the
                // pointer is in use, so the pointer is only valid inside this block.
                fixed ( byte* ptr = &param.RawValue[0])
                {
                    convertedValue = convertRawDataBytes(param, ptr).ToString(InvC);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged here and not rethrown, so callers only see an empty string and
                // must test for it themselves.
                Log.LogRoutine(EventLogEntryType.Error, "[DecodeRawValue]", ex);
            }
            return convertedValue;
        }

        // Decode probe's parameter value according to its computingType.
        // IN : param : The hydro parameter
        // IN : dictionary : All probes parameters
        // Return the decoded value as string.
        // !!! WARNING : The format used only works with letter of "point" rather than comma !!!
        public string DecodeValue(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            // Entry point used by outside callers and recursively by the formula decoders when a
            // base parameter is still Unready. The returned string is what those callers store
            // into CurrentValue. Status changes are made by the chosen decoder, not here. A
            // ComputingType that cannot be converted is caught below, and the empty string is
            // returned.
            string value = string.Empty;
            
            try
            {
                // ComputingType is held as text. Convert.ToInt32 with InvC throws on non-numeric
                // content, which lands in the catch below, and any number other than 0 or 1
                // matches no case.
                switch ((eComputingType)Convert.ToInt32(param.ComputingType, InvC))
                {
                    case eComputingType.CUSTOM:
                        value = Custom(param, dictionary);
                        break;
                    case eComputingType.POLYNOMIAL:
                        // Passing the list count makes Polynomial use every coefficient, so the
                        // degree is the list length minus one. An empty list sends Polynomial to
                        // its Invalid branch.
                        value = Polynomial(param.CalibrationDataList.Count, param, dictionary);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[DecodeValue]", ex);
            }
            // Empty when the computing type was unknown, the conversion failed or the chosen
            // decoder produced nothing. Otherwise it holds the decoder's InvC-formatted text.
            return value;
        }

        // Convert TFT raw data bytes into a numeric value.
        // IN : param : Current parameter to convert raw data bytes into numeric value
        // IN : ptr : pointer on the first byte of raw data bytes
        // Return Float value converted from raw data bytes
        // NOTE : we use 23 bits and keep another bit for sign
        private unsafe float convertRawDataBytes(ProbeParameter param, byte* ptr)
        {
            // Supports two layouts, chosen by RawDataLength. A length of 3 means a sign-magnitude
            // integer counted in tenths; anything else reinterprets the first four bytes as a
            // float. The caller must supply a pointer to enough bytes. On a conversion error the
            // log gets an entry and 0.0 is returned, a value callers cannot distinguish from a
            // genuine zero reading.
            float convertedValue = 0.0f;
            try
            {
                // RawDataLength is text too and is parsed with InvC on every call. A non-numeric
                // length throws and ends in the catch with 0.0.
                if (Convert.ToInt32(param.RawDataLength, InvC) == 3)
                {
                    // Bytes are little-endian. Byte 0 is the low byte, byte 1 the middle byte, and
                    // only the low seven bits of byte 2 are kept, so the magnitude is at most
                    // 0x7FFFFF. Example: E8 03 00 gives 1000, which becomes 100.0 after the
                    // division by 10.
                    int rawData = *ptr + (ptr[1] << 8) + ((ptr[2] & 0x7F) << 16);
                    // The top bit of byte 2 is a separate sign flag, not two's complement. E8 03
                    // 80 gives -100.0, and 00 00 80 gives 0.
                    if ((ptr[2] & 0x80) == 0x80)
                        convertedValue = -rawData / 10.0f;
                    else
                        convertedValue = rawData / 10.0f;
                }
                else
                {
                    // Reads four bytes as a float in the machine's byte order, so on little-endian
                    // hardware byte 0 is the least significant. No length check is made here; the
                    // caller's array must hold at least four bytes.
                    convertedValue = *(float*)ptr;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[convertRawDataBytes]", ex);
            }
            // 0.0 on any failure, so a zero reading and a failed conversion look the same to
            // callers.
            return convertedValue;
        }

        // Compute probe's parameter value using Polynomial rule.
        // IN : param : Hydro parameter to decode from raw value
        // IN : dictionary : Contain all probe's parameters (convienent for certain computing types)
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private unsafe string Polynomial(int coeffNum, ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            // Evaluates c0 + c1*x + c2*x² + ... over the first coeffNum calibration entries, where
            // x is the converted raw value. It uses Horner's scheme from the highest coefficient
            // down. coeffNum is clamped to the list size, so callers may ask for more coefficients
            // than exist. On success the parameter is marked Ready, so callers that need further
            // checks must run them afterwards to be able to overwrite that status.
            string value = string.Empty;
            try
            {
                // Clamping keeps the index coeffNum - 1 inside the list. For example, asking for 5
                // coefficients with only 3 stored evaluates a quadratic.
                if (param.CalibrationDataList.Count < coeffNum)
                {
                    coeffNum = param.CalibrationDataList.Count;
                }

                // With an empty list there is no highest coefficient to start from, so the
                // parameter is marked Invalid and the empty string is returned.
                if (param.CalibrationDataList.Count > 0)
                {
                    fixed (byte* xPtr = &param.RawValue[0])
                    {
                        // x comes from the raw bytes as a float and is widened to double in the
                        // multiplications below.
                        float x = convertRawDataBytes(param, xPtr);

                        // Horner's scheme starts from the highest-order coefficient in use.
                        double sum = Convert.ToDouble(param.CalibrationDataList[coeffNum - 1], InvC);
                        // Each step multiplies the running sum by x and adds the next lower
                        // coefficient. Example: coefficients [1, 2, 3] and x = 2 give 3, then 2 +
                        // 3*2 = 8, then 1 + 8*2 = 17. That equals 1 + 2*2 + 3*4.
                        for (int i = coeffNum - 2; i >= 0; --i)
                        {
                            sum = Convert.ToDouble(param.CalibrationDataList[i], InvC) + sum * x;
                        }

                        // Formatted with InvC, so dependents that parse CurrentValue with the same
                        // culture read back the same number.
                        value = sum.ToString(InvC).Trim();
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                    }
                }
                else
                {
                    // Probe coefficient's number is less than required
                    Log.LogRoutine(EventLogEntryType.Error, "[Polynomial] - Probe coefficient's number is less than required!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[Polynomial]", ex);
                // Reached, for example, by a non-numeric coefficient or an empty RawValue during
                // pinning. The parameter is marked Invalid and the returned text stays empty.
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute probe's parameter value using Custom rule.
        // IN : param : Hydro parameter to decode
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string Custom(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            // Chooses the formula by ParameterCode, converted to int and compared with
            // eParameterCode values. Several codes share one decoder, such as the three
            // conductivity codes or the seven WETLAB_ECO codes. The switch itself never changes
            // status; the target decoder does that. POWER, HEADER and unknown codes are
            // exceptions: they leave CurrentValueStatus as it was.
            string value = string.Empty;

            // The null checks sit before the try, so a null parameter or dictionary is logged and
            // returns empty without touching any status.
            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[Custom] - Null parameters", null);
                return value;
            }

            try
            {
                // The value compared is the integer code, so every case label casts its enum
                // member to int. An exception that escapes a decoder's own handling, such as the
                // pin in HeaderDecoding, is caught below and logged with the code.
                switch (Convert.ToInt32(param.ParameterCode, InvC))
                {
                    case (int)eParameterCode.PRESSURE:
                        value = PressureDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.CONDUCTIVITY:
                    // CONDUCTIVITY_CELL and CONDUCTIVITY_SBE4 take the same polynomial-based path
                    // as CONDUCTIVITY.
                    case (int)eParameterCode.CONDUCTIVITY_CELL:
                    case (int)eParameterCode.CONDUCTIVITY_SBE4:
                        value = ConductivityDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.CONDUCTIVITY20:
                        value = Conductivity20Decoding(param, dictionary);
                        break;
                    case (int)eParameterCode.SALINITY:
                        value = SalinityDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.O2PPM:
                        value = O2ppmDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.O2SAT:
                    // Both O2 saturation codes use one formula. The difference matters only to
                    // O2ppmDecoding and O2UNESCODecoding, which prefer O2SAT_NO_GAIN when both
                    // entries exist.
                    case (int)eParameterCode.O2SAT_NO_GAIN:
                        value = O2SatDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.PH:
                    // PH_SED also goes through PhDecoding, so PhDiffDecoding receives two values
                    // computed by the same formula, each with its own calibration list.
                    case (int)eParameterCode.PH_SED:
                    case (int)eParameterCode.PH_NO_GAIN:
                        value = PhDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.O2UNESCO:
                        value = O2UNESCODecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.SOUNDV:
                        value = SoundVDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.DEPTH:
                        value = DepthDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.SIGMAT:
                        value = SigmaTDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.TDS:
                        value = TDSDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.THETA:
                        value = ThetaDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.PH_DIFF:
                        value = PhDiffDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.REDOXHYDROGEN:
                        value = RedoxHydrogenDecoding(param, dictionary);
                        break;
                    case (int)eParameterCode.CONDUCTIVITY25:
                        value = Conductivity25Decoding(param, dictionary);
                        break;
                    case (int)eParameterCode.SALINITY2:
                        value = Salinity2Decoding(param, dictionary);
                        break;
                    case (int)eParameterCode.WETLAB_ECO_SOLTERRA:
                    case (int)eParameterCode.WETLAB_ECO_EGF:
                    case (int)eParameterCode.WETLAB_ECO_SOLTERRA_CHL:
                    case (int)eParameterCode.WETLAB_ECO_EGF_TRIPLET:
                    case (int)eParameterCode.WETLAB_ECO_EGF_TRIPLET_CDOM:
                    case (int)eParameterCode.WETLAB_ECO_EGF_TRIPLET_CHL:
                    case (int)eParameterCode.WETLAB_ECO_EGF_TRIPLET_PHYCOC:
                        value = WetLabECODecoding(param);
                        break;
                    case (int)eParameterCode.TURB_CHL_EGF_CHL:
                    case (int)eParameterCode.TURB_CHL_EGF_BLUEALGAE:
                    case (int)eParameterCode.TURB_CHL_EGF_GREENALGAE:
                        value = TurbChlDecoding(param);
                        break;
                    // POWER has no formula: it returns an empty string and its status stays
                    // unchanged.
                    case (int)eParameterCode.POWER:
                        break;
                    case (int)eParameterCode.HEADER:
                        // HEADER bypasses convertRawDataBytes and reads its own five-byte layout.
                        value = HeaderDecoding(param);
                        break;
                    default:
                        // Unknown codes are only logged. The empty string goes back to the caller
                        // and the status is not changed.
                        Log.LogRoutine(EventLogEntryType.Error, "[Custom] - Unmanaged parameter code: " + param.ParameterCode, null);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[Custom] - Exception on parameter code: " + param.ParameterCode, ex);
            }
            return value;
        }

        // Compute pressure's base parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string PressureDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            // Evaluates the first five calibration entries as a polynomial in the raw reading,
            // then subtracts calibration entry 7, so the list needs at least eight entries.
            // Example: coefficients [0, 1, 0, 0, 0, _, _, 10.1] and a raw value of 1013.0 yield
            // 1013 - 10.1 = 1002.9.
            string value = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[PressureDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                if (param.CalibrationDataList.Count > 0)
                {
                    value = Polynomial(COEFFICIENTCOUNT, param, dictionary);
                    // With fewer than eight entries the index-7 access throws, and the catch marks
                    // the parameter Invalid.
                    value = (Convert.ToDouble(value, InvC)
                                - Convert.ToDouble(param.CalibrationDataList[7], InvC)).ToString(InvC).Trim();

                    // Set again after the subtraction, so Ready here means both the polynomial and
                    // the offset step succeeded.
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                }
                else
                {
                    // Parameter coefficient's number is less than required
                    Log.LogRoutine(EventLogEntryType.Error, "[PressureDecoding] - Parameter coefficient's number is less than required!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[PressureDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute Conductivity parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string ConductivityDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            // Computes conductivity from this parameter's own five-coefficient polynomial. The
            // result is accepted only when the temperature and pressure entries end up Ready. A
            // missing temperature entry ends the call as Invalid before any polynomial work is
            // done.
            ProbeParameter tempParam, pressParam;

            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[ConductivityDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    // Only Unready triggers a decode. Invalid or any other status leaves bValue1
                    // empty, and the status test further down then rejects this parameter.
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        // DecodeValue sets tempParam's status itself, so the later check sees the
                        // outcome of this decode. The returned text is cached in CurrentValue for
                        // other dependents.
                        tempParam.CurrentValue = bValue1 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[ConductivityDecoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve pressure base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.PRESSURE, out pressParam))
                {
                    // Pressure uses the same decode-or-reuse pattern. Decoding it here also fills
                    // its CurrentValue for later dependents; only its status is used by this
                    // method.
                    if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        pressParam.CurrentValue = bValue2 = DecodeValue(pressParam, dictionary);
                    }
                    else if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = pressParam.CurrentValue;
                    }
                }

                if (param.CalibrationDataList.Count > 0)
                {
                    // Polynomial marks this parameter Ready on success. The branches below may
                    // replace that with Invalid when a base parameter is not Ready, so this call
                    // has to come before those checks for the override to stick.
                    value = Polynomial(COEFFICIENTCOUNT, param, dictionary);

                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                        {
                            double baseTemperatureValue = Convert.ToDouble(bValue1, InvC);
                            // The stored text is the polynomial result parsed and reformatted with
                            // InvC, so it carries the same number that Polynomial returned.
                            value = Convert.ToDouble(value, InvC).ToString(InvC).Trim();

                            param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                        }
                        else
                        {
                            // Pressure base parameter can't be computed
                            Log.LogRoutine(EventLogEntryType.Error, "[ConductivityDecoding] - Pressure base parameter can't be computed!", null);
                            param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                        }
                    }
                    else
                    {
                        // Temperature base parameter can't be computed
                        Log.LogRoutine(EventLogEntryType.Error, "[ConductivityDecoding] - Temperature base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    // Parameter coefficient's number is less than required
                    Log.LogRoutine(EventLogEntryType.Error, "[ConductivityDecoding] - Parameter coefficient's number is less than required!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[ConductivityDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute Conductivity20 parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string Conductivity20Decoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter tempParam, condParam;

            // Temperature-normalises conductivity with a cubic factor in temperature. The
            // conductivity source is CONDUCTIVITY_CELL if present, otherwise CONDUCTIVITY, whose
            // value is multiplied by 1000 before use. With neither entry present the parameter
            // becomes Invalid.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[Conductivity20Decoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        tempParam.CurrentValue = bValue1 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[Conductivity20Decoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve conductivity base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.CONDUCTIVITY_CELL, out condParam))
                {
                    if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        // The cell value is used as decoded, without scaling.
                        condParam.CurrentValue = bValue2 = DecodeValue(condParam, dictionary);
                    }
                    else if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = condParam.CurrentValue;
                    }
                }
                else if (dictionary.TryGetValue((int)eParameterCode.CONDUCTIVITY, out condParam))
                {
                    if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        condParam.CurrentValue = bValue2 = DecodeValue(condParam, dictionary);

                        double d = Convert.ToDouble(bValue2, InvC);
                        d *= 1000.0;
                        bValue2 = d.ToString(InvC);
                    }
                    else if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = condParam.CurrentValue;
                        double d = Convert.ToDouble(bValue2, InvC);
                        d *= 1000.0;
                        // The same 1000 scaling applies when the cached value is reused, so both
                        // paths hand the same magnitude to the formula.
                        bValue2 = d.ToString(InvC).Trim();
                    }
                }
                else
                {
                    // CondF and Cond base parameters can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[Conductivity20Decoding] - CondF and Cond base parameters can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Parsing waits until both statuses are Ready, so empty text from a rejected
                // dependency is not parsed on this path.
                if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        double temp = Convert.ToDouble(bValue1, InvC);
                        double condRaw = Convert.ToDouble(bValue2, InvC);
                        // Factor = CONDF1 - CONDF2*t + CONDF3*t² - CONDF4*t³. Example at t = 20:
                        // 1.721183 - 1.0827392 + 0.45936896 - 0.09812504 ≈ 0.99969, so the
                        // conductivity barely changes.
                        double condNorm = (CONDF1 - temp * CONDF2 - temp * temp * temp * CONDF4 + temp * temp * CONDF3);
                        condNorm *= condRaw;
                        value = condNorm.ToString(InvC).Trim();
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                    }
                    else
                    {
                        // Conductivity base parameter can't be computed
                        Log.LogRoutine(EventLogEntryType.Error, "[Conductivity20Decoding] - Conductivity base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    // Temperature base parameter can't be computed
                    Log.LogRoutine(EventLogEntryType.Error, "[Conductivity20Decoding] - Temperature base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[Conductivity20Decoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute Conductivity25 parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string Conductivity25Decoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter tempParam, condParam;

            // Uses the same dependency lookup, fallback order and 1000 scaling for CONDUCTIVITY as
            // Conductivity20Decoding; only the temperature factor below differs.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[Conductivity25Decoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        tempParam.CurrentValue = bValue1 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[Conductivity25Decoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve conductivity base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.CONDUCTIVITY_CELL, out condParam))
                {
                    if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        condParam.CurrentValue = bValue2 = DecodeValue(condParam, dictionary);
                    }
                    else if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = condParam.CurrentValue;
                    }
                }
                else if (dictionary.TryGetValue((int)eParameterCode.CONDUCTIVITY, out condParam))
                {
                    if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        // As in Conductivity20Decoding, the cached CurrentValue stays unscaled
                        // while the local text is multiplied by 1000.
                        condParam.CurrentValue = bValue2 = DecodeValue(condParam, dictionary);

                        double d = Convert.ToDouble(bValue2, InvC);
                        d *= 1000.0;
                        bValue2 = d.ToString(InvC);
                    }
                    else if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = condParam.CurrentValue;
                        double d = Convert.ToDouble(bValue2, InvC);
                        d *= 1000.0;
                        bValue2 = d.ToString(InvC).Trim();
                    }
                }
                else
                {
                    // CondF and Cond base parameters can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[Conductivity25Decoding] - CondF and Cond base parameters can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        double temp = Convert.ToDouble(bValue1, InvC);
                        double condRaw = Convert.ToDouble(bValue2, InvC);
                        // Factor = 1 / (0.0000751905*t² + 0.0172897*t + 0.5207634375). At t = 25
                        // the denominator is 0.0469940625 + 0.4322425 + 0.5207634375 = 1 exactly,
                        // so the value is unchanged. At lower t the denominator shrinks and the
                        // value grows.
                        double condNorm = 1 / (0.0000751905 * temp * temp + 0.0172897 * temp + 0.5207634375);
                        condNorm *= condRaw;
                        value = condNorm.ToString(InvC).Trim();
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                    }
                    else
                    {
                        // Conductivity base parameter can't be computed
                        Log.LogRoutine(EventLogEntryType.Error, "[Conductivity25Decoding] - Conductivity base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    // Temperature base parameter can't be computed
                    Log.LogRoutine(EventLogEntryType.Error, "[Conductivity25Decoding] - Temperature base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[Conductivity25Decoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute Salinity parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string SalinityDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter tempParam, pressParam, condParam;

            // Derives salinity from pressure, temperature and CONDUCTIVITY. Each must exist in the
            // dictionary, and missing entries end the call as Invalid in that order. The three
            // texts land in bValue1 (pressure), bValue2 (temperature) and bValue3 (conductivity).
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;
            string bValue3 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[SalinityDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve pressure base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.PRESSURE, out pressParam))
                {
                    if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        pressParam.CurrentValue = bValue1 = DecodeValue(pressParam, dictionary);
                    }
                    else if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = pressParam.CurrentValue;
                    }
                }
                else
                {
                    // Pressure base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[SalinityDecoding] - Pressure base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        tempParam.CurrentValue = bValue2 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[SalinityDecoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve conductivity base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.CONDUCTIVITY, out condParam))
                {
                    if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        condParam.CurrentValue = bValue3 = DecodeValue(condParam, dictionary);
                    }
                    else if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue3 = condParam.CurrentValue;
                    }
                }
                else
                {
                    // Conductivity base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[SalinityDecoding] - Conductivity base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                        {
                            // Parsing waits until all three statuses are Ready, so empty text left
                            // by a rejected dependency is not parsed here.
                            double temp = Convert.ToDouble(bValue2, InvC);
                            double press = Convert.ToDouble(bValue1, InvC);
                            double cond = Convert.ToDouble(bValue3, InvC);

                            // Conductivity at or below 0.00001 short-circuits to the text 0.0 and
                            // still counts as Ready. This also keeps a zero quotient out of the
                            // formula below.
                            if (cond > 0.00001)
                            {
                                double tf;
                                // ssal receives temperature relative to 15, so at exactly 15 its
                                // temperature-dependent term drops out.
                                double ds = temp - 15.0;
                                // The conductivity is divided by this constant first; the formula
                                // below works on the quotient, which also enters the pressure
                                // correction through _as.
                                cond /= 42.91400391;

                                // R is the quotient divided by rt35(temp) times a pressure
                                // correction, 1 + cs(press)/(bs(temp) + _as(temp)*cond). cs(0) is
                                // 0, so at zero pressure the correction is 1 and R =
                                // cond/rt35(temp).
                                double R = cond / (rt35(temp) * (1.0 + cs(press) / (bs(temp) + _as(temp) * cond)));
                                // Abs keeps the square root below from producing NaN for a
                                // negative value. ssal then treats the square root as its
                                // polynomial variable.
                                R = Math.Abs(R);
                                R = Math.Sqrt(R);

                                tf = ssal(R, ds);
                                value = tf.ToString(InvC).Trim();
                            }
                            else
                            {
                                value = "0.0";
                            }

                            // Ready is set on both the formula path and the 0.0 cut-off path.
                            param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                        }
                        else
                        {
                            // Temperature base parameter can't be computed
                            Log.LogRoutine(EventLogEntryType.Error, "[SalinityDecoding] - Temperature base parameter can't be computed!", null);
                            param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                        }
                    }
                    else
                    {
                        // Temperature base parameter can't be computed
                        Log.LogRoutine(EventLogEntryType.Error, "[SalinityDecoding] - Temperature base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    // Pressure base parameter can't be computed
                    Log.LogRoutine(EventLogEntryType.Error, "[SalinityDecoding] - Pressure base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[SalinityDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute Salinity parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string Salinity2Decoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter tempParam, pressParam, condParam;

            // Applies the same formula as SalinityDecoding but reads the TEMPERATUREDOUBLE and
            // CONDUCTIVITYDOUBLE entries, keyed by SENSOR_CODE. Here pressure lands in bValue2 and
            // temperature in bValue1, the reverse of SalinityDecoding, and the locals below are
            // bound to match.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;
            string bValue3 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[Salinity2Decoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve pressure base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.PRESSURE, out pressParam))
                {
                    if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        pressParam.CurrentValue = bValue2 = DecodeValue(pressParam, dictionary);
                    }
                    else if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = pressParam.CurrentValue;
                    }
                }
                else
                {
                    // Pressure base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[Salinity2Decoding] - Pressure base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATUREDOUBLE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        tempParam.CurrentValue = bValue1 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[Salinity2Decoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve conductivity base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.CONDUCTIVITYDOUBLE, out condParam))
                {
                    if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        condParam.CurrentValue = bValue3 = DecodeValue(condParam, dictionary);
                    }
                    else if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue3 = condParam.CurrentValue;
                    }
                }
                else
                {
                    // Conductivity base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[Salinity2Decoding] - Conductivity base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                        {
                            double temp = Convert.ToDouble(bValue1, InvC);
                            double press = Convert.ToDouble(bValue2, InvC);
                            double cond = Convert.ToDouble(bValue3, InvC);

                            // Same low-conductivity cut-off as SalinityDecoding: 0.00001 or below
                            // gives 0.0 with Ready status.
                            if (cond > 0.00001)
                            {
                                double tf;
                                double ds = temp - 15.0;
                                cond /= 42.91400391;

                                double R = cond / (rt35(temp) * (1.0 + cs(press) / (bs(temp) + _as(temp) * cond)));
                                R = Math.Abs(R);
                                R = Math.Sqrt(R);

                                tf = ssal(R, ds);
                                value = tf.ToString(InvC).Trim();
                            }
                            else
                            {
                                value = "0.0";
                            }

                            param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                        }
                        else
                        {
                            // Temperature base parameter can't be computed
                            Log.LogRoutine(EventLogEntryType.Error, "[Salinity2Decoding] - Temperature base parameter can't be computed!", null);
                            param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                        }
                    }
                    else
                    {
                        // Temperature base parameter can't be computed
                        Log.LogRoutine(EventLogEntryType.Error, "[Salinity2Decoding] - Temperature base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    // Pressure base parameter can't be computed
                    Log.LogRoutine(EventLogEntryType.Error, "[Salinity2Decoding] - Pressure base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[Salinity2Decoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        /// <summary>
        /// Quartic in temperature evaluated by Horner's scheme. At 0 it returns its constant
        /// 0.6766097. It forms the denominator of R in both salinity decoders.
        /// </summary>
        private double rt35(double xt)
        {
            return (((1.0031e-9 * xt - 6.9698e-7) * xt + 0.0001104259) * xt + 0.0200564) * xt + 0.6766097;
        }

        /// <summary>
        /// Cubic in pressure with no constant term, so zero pressure gives exactly 0 and removes
        /// the pressure correction from R.
        /// </summary>
        private double cs(double xp)
        {
            return ((3.989e-15 * xp - 6.370e-10) * xp + 2.070e-5) * xp;
        }

        /// <summary>
        /// Quadratic in temperature, equal to 1.00 at temperature 0. It forms part of the
        /// denominator under cs(press) in the pressure correction.
        /// </summary>
        private double bs(double xt)
        {
            return (0.0004464 * xt + 0.03426) * xt + 1.00;
        }

        /// <summary>
        /// Linear in temperature, 0.4215 at 0. It multiplies the conductivity quotient in the
        /// denominator of the pressure correction.
        /// </summary>
        private double _as(double xt)
        {
            return -0.003107 * xt + 0.4215;
        }

        /// <summary>
        /// Sum of a polynomial in xr and the product xt/(1 + 0.0162*xt) times a second polynomial
        /// in xr, where xr is the square root from R and xt is temperature minus 15. Example: xr =
        /// 1 and xt = 0 give 2.7081 - 7.0261 + 14.0941 + 25.3851 - 0.1692 + 0.0080 = 35.0000.
        /// </summary>
        private double ssal(double xr, double xt)
        {
            return ((((2.7081 * xr - 7.0261) * xr + 14.0941) * xr + 25.3851) * xr - 0.1692) * xr + 0.0080
                   + xt / (1.0 + 0.0162 * xt) * (((((-0.0144 * xr + 0.0636) * xr - 0.0375) * xr - 0.0066) * xr - 0.0056) * xr + 0.0005);
        }

        // Compute Ph parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private unsafe string PhDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            // Turns the raw pH reading into a value using temperature and calibration entries 0,
            // 1, 3 and 4. Entry 0 is an offset, entry 1 selects the divisor, entry 3 is a slope
            // and entry 4 an additive term; entry 2 is not read. The list must hold more than four
            // entries.
            ProbeParameter tempParam;

            string value = string.Empty;
            string bValue = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[PhDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        bValue = tempParam.CurrentValue = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[PhDecoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Temperature must be Ready even though its value only matters when entry 1 equals
                // 1.0. A non-Ready temperature marks the parameter Invalid in either case.
                if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    // Five entries are needed because index 4 is the highest one read.
                    if (param.CalibrationDataList.Count > 4)
                    {
                        double temp_sensor = Convert.ToDouble(bValue, InvC);
                        double offset = Convert.ToDouble(param.CalibrationDataList[0], InvC);
                        double e0 = Convert.ToDouble(param.CalibrationDataList[4], InvC);
                        double calPHTemp = Convert.ToDouble(param.CalibrationDataList[1], InvC);
                        double slope = Convert.ToDouble(param.CalibrationDataList[3], InvC);
                        double tempK;

                        fixed (byte* ptr = &param.RawValue[0])
                        {
                            float fPh = convertRawDataBytes(param, ptr);
                            double ph = fPh;

                            // The exact comparison with 1.0 acts as a switch. That value selects
                            // the temperature-based divisor; any other value is used directly as
                            // the divisor. Example: entry 1 = 1.0 and temperature 25 give 54.2 +
                            // 25*0.1984 = 59.16.
                            if (calPHTemp == 1.0)
                            {
                                tempK = cosph3 + temp_sensor * cosph1;
                            }
                            else
                            {
                                tempK = calPHTemp;
                            }

                            // phNorm = (raw + offset) * slope / tempK + e0. Example: raw 100,
                            // offset 0, slope 59.16, tempK 59.16 and e0 7 give 107. A divisor of 0
                            // produces an infinite or NaN result, which is formatted as text
                            // rather than rejected.
                            double phNorm = ((ph + offset) * slope / tempK) + e0;
                            value = phNorm.ToString(InvC).Trim();

                            param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                        }
                    }
                    else
                    {
                        // Parameter coefficient's number is less than required
                        Log.LogRoutine(EventLogEntryType.Error, "[PhDecoding] - Parameter coefficient's number is less than required!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    // Temperature base parameter can't be computed
                    Log.LogRoutine(EventLogEntryType.Error, "[PhDecoding] - Temperature base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[PhDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute Ph difference parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string PhDiffDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter phParam, pHSedParam;

            // Returns the sediment pH minus the main pH, each taken from its own dictionary entry.
            // PH is preferred; PH_NO_GAIN is used only when PH is absent. Example: 7.5 - 8.0 gives
            // -0.5.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[PhDiffDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve Ph base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.PH, out phParam))
                {
                    if (phParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        phParam.CurrentValue = bValue1 = DecodeValue(phParam, dictionary);
                    }
                    else if (phParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = phParam.CurrentValue;
                    }
                }
                else if (dictionary.TryGetValue((int)eParameterCode.PH_NO_GAIN, out phParam))
                {
                    if (phParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        phParam.CurrentValue = bValue1 = DecodeValue(phParam, dictionary);
                    }
                    else if (phParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = phParam.CurrentValue;
                    }
                }
                else
                {
                    // Ph base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[PhDiffDecoding] - Ph base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve PhSed base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.PH_SED, out pHSedParam))
                {
                    if (pHSedParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        pHSedParam.CurrentValue = bValue2 = DecodeValue(pHSedParam, dictionary);
                    }
                    else if (pHSedParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = pHSedParam.CurrentValue;
                    }
                }
                else
                {
                    // Ph sed base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[PhDiffDecoding] - Ph sed base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Both inputs must be Ready; if either is not, this parameter is marked Invalid.
                if (phParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    if (pHSedParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        double ph = Convert.ToDouble(bValue1, InvC);
                        double pHSed = Convert.ToDouble(bValue2, InvC);

                        // The order is pHSed - ph, so a sediment value below the main value gives
                        // a negative result.
                        value = (pHSed - ph).ToString(InvC).Trim();
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                    }
                    else
                    {
                        // Ph sed base parameter base parameter can't be computed
                        Log.LogRoutine(EventLogEntryType.Error, "[PhDiffDecoding] - Ph sed base parameter base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    // Ph sed base parameter base parameter can't be computed
                    Log.LogRoutine(EventLogEntryType.Error, "[PhDiffDecoding] - Ph sed base parameter base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[PhDiffDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute O2 sat parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private unsafe string O2SatDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter tempParam, pressParam;

            // Computes O2 saturation as entry1 * (raw - entry3) * entry0 * exp(temp*OXYC1 +
            // press*oc2). Pressure is looked up before temperature, and both must exist and be
            // Ready. More than three calibration entries are required; entry 2 is not read.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[O2SatDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve pressure base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.PRESSURE, out pressParam))
                {
                    if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        pressParam.CurrentValue = bValue2 = DecodeValue(pressParam, dictionary);
                    }
                    else if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = pressParam.CurrentValue;
                    }
                }
                else
                {
                    // Pressure base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[O2SatDecoding] - Pressure base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        tempParam.CurrentValue = bValue1 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[O2SatDecoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        // Four entries are needed because index 3 is the highest one read.
                        if (param.CalibrationDataList.Count > 3)
                        {
                            double press = Convert.ToDouble(bValue2, InvC);
                            double temp = Convert.ToDouble(bValue1, InvC);
                            double o2sat;

                            fixed (byte* ptr = &param.RawValue[0])
                            {
                                float o2 = convertRawDataBytes(param, ptr);
                                double currentO2 = o2;

                                // Example: entries 0 and 1 equal to 1, entry 3 = 10, raw 110,
                                // temperature 0 and pressure 0 give 100 * exp(0) = 100.
                                o2sat = Convert.ToDouble(param.CalibrationDataList[1], InvC) *
                                   (currentO2 - Convert.ToDouble(param.CalibrationDataList[3], InvC)) *
                                   Convert.ToDouble(param.CalibrationDataList[0], InvC);

                                // OXYC1 is negative, so the exponent falls with temperature and
                                // rises with pressure. At temperature 10 and pressure 0 the factor
                                // is exp(-0.29) ≈ 0.748.
                                o2sat = o2sat * Math.Exp(temp * OXYC1 + press * oc2);
                                value = o2sat.ToString(InvC).Trim();

                                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                            }
                        }
                        else
                        {
                            // Parameter coefficient's number is less than required
                            Log.LogRoutine(EventLogEntryType.Error, "[O2SatDecoding] - Parameter coefficient's number is less than required!", null);
                            param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                        }
                    }
                    else
                    {
                        // Temperature base parameter can't be computed
                        Log.LogRoutine(EventLogEntryType.Error, "[O2SatDecoding] - Temperature base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    // Pressure base parameter can't be computed
                    Log.LogRoutine(EventLogEntryType.Error, "[O2SatDecoding] - Pressure base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[O2SatDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute O2 ppm parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string O2ppmDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter tempParam, o2SatParam, salParam;

            // Converts O2 saturation into a concentration using temperature and salinity. The
            // salinity entry must exist but may be not Ready, in which case 0.0 is used.
            // Temperature and one O2 saturation entry must be Ready; O2SAT_NO_GAIN is tried first,
            // then O2SAT.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;
            string bValue3 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[O2ppmDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve salinity base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.SALINITY, out salParam))
                {
                    if (salParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        // Decoding salinity may in turn decode temperature and conductivity, so
                        // the temperature lookup below can already find it Ready.
                        salParam.CurrentValue = bValue3 = DecodeValue(salParam, dictionary);
                    }
                    else if (salParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue3 = salParam.CurrentValue;
                    }
                }
                else
                {
                    // Salinity base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[O2ppmDecoding] - Salinity base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        tempParam.CurrentValue = bValue1 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[O2ppmDecoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve O2sat base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.O2SAT_NO_GAIN, out o2SatParam))
                {
                    if (o2SatParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        o2SatParam.CurrentValue = bValue2 = DecodeValue(o2SatParam, dictionary);
                    }
                    else if (o2SatParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = o2SatParam.CurrentValue;
                    }
                }
                else if (dictionary.TryGetValue((int)eParameterCode.O2SAT, out o2SatParam))
                {
                    if (o2SatParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        o2SatParam.CurrentValue = bValue2 = DecodeValue(o2SatParam, dictionary);
                    }
                    else if (o2SatParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = o2SatParam.CurrentValue;
                    }
                }
                else
                {
                    // O2sat base parameters can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[O2ppmDecoding] - O2sat base parameters can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Falling back to 0.0 lets the calculation run without salinity instead of marking
                // the result Invalid.
                if (salParam.CurrentValueStatus != ProbeParameter.eCurrentValueStatus.Ready)
                {
                    bValue3 = "0.0";
                }

                if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    if (o2SatParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        double ts, tts, sts;
                        double salinity = Convert.ToDouble(bValue3, InvC);
                        double o2sat = Convert.ToDouble(bValue2, InvC);

                        // ts is the temperature plus 273.15, and tts is a hundredth of it; these
                        // are the two scales the formula below uses.
                        ts = Convert.ToDouble(bValue1, InvC) + 273.15;
                        tts = ts / 100.0;

                        sts = salinity * (ob1 + ob2 * tts + ob3 * (tts * tts));

                        // o2kc = oa1 + oa2*(100/ts) + oa3*ln(tts) + oa4*tts, and sts adds the
                        // salinity term inside the same exponential. The result is o2sat * oO *
                        // exp(o2kc + sts) / 100, so an o2sat of 100 yields oO * exp(o2kc + sts).
                        double o2kc = oa1 + oa2 * (100.0 / ts) + oa3 * Math.Log(tts) + oa4 * tts;
                        double o2kcSal = oO * Math.Exp(o2kc + sts);

                        value = (o2sat * o2kcSal / 100.0).ToString(InvC).Trim();

                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                    }
                    else
                    {
                        // O2sat base parameter can't be computed
                        Log.LogRoutine(EventLogEntryType.Error, "[O2ppmDecoding] - O2sat base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    // Temperature base parameter can't be computed
                    Log.LogRoutine(EventLogEntryType.Error, "[O2ppmDecoding] - Temperature base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[O2ppmDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute O2 UNESCO parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string O2UNESCODecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter tempParam, o2SatParam, salParam;

            // Uses the same inputs, lookup order and fallbacks as O2ppmDecoding, with a different
            // exponent: a polynomial in 1/ts up to the fourth power minus a salinity term. The
            // result is o2sat * exp(o2kc) / 100.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;
            string bValue3 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[O2UNESCODecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve salinity base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.SALINITY, out salParam))
                {
                    if (salParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        salParam.CurrentValue = bValue3 = DecodeValue(salParam, dictionary);
                    }
                    else if (salParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue3 = salParam.CurrentValue;
                    }
                }
                else
                {
                    // Salinity base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[O2UNESCODecoding] - Salinity base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        tempParam.CurrentValue = bValue1 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[O2UNESCODecoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve O2sat base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.O2SAT_NO_GAIN, out o2SatParam))
                {
                    if (o2SatParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        o2SatParam.CurrentValue = bValue2 = DecodeValue(o2SatParam, dictionary);
                    }
                    else if (o2SatParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = o2SatParam.CurrentValue;
                    }
                }
                else if (dictionary.TryGetValue((int)eParameterCode.O2SAT, out o2SatParam))
                {
                    if (o2SatParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        o2SatParam.CurrentValue = bValue2 = DecodeValue(o2SatParam, dictionary);
                    }
                    else if (o2SatParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = o2SatParam.CurrentValue;
                    }
                }
                else
                {
                    // O2sat base parameters can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[O2UNESCODecoding] - O2sat base parameters can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // As in O2ppmDecoding, a salinity that is not Ready is replaced by 0.0 rather than
                // failing the calculation.
                if (salParam.CurrentValueStatus != ProbeParameter.eCurrentValueStatus.Ready)
                {
                    bValue3 = "0.0";
                }

                if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    if (o2SatParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        double ts;
                        double salinity = Convert.ToDouble(bValue3, InvC);
                        double o2sat = Convert.ToDouble(bValue2, InvC);

                        ts = Convert.ToDouble(bValue1, InvC) + 273.15;

                        // sts = salinity * (0.020573 - 12.142/ts + 2363.1/ts²). The bracket is a
                        // quadratic in 1/ts with negative discriminant, so it is positive for any
                        // ts. Because sts is subtracted in o2kc, higher salinity lowers the
                        // result, and salinity 0 leaves it unchanged.
                        double sts = salinity * (0.020573 + -12.142 / ts + 2363.1 / (ts * ts));

                        // Evaluated term by term with Math.Pow for the second to fourth powers of
                        // ts rather than by Horner's scheme.
                        double o2kc = -138.74202 + 157228.8 / ts + -66371490.0 / Math.Pow(ts, 2.0)
                                      + 12436780000.0 / Math.Pow(ts, 3.0) + -862106100000.0 / Math.Pow(ts, 4.0) - sts;

                        value = (o2sat * Math.Exp(o2kc) / 100.0).ToString(InvC).Trim();

                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                    }
                    else
                    {
                        // O2sat base parameter can't be computed
                        Log.LogRoutine(EventLogEntryType.Error, "[O2UNESCODecoding] - O2sat base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    // Temperature base parameter can't be computed
                    Log.LogRoutine(EventLogEntryType.Error, "[O2UNESCODecoding] - Temperature base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[O2UNESCODecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute TurbChl parameter value.
        // IN : param : Hydro parameter to decode
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private unsafe string TurbChlDecoding(ProbeParameter param)
        {
            // Maps the raw reading onto one of four linear ranges. Entries 0..7 are offset and
            // gain pairs cf1/ct1 to cf4/ct4, entry 8 is the threshold shared by all ranges, and
            // entry 9 is the step subtracted between ranges. At least ten entries are needed.
            string value = string.Empty;

            if (param == null)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[TurbChlDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                if (param.CalibrationDataList.Count > 9)
                {
                    double val = 0.0;
                    double thr = Convert.ToDouble(param.CalibrationDataList[8], InvC);
                    double dc = Convert.ToDouble(param.CalibrationDataList[9], InvC);
                    double cf1 = Convert.ToDouble(param.CalibrationDataList[0], InvC);
                    double ct1 = Convert.ToDouble(param.CalibrationDataList[1], InvC);
                    double cf2 = Convert.ToDouble(param.CalibrationDataList[2], InvC);
                    double ct2 = Convert.ToDouble(param.CalibrationDataList[3], InvC);
                    double cf3 = Convert.ToDouble(param.CalibrationDataList[4], InvC);
                    double ct3 = Convert.ToDouble(param.CalibrationDataList[5], InvC);
                    double cf4 = Convert.ToDouble(param.CalibrationDataList[6], InvC);
                    double ct4 = Convert.ToDouble(param.CalibrationDataList[7], InvC);

                    fixed (byte* ptr = &param.RawValue[0])
                    {
                        float fTurbo = convertRawDataBytes(param, ptr);
                        double turbo = fTurbo;

                        // The raw value is tested against the same threshold, then again after
                        // subtracting the step once, twice and three times. The first range that
                        // fits gives val = gain * shifted value + offset. Example: threshold 100,
                        // step 100, raw 250: 250 > 100, 150 > 100, 50 <= 100, so range 3 gives
                        // ct3*50 + cf3.
                        if (turbo <= thr)
                        {
                            val = (ct1 * turbo) + cf1;
                        }
                        else
                        {
                            turbo -= dc;
                            if (turbo <= thr)
                            {
                                val = (ct2 * turbo) + cf2;
                            }
                            else
                            {
                                turbo -= dc;
                                if (turbo <= thr)
                                {
                                    val = (ct3 * turbo) + cf3;
                                }
                                else
                                {
                                    turbo -= dc;
                                    if (turbo <= thr)
                                    {
                                        val = (ct4 * turbo) + cf4;
                                    }
                                }
                            }
                        }

                        // A reading still above the threshold after three subtractions leaves val
                        // at 0.0, which is still reported as Ready.
                        value = val.ToString(InvC).Trim();

                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                    }
                }
                else
                {
                    // Parameter coefficient's number is less than required
                    Log.LogRoutine(EventLogEntryType.Error, "[TurbChlDecoding] - Parameter coefficient's number is less than required!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[TurbChlDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute SoundV parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string SoundVDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter tempParam, pressParam, salParam;

            // Computes sound velocity as a polynomial in the three locals sal, temp and press.
            // Salinity falls back to 0.0 when it is not Ready. The salinity, temperature and
            // pressure entries must all exist, and temperature and pressure must be Ready.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;
            string bValue3 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[SoundVDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve salinity base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.SALINITY, out salParam))
                {
                    if (salParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        salParam.CurrentValue = bValue3 = DecodeValue(salParam, dictionary);
                    }
                    else if (salParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue3 = salParam.CurrentValue;
                    }
                }
                else
                {
                    // Salinity base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[SoundVDecoding] - Salinity base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        tempParam.CurrentValue = bValue1 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[SoundVDecoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve pressure base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.PRESSURE, out pressParam))
                {
                    if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        pressParam.CurrentValue = bValue2 = DecodeValue(pressParam, dictionary);
                    }
                    else if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = pressParam.CurrentValue;
                    }
                }
                else
                {
                    // Pressure base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[SoundVDecoding] - Pressure base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value;
                }

                if (salParam.CurrentValueStatus != ProbeParameter.eCurrentValueStatus.Ready)
                {
                    bValue3 = "0.0";
                }

                if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        double sal;
                        double press = Convert.ToDouble(bValue3, InvC);
                        // temp is divided by 10 before it enters the polynomials below.
                        double temp = Convert.ToDouble(bValue2, InvC) / 10.0;

                        sal = Convert.ToDouble(bValue1, InvC);

                        // R is the square root of |press|, so a negative value does not produce
                        // NaN.
                        double R = Math.Sqrt(Math.Abs(press));
                        double dP = 0.001727 + (-0.0000079836) * temp;
                        double dS = (0.000073637 + 0.00000017945 * sal);
                        double dT = (-0.01922 + (-0.000044200 * sal));
                        double dPTS = dT + dS * temp;
                        double d3 = ((-3.389E-13 * sal) + 6.649E-12) * sal + (0.000000000110);
                        double d2 = (((7.988E-12 * sal) + (-1.6002E-10)) * sal + (0.0000000091041)) * sal + (-3.9064E-07);
                        double d1 = ((((-2.0122E-10 * sal) + 0.000000010507) * sal + (-0.000000064885)) * sal + (-0.00001258)) * sal + (0.000094742);
                        double d0 = (((((-3.21E-08 * sal) + (0.0000020060)) * sal + (0.000071640)) * sal + (-0.012620)) * sal + 1.3890);
                        // d30 and d0r are cubic in temp, with coefficients that are themselves
                        // polynomials in sal. d0r carries the part that does not depend on press.
                        double d30 = (((d3 * temp) + d2) * temp + d1) * temp + d0;
                        double d20 = ((-2.3643E-12 * sal) + (3.8504E-10)) * sal + (-9.7729E-09);
                        double d10 = ((((1.0405E-12 * sal) + (-2.5335E-10)) * sal + (2.5974E-08)) * sal + (-1.7107E-06)) * sal + (3.126E-05);
                        double d00 = ((((-6.1185E-10 * sal) + (1.3621E-07)) * sal + (-8.1788E-06)) * sal + (0.00068982)) * sal + 0.153563;
                        double dw0 = (((((3.1464E-09 * sal) + (-1.478E-06)) * sal + (0.0003342)) * sal + (-0.0580852)) * sal + 5.03711) * sal + 1402.388;
                        double d0r = (((d20 * temp) + d10) * temp + d00) * temp + dw0;
                        // sv = d0r + (d30 + dPTS*R + dP*press)*press. With sal, temp and press all
                        // 0, every press term vanishes and d0r = dw0 = 1402.388.
                        double sv = d0r + (d30 + dPTS * R + dP * press) * press;

                        value = sv.ToString(InvC).Trim();

                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                    }
                    else
                    {
                        Log.LogRoutine(EventLogEntryType.Error, "[SoundVDecoding] - Pressure base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    Log.LogRoutine(EventLogEntryType.Error, "[SoundVDecoding] - Temperature base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[SoundVDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute Theta parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string ThetaDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter tempParam, pressParam, salParam;

            // Integrates the atg rate over pressure, from the pressure reading down to 0 and
            // starting from the measured temperature, in four Runge–Kutta stages. Salinity falls
            // back to 0.0 when not Ready and is offset by 35 before use. Temperature and pressure
            // must be Ready.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;
            string bValue3 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[ThetaDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve salinity base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.SALINITY, out salParam))
                {
                    if (salParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        salParam.CurrentValue = bValue3 = DecodeValue(salParam, dictionary);
                    }
                    else if (salParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue3 = salParam.CurrentValue;
                    }
                }
                else
                {
                    // Salinity base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[ThetaDecoding] - Salinity base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        tempParam.CurrentValue = bValue1 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[ThetaDecoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve pressure base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.PRESSURE, out pressParam))
                {
                    if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        pressParam.CurrentValue = bValue2 = DecodeValue(pressParam, dictionary);
                    }
                    else if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = pressParam.CurrentValue;
                    }
                }
                else
                {
                    // Pressure base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[ThetaDecoding] - Pressure base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                if (salParam.CurrentValueStatus != ProbeParameter.eCurrentValueStatus.Ready)
                {
                    bValue3 = "0.0";
                }

                if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        double sp;
                        double salinity = Convert.ToDouble(bValue3, InvC);
                        double pr = Convert.ToDouble(bValue2, InvC);
                        sp = Convert.ToDouble(bValue1, InvC);

                        // p0 is the whole integration step, from pr down to 0; each stage
                        // multiplies atg by it.
                        double p0 = 0.0 - pr;
                        // atg takes salinity relative to 35, so a salinity of 35 contributes no
                        // salinity term.
                        salinity -= 35.0;

                        // The stage weights follow a fourth-order Runge–Kutta scheme. 0.29289322
                        // is 1 - 1/√2, 1.707106781 is 1 + 1/√2, 0.58578644 is 2 - √2 and
                        // 3.414213562 is 2 + √2. 0.121320344 and 4.121320344 are 3/√2 - 2 and 3/√2
                        // + 2. Pressure moves by half a step before the second and fourth
                        // evaluations.
                        double q = p0 * atg(pr, sp, salinity);

                        sp += 0.5 * q;
                        double t1 = q;
                        pr += 0.5 * p0;
                        q = p0 * atg(pr, sp, salinity);
                        sp += .29289322 * (q - t1);
                        t1 = 0.58578644 * q + .121320344 * t1;
                        q = p0 * atg(pr, sp, salinity);
                        sp += 1.707106781 * (q - t1);
                        t1 = 3.414213562 * q + -4.121320344 * t1;
                        pr += 0.5 * p0;
                        q = p0 * atg(pr, sp, salinity);

                        // With pr = 0 the step p0 is 0, so every q and t1 is 0 and the result is
                        // the unchanged temperature.
                        value = (sp + ((q - 2.0 * t1) / 6.0)).ToString(InvC).Trim();

                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                    }
                    else
                    {
                        Log.LogRoutine(EventLogEntryType.Error, "[ThetaDecoding] - Pressure base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    Log.LogRoutine(EventLogEntryType.Error, "[ThetaDecoding] - Temperature base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[ThetaDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        /// <summary>
        /// Polynomial in pressure, temperature and the salinity offset ds; it is the rate
        /// ThetaDecoding integrates. With all three inputs at zero it returns its constant term,
        /// 3.5803E-5.
        /// </summary>
        private double atg(double pres, double temp, double ds)
        {
            return ((((-2.1687E-16 * temp + 1.8676E-14) * temp - 4.62006E-13) * pres + ((2.7759E-12 * temp - 1.1351E-10) * ds + ((-5.4481E-14 * temp + 8.733E-12) * temp - 6.7795E-10) * temp + 1.8741E-8)) * pres + ((-4.2393E-8) * temp + 1.8932E-6) * ds + ((6.6228E-10 * temp - 6.836E-8) * temp + 8.5258E-6) * temp + 3.5803E-5);
        }

        // Compute depth parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string DepthDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter pressParam, latitudeParam;

            // Converts pressure to depth with a gravity term that depends on latitude. Latitude is
            // optional: it is read from key 73, and lat stays 0.0 when that entry is absent or not
            // Ready.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;
            double lat = 0.0;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[DepthDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve pressure base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.PRESSURE, out pressParam))
                {
                    if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        pressParam.CurrentValue = bValue1 = DecodeValue(pressParam, dictionary);
                    }
                    else if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = pressParam.CurrentValue;
                    }
                }
                else
                {
                    // Pressure base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[DepthDecoding] - Pressure base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve latitude base parameter within dictionary
                if (dictionary.TryGetValue(73, out latitudeParam))
                {
                    if (latitudeParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        latitudeParam.CurrentValue = bValue2 = DecodeValue(latitudeParam, dictionary);
                    }
                    else if (latitudeParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = latitudeParam.CurrentValue;
                    }
                }
                else
                {
                    // Latitude base parameter can't be retrieved from dictionary, the default value is kept
                    Log.LogRoutine(EventLogEntryType.Error, "[DepthDecoding] - Latitude base parameter can't be retrieved from dictionary! We use the default value!", null);
                }

                // TryGetValue sets latitudeParam to null when the key is absent, so the null test
                // must come first. A present but not Ready latitude also keeps lat at 0.0.
                if (latitudeParam != null && latitudeParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    lat = Convert.ToDouble(bValue2, InvC);
                }

                if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    double pr = Convert.ToDouble(bValue1, InvC);
                    double dep;

                    // Dividing by 57.29578 converts degrees to radians, and x becomes the squared
                    // sine of the latitude.
                    double x = Math.Sin(lat / 57.29578);
                    x = x * x;
                    // gr grows toward the poles through x, and with pressure through the
                    // 1.092E-6*pr term.
                    double gr = 9.780318 * (1.0 + (5.2788E-3 + 2.36E-5 * x) * x) + 1.092E-6 * pr;
                    double dpth = (((-1.82E-15 * pr + 2.279E-10) * pr - 2.2512E-5) * pr + 9.72659) * pr;

                    // Example at latitude 0 and pressure 100: dpth ≈ 972.659 - 0.225 + 0.0002 ≈
                    // 972.434 and gr ≈ 9.780427, so depth ≈ 99.43.
                    dep = dpth / gr;

                    value = dep.ToString(InvC).Trim();
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                }
                else
                {
                    Log.LogRoutine(EventLogEntryType.Error, "[DepthDecoding] - Pressure base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[DepthDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute SigmaT parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string SigmaTDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter tempParam, pressParam, salParam;

            // Computes a density value from salinity, temperature and pressure, adding a secant
            // bulk-modulus correction when pressure is non-zero. Salinity falls back to 0.0 when
            // not Ready. Temperature must be Ready and below 60, and pressure must be Ready. The
            // local double named atg hides the atg method within this method.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;
            string bValue3 = string.Empty;

            double sig;
            double sr;
            double sigMoins;
            double sigPlus;
            double atg;
            // d0 and d2 enter as a divisor and an additive offset in the formula below, while d1
            // and d3 scale salinity terms. They are locals, separate from the class constants.
            double d0 = 1028.1063;
            double d1 = 0.00048314;
            double d2 = 28.106331;
            double d3 = 0.000191075;
            double densiCoef0;
            double densiCoef1;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[SigmaTDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve salinity base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.SALINITY, out salParam))
                {
                    if (salParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        salParam.CurrentValue = bValue3 = DecodeValue(salParam, dictionary);
                    }
                    else if (salParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue3 = salParam.CurrentValue;
                    }
                }
                else
                {
                    // Salinity base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[SigmaTDecoding] - Salinity base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        tempParam.CurrentValue = bValue1 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[SigmaTDecoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve pressure base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.PRESSURE, out pressParam))
                {
                    if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        pressParam.CurrentValue = bValue2 = DecodeValue(pressParam, dictionary);
                    }
                    else if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = pressParam.CurrentValue;
                    }
                }
                else
                {
                    // Pressure base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[SigmaTDecoding] - Pressure base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                if (salParam.CurrentValueStatus != ProbeParameter.eCurrentValueStatus.Ready)
                {
                    bValue3 = "0.0";
                }

                if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    double sal;
                    double temp = Convert.ToDouble(bValue1, InvC);

                    // Temperatures of 60 or more are rejected as Invalid before pressure is
                    // checked.
                    if (temp < 60.0)
                    {
                        if (pressParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                        {
                            sal = Convert.ToDouble(bValue3, InvC);
                            // Pressure is divided by 10 before use, so the zero test below applies
                            // to the scaled value.
                            double press = Convert.ToDouble(bValue2, InvC) / 10.0;

                            // The square root of |sal| feeds the r3, d3 and b1 terms; Abs avoids
                            // NaN for a negative salinity.
                            sr = Math.Sqrt(Math.Abs(sal));
                            // densiCoef0 = (d1*sal + r3(t)*sr + r2(t))*sal + r1(t). Example with
                            // sal = 0 and t = 0: r1(0) = -28.263737, so sig = -28.263737 +
                            // 28.106331 ≈ -0.157406. At zero pressure that value is returned as
                            // is.
                            densiCoef0 = (d1 * sal + r3(temp) * sr + r2(temp)) * sal + r1(temp);
                            double invD0 = 1.0 / d0;
                            densiCoef1 = -densiCoef0 * invD0 / (d0 + densiCoef0);
                            sig = densiCoef0 + d2;
                            // Only an exact zero pressure skips the compressibility correction;
                            // any other value, however small, takes the longer path.
                            if (press == 0.0)
                            {
                                atg = sig;
                            }
                            else
                            {
                                // eCoef, aCoef and kCoef are the quadratic, linear and constant
                                // parts of kSecant in pressure. Each combines temperature
                                // polynomials with salinity terms.
                                double eCoef = bw(temp) + e(temp) * sal;
                                double aCoef = (d3 * sr + c(temp)) * sal + aw(temp);
                                double kCoef = (b1(temp) * sr + a1(temp)) * sal + kw(temp);
                                double kSecant = (eCoef * press + aCoef) * press + kCoef;
                                // ratio uses k35 at the same pressure, and factor = 1 - ratio
                                // scales both invD0 and densiCoef1. sigPlus and sigMoins are then
                                // added to and subtracted from d2.
                                double ratio = press / k35(press);
                                double factor = 1.0 - ratio;
                                densiCoef1 = densiCoef1 * factor + (invD0 + densiCoef1) * press * kSecant / (k35(press) * (k35(press) + kSecant));
                                invD0 *= factor;
                                sigPlus = ratio / invD0;
                                sigMoins = densiCoef1 / (invD0 * (invD0 + densiCoef1));
                                atg = d2 + sigPlus - sigMoins;
                            }

                            value = atg.ToString(InvC).Trim();
                            param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                        }
                        else
                        {
                            Log.LogRoutine(EventLogEntryType.Error, "[SigmaTDecoding] - Pressure base parameter can't be computed!", null);
                            param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                        }
                    }
                    else
                    {
                        Log.LogRoutine(EventLogEntryType.Error, "[SigmaTDecoding] - Unacceptable temperature: >= 60!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    Log.LogRoutine(EventLogEntryType.Error, "[SigmaTDecoding] - Temperature base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[SigmaTDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        /// <summary>
        /// Fifth-degree polynomial in temperature. r1, r2 and r3 give the temperature dependence of
        /// the constant, linear and sal^1.5 terms of densiCoef0.
        /// </summary>
        private double r1(double xt)
        {
            return ((((6.536332E-9 * xt - 1.120083E-6) * xt + 1.001685E-4) * xt - 9.095290E-3) * xt + 6.793952E-2) * xt - 28.263737;
        }
        private double r2(double xt)
        {
            return (((5.3875E-9 * xt - 8.2467E-7) * xt + 7.6438E-5) * xt - 0.0040899) * xt + 0.824493;
        }
        private double r3(double xt)
        {
            return (-1.6546E-06 * xt + 0.00010227) * xt - 0.00572466;
        }
        /// <summary>
        /// Quadratic in pressure, 21582.27 at zero. SigmaTDecoding calls it with pressure, unlike
        /// the other helpers here, which take temperature.
        /// </summary>
        private double k35(double xp)
        {
            return (5.03217E-5 * xp + 3.359406) * xp + 21582.27;
        }

        /// <summary>
        /// Quadratic in temperature. With bw it forms eCoef, the coefficient of press² in kSecant.
        /// </summary>
        private double e(double xt)
        {
            return ((9.1697E-10 * xt) + 2.0816E-8) * xt - 9.9348E-7;
        }

        private double bw(double xt)
        {
            return (((5.2787E-8 * xt) - 6.12293E-6) * xt) + 3.47718E-5;
        }

        private double c(double xt)
        {
            return ((-1.6078E-6 * xt) - 1.0981E-5) * xt + 0.0022838;
        }

        /// <summary>
        /// Cubic in temperature, -0.1194975 at 0. With c and d3 it builds aCoef, the coefficient
        /// linear in pressure.
        /// </summary>
        private double aw(double xt)
        {
            return ((((-5.77905E-7 * xt) + 1.16092E-4) * xt) + 1.43713E-3) * xt - 0.1194975;
        }

        /// <summary>
        /// b1 and a1 multiply salinity in kCoef, with b1 also scaled by the square-root term sr.
        /// </summary>
        private double b1(double xt)
        {
            return (((-0.00053009 * xt) + 0.016483) * xt) + 0.079440;
        }

        private double a1(double xt)
        {
            return (((((-6.167E-5 * xt) + 0.0109987) * xt) - 0.603459) * xt) + 54.6746;
        }

        /// <summary>
        /// Fourth-degree polynomial in temperature, -1930.06 at 0. With a1 and b1 it builds kCoef,
        /// the pressure-independent part of kSecant.
        /// </summary>
        private double kw(double xt)
        {
            return (((((((-5.155288E-5 * xt) + 0.01360477) * xt) - 2.327105)) * xt) + 148.4206) * xt - 1930.06;
        }

        // Compute TDS parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string TDSDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter condParam;

            // TDS is conductivity times 0.65, so 1000 gives 650. A conductivity entry must exist.
            // If it is not Ready the result is the text 0.0, and the parameter is marked Ready in
            // both cases.
            string value = string.Empty;
            string bValue1 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[TDSDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                if (dictionary.TryGetValue((int)eParameterCode.CONDUCTIVITY, out condParam))
                {
                    if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        bValue1 = condParam.CurrentValue = DecodeValue(condParam, dictionary);
                    }
                    else if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = condParam.CurrentValue;
                    }
                }
                else
                {
                    Log.LogRoutine(EventLogEntryType.Error, "[TDSDecoding] - Conductivity base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // The status of condParam after the lookup decides between the scaled value and
                // 0.0.
                if (condParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    double cond = Convert.ToDouble(bValue1, InvC);
                    value = (cond * 0.65).ToString(InvC).Trim();
                }
                else
                {
                    value = "0.0";
                }
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
            }
            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[TDSDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute RedoxHydrogen parameter value.
        // IN : param : Hydro parameter to decode
        // IN : dictionary : dictionary to store probe's parameters
        // Return string value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private string RedoxHydrogenDecoding(ProbeParameter param, Dictionary<int, ProbeParameter> dictionary)
        {
            ProbeParameter tempParam, redoxParam;

            // Adds 224.25 - 0.693*temperature to the REDOX reading; at temperature 25 that is
            // redox + 206.925. Temperature is looked up first, and both entries must exist and be
            // Ready.
            string value = string.Empty;
            string bValue1 = string.Empty;
            string bValue2 = string.Empty;

            if ((param == null) || (dictionary == null))
            {
                Log.LogRoutine(EventLogEntryType.Error, "[RedoxHydrogenDecoding] - Null parameters", null);
                return value;
            }

            try
            {
                // Retrieve temperature base parameter within dictionary
                if (dictionary.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out tempParam))
                {
                    if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        tempParam.CurrentValue = bValue1 = DecodeValue(tempParam, dictionary);
                    }
                    else if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue1 = tempParam.CurrentValue;
                    }
                }
                else
                {
                    // Temperature base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[RedoxHydrogenDecoding] - Temperature base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                // Retrieve redox base parameter within dictionary
                if (dictionary.TryGetValue((int)eParameterCode.REDOX, out redoxParam))
                {
                    if (redoxParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Unready)
                    {
                        redoxParam.CurrentValue = bValue2 = DecodeValue(redoxParam, dictionary);
                    }
                    else if (redoxParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        bValue2 = redoxParam.CurrentValue;
                    }
                }
                else
                {
                    // Redox base parameter can't be retrieved from dictionary
                    Log.LogRoutine(EventLogEntryType.Error, "[RedoxHydrogenDecoding] - Redox base parameter can't be retrieved from dictionary!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    return value; // No need to go further with this parameter
                }

                if (tempParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                {
                    if (redoxParam.CurrentValueStatus == ProbeParameter.eCurrentValueStatus.Ready)
                    {
                        double temp = Convert.ToDouble(bValue1, InvC);
                        double redox = Convert.ToDouble(bValue2, InvC);

                        value = (redox + 224.25 - 0.693 * temp).ToString(InvC).Trim();

                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                    }
                    else
                    {
                        // Redox base parameter can't be computed
                        Log.LogRoutine(EventLogEntryType.Error, "[RedoxHydrogenDecoding] - Redox base parameter can't be computed!", null);
                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                    }
                }
                else
                {
                    // Temperature base parameter can't be computed
                    Log.LogRoutine(EventLogEntryType.Error, "[RedoxHydrogenDecoding] - Temperature base parameter can't be computed!", null);
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }

            catch (Exception ex)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[RedoxHydrogenDecoding]", ex);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }

        // Compute header parameter as firmware version.
        // IN : param : Hydro parameter to decode
        // Return value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private unsafe string HeaderDecoding(ProbeParameter param)
        {
            // Reads a value from five raw bytes. Bytes 1..4 form a little-endian integer, and the
            // high bit of byte 0 selects the divisor: 100 when set, 1000 when clear. Example:
            // bytes 80 2C 01 00 00 give 300 / 100 = 3, and the same bytes with 00 first give 0.3.
            // CurrentValueStatus is not set here.
            string ret = string.Empty;
            float val;

            // The pin sits outside the try, so an empty or null RawValue throws out of this method
            // and is logged by the catch in Custom instead.
            fixed ( byte* ptr = &param.RawValue[0])
            {
                try
                {
                    // The sum is computed as an int and then stored in a float before the
                    // division.
                    val = ptr[1] + (ptr[2] << 8) + (ptr[3] << 16) + (ptr[4] << 24);
                    if ((*ptr & 0x80) != 0)
                    {
                        ret = (val / 100.0f).ToString(InvC).Trim();
                    }
                    else
                    {
                        ret = (val / 1000.0f).ToString(InvC).Trim();
                    }
                }
                catch (Exception ex)
                {
                    Log.LogRoutine(EventLogEntryType.Error, "[HeaderDecoding]", ex);
                }

                return ret;
            }
        }

        // Compute WetLab relative value.
        // IN : param : Hydro parameter to decode
        // Return value computed
        // !!! WARNING : the format used only works with letter of "point" rather than comma !!!
        private unsafe string WetLabECODecoding(ProbeParameter param)
        {
            // Applies the linear conversion scale * (raw - entry 0), with entry 1 as the scale, so
            // at least two entries are needed. Example: entry 0 = 50, scale 0.01 and raw 150 give
            // 1. Failures are written to debug output rather than the event log, and the parameter
            // is marked Invalid.
            string value = string.Empty;
            try
            {
                if (param.CalibrationDataList.Count > 1)
                {
                    double result = 0.0;
                    double luminace = Convert.ToDouble(param.CalibrationDataList[0], InvC);
                    double scale = Convert.ToDouble(param.CalibrationDataList[1], InvC);
                    fixed ( byte* ptr = &param.RawValue[0])
                    {
                        float fWetLabParam = convertRawDataBytes(param, ptr);
                        double wetLabParam = fWetLabParam;
                        result = scale * (wetLabParam - luminace);
                        value = result.ToString(InvC).Trim();

                        param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Ready;
                    }
                }
                else
                {
                    // Parameter coefficient's number is less than required
                    Debug.WriteLine("[WetLabECODecoding] - Parameter coefficient's number is less than required!");
                    param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("[WetLabECODecoding] - " + ex.Message);
                param.CurrentValueStatus = ProbeParameter.eCurrentValueStatus.Invalid;
            }
            return value;
        }
    }
}
