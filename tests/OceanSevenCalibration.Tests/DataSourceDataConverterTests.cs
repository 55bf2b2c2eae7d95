/*
 * Checks DataSourceDataConverter against PolynomialOf, the sum of coefficient i times x to the
 * power i over the first terms coefficients, using one eight-coefficient set for every parameter
 * and raw readings given as the BitConverter bytes of a float. The tests expect temperature to use
 * all eight terms and pressure five terms less the eighth coefficient. They expect code 83 to use
 * five terms like conductivity, once pressure and temperature in the same dictionary are decoded.
 * One test reads a three-byte raw value as signed tenths, and ProbeConnectionTests reuses
 * PolynomialOf.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using OceanSevenCalibration.DataSourceObjectModel;
using Xunit;

namespace OceanSevenCalibration.Tests
{
    public class DataSourceDataConverterTests
    {
        private static readonly double[] Coefficients = { 0.5, 2.0, 0.01, 0.001, 0.0001, 0.3, 0.2, 1.5 };

        /// <summary>
        /// Parameter reads codes from the shared table, so each test instance makes sure it is
        /// filled.
        /// </summary>
        public DataSourceDataConverterTests()
        {
            AppParameterTable.Fill();
        }

        // Built as DataSourceObject.CheckCA builds it: the registered parameter, its coefficients as
        // text, and the raw bytes of one reading.
        private static ProbeParameter Parameter(int code, byte[] raw)
        {
            // The code must be one that Fill registers: 0, 1, 2, 82 or 83.
            DataSourceParameter field = DataSourceParameters.DataSourceParameterDictionary[code];
            // The coefficient count goes in as text, "8" here, and the raw length also as text:
            // "4" for a float's bytes and "3" in the signed-tenths test.
            ProbeParameter p = new ProbeParameter(field.ParameterCode, field.ShortName, field.Precision, field.Unit,
                field.IsDerived, field.ComputingType, field.IsVisualized, "Name", Coefficients.Length.ToString(CultureInfo.InvariantCulture),
                raw.Length.ToString(CultureInfo.InvariantCulture));
            foreach (double c in Coefficients)
                p.CalibrationDataList.Add(c.ToString(CultureInfo.InvariantCulture));
            p.RawValue = raw;
            return p;
        }

        /// <summary>
        /// Terms count from coefficients[0]; zero terms gives 0, and more terms than coefficients
        /// throws IndexOutOfRangeException. For x 3.25 and five terms: 0.5 + 6.5 + 0.105625 +
        /// 0.034328125 + 0.011156640625 = 7.151109765625.
        /// </summary>
        internal static double PolynomialOf(double[] coefficients, double x, int terms)
        {
            double sum = 0;
            for (int i = 0; i < terms; i++)
                sum += coefficients[i] * Math.Pow(x, i);
            return sum;
        }

        /// <summary>
        /// Storing the text in CurrentValue before parsing leaves each decoded value on its
        /// parameter, which SecondConductivityDecodesAsConductivity relies on when it decodes
        /// pressure and temperature first; the invariant parse expects a dot as the decimal mark.
        /// </summary>
        private static double Decode(DataSourceDataConverter converter, ProbeParameter p, Dictionary<int, ProbeParameter> d)
        {
            p.CurrentValue = converter.DecodeValue(p, d);
            return double.Parse(p.CurrentValue, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void TemperatureDecodesToThePolynomialOfAllItsCoefficients()
        {
            ProbeParameter t = Parameter(1, BitConverter.GetBytes(12.5f));
            var d = new Dictionary<int, ProbeParameter> { { 1, t } };

            // 12.5, 3.25 and 40.75 are exact as floats, so the raw bytes carry x without rounding;
            // the 6 compares both sides rounded to six decimals.
            Assert.Equal(PolynomialOf(Coefficients, 12.5, 8), Decode(new DataSourceDataConverter(), t, d), 6);
        }

        [Fact]
        public void PressureDecodesToFiveTermsLessTheEighthCoefficient()
        {
            ProbeParameter p = Parameter(0, BitConverter.GetBytes(3.25f));
            var d = new Dictionary<int, ProbeParameter> { { 0, p } };

            // Five terms at 3.25 give 7.151109765625, and less the eighth coefficient 1.5 that
            // gives 5.651109765625.
            Assert.Equal(PolynomialOf(Coefficients, 3.25, 5) - 1.5, Decode(new DataSourceDataConverter(), p, d), 6);
        }

        [Fact]
        public void SecondConductivityDecodesAsConductivity()
        {
            var converter = new DataSourceDataConverter();
            ProbeParameter p = Parameter(0, BitConverter.GetBytes(3.25f));
            ProbeParameter t = Parameter(1, BitConverter.GetBytes(12.5f));
            ProbeParameter c = Parameter(83, BitConverter.GetBytes(40.75f));
            var d = new Dictionary<int, ProbeParameter> { { 0, p }, { 1, t }, { 83, c } };
            Decode(converter, p, d);
            Decode(converter, t, d);

            // Code 83 takes five terms like code 2, and the parameter must be marked Ready once it
            // is decoded.
            Assert.Equal(PolynomialOf(Coefficients, 40.75, 5), Decode(converter, c, d), 6);
            Assert.Equal(ProbeParameter.eCurrentValueStatus.Ready, c.CurrentValueStatus);
        }

        [Fact]
        public void ThreeByteRawValueWithTopBitSetIsNegativeTenths()
        {
            // 0x003039 is 12345; the top bit of the third byte is the sign.
            ProbeParameter p = Parameter(1, new byte[] { 0x39, 0x30, 0x80 });

            // The result is compared as text, so it must come out as -1234.5 with a dot.
            Assert.Equal("-1234.5", new DataSourceDataConverter().DecodeRawValue(p));
        }
    }
}
