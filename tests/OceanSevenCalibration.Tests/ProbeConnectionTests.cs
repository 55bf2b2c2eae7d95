/*
 * Drives the program's real serial path against ProbeStandIn through Bench. The CTD theory gives
 * the probe five codes with names, coefficients and raw readings, and connects with and without
 * protocol 06. It then checks the serial, the SS list and one decoded frame against PolynomialOf,
 * spoils a checksum, and checks what Disconnect sends. The OS307 theory runs each of three models
 * at address 3, checks that the raw values land in the model's fields, spoils one line's item
 * count, sends a line of non-numbers and checks that the stop command is sent last.
 */
using System;
using System.Linq;
using OceanSevenCalibration.DataSourceObjectModel;
using OceanSevenCalibration.Errors;
using Xunit;

namespace OceanSevenCalibration.Tests
{
    public class ProbeConnectionTests
    {
        /// <summary>
        /// ProbeStandIn answers CA only for a code found in this array as exact text, so the
        /// program must ask with the three-digit form.
        /// </summary>
        private static readonly string[] CtdCodes = { "000", "001", "002", "082", "083" };
        // Names such as these hold the letters of an ER answer.
        private static readonly string[] CtdNames = { "PRESSURE", "TEMPERATURE", "CONDUCTIVITY", "TEMPERATURE2", "CONDUCTIVITY2" };
        /// <summary>
        /// Row i holds the eight coefficients of CtdCodes[i]; for rows 0, 2 and 4 only the first
        /// five terms count, and row 0's eighth coefficient is subtracted from pressure.
        /// </summary>
        private static readonly double[][] CtdCoefficients =
        {
            new[] { 0.5, 2.0, 0.01, 0.001, 0.0001, 0.3, 0.2, 1.5 },
            new[] { -1.0, 0.5, 0.002, 0.0003, 0.00001, 0.000002, 0.0000001, 0.00000002 },
            new[] { 0.1, 1.1, 0.003, 0.0002, 0.00002, 5.0, 6.0, 7.0 },
            new[] { -0.9, 0.51, 0.0021, 0.00031, 0.000011, 0.0000021, 0.0000002, 0.00000003 },
            new[] { 0.2, 1.2, 0.004, 0.0001, 0.00003, 4.0, 3.0, 2.0 },
        };
        /// <summary>
        /// Every value is exact as a float, so the raw fields can be compared to these as doubles
        /// with plain equality.
        /// </summary>
        private static readonly float[] CtdRaw = { 10.25f, 18.5f, 42.125f, 18.75f, 41.5f };

        private static double Expected(int index, int terms)
        {
            return DataSourceDataConverterTests.PolynomialOf(CtdCoefficients[index], CtdRaw[index], terms);
        }

        // DataSourceObject.ConnectToDevice waits 10 s for the probe to wake up, so each case
        // also spoils a frame and disconnects on the one connect. A culture with a decimal comma
        // must not change the probe's readings.
        [Theory]
        [InlineData(true, "")]
        [InlineData(false, "de-DE")]
        public void CtdConnectsStreamsDecodedFramesAndDisconnects(bool protocol06, string culture)
        {
            // With protocol06 false, ProbeStandIn answers DF 06 with ER 001 and sends CA as code,
            // coefficients, name; with it true, CA carries name, count and one more field before
            // the coefficients. Both cases expect the connect to succeed.
            using (Bench bench = new Bench(DATASOURCETYPE.OS3XXCTD, culture))
            {
                // These are set before Connect, since the probe answers from these properties as
                // the commands come in.
                bench.Probe.SupportsProtocol06 = protocol06;
                bench.Probe.Codes = CtdCodes;
                bench.Probe.Names = CtdNames;
                bench.Probe.Coefficients = CtdCoefficients;
                bench.Probe.Raw = CtdRaw;

                Assert.Equal(ERROR.NO_ERROR, bench.Connect(DATASOURCETYPE.OS3XXCTD, "OS3xx CTD", "1"));
                // The probe's SN answer carries its default serial, 070-1234567.
                Assert.Equal("070-1234567", bench.Source.DataSourceId);
                Assert.Equal(CtdCodes, bench.Source.DataSourceInfo.ParaListSS);

                FieldData f = bench.NextData();
                // For raw 10.25: 0.5 + 20.5 + 1.050625 + 1.076890625 + 1.103812890625 =
                // 24.231328515625, and less 1.5 that gives 22.731328515625.
                Assert.Equal(Expected(0, 5) - CtdCoefficients[0][7], f.Pressure, 6);
                // Temperatures use all eight terms and conductivities five, as in
                // DataSourceDataConverterTests.
                Assert.Equal(Expected(1, 8), f.Temperature, 6);
                Assert.Equal(Expected(2, 5), f.Conductivity, 6);
                Assert.Equal(Expected(3, 8), f.TemperatureDouble, 6);
                Assert.Equal(Expected(4, 5), f.ConductivityDouble, 6);
                Assert.Equal(CtdRaw.Select(r => (double)r),
                    new[] { f.PressureRaw, f.TemperatureRaw, f.ConductivityRaw, f.TemperatureDoubleRaw, f.ConductivityDoubleRaw });

                // A frame with a wrong checksum is dropped and counted; later frames still arrive.
                DataSourceObject ctd = (DataSourceObject)bench.Source;
                uint failed = ctd.FailedRealTimeDataCount;
                // The probe XORs one frame's checksum with 0xFF and clears the flag itself.
                bench.Probe.SpoilNext = true;
                bench.WaitForCountAboveThenData(() => ctd.FailedRealTimeDataCount, failed);

                // Only commands received after this count are checked, so the connect's own
                // commands don't count.
                int sent = bench.Probe.Received.Length;
                bench.Disconnect();
                // Distinct keeps first-seen order, so this needs SO before any KP, lets either
                // repeat, and allows nothing else.
                Assert.Equal(new[] { "SO", "KP" }, bench.Probe.Received.Skip(sent).Distinct());
                Assert.False(bench.Source.DataSourceSerialPort.IsOpen);
            }
        }

        [Theory]
        [InlineData(DATASOURCETYPE.OS307OEMTEMP, "OS307 OEM Temp", new[] { 21.5f }, "")]
        [InlineData(DATASOURCETYPE.OS307OEMCOND, "OS307 OEM Cond", new[] { 48.25f }, "")]
        [InlineData(DATASOURCETYPE.OS307OEMTEMPPRESS, "OS307 OEM Temp Press", new[] { 21.5f, 103.75f }, "de-DE")]
        public void Os307StreamsItsRawValuesAndRefusesLinesWithTheWrongItemCount(DATASOURCETYPE type, string name, float[] raw, string culture)
        {
            using (Bench bench = new Bench(type, culture))
            {
                // ProbeStandIn ignores commands that don't start with #3, so Connect must be given
                // the same address.
                bench.Probe.Address = "3";
                bench.Probe.Serial = "OEM0042";
                bench.Probe.Raw = raw;

                Assert.Equal(ERROR.NO_ERROR, bench.Connect(type, name, "3"));
                Assert.Equal("OEM0042", bench.Source.DataSourceId);

                FieldData f = bench.NextData();
                // The temperature-pressure model's line carries temperature first and pressure
                // second, in Raw's order.
                double[] values = type == DATASOURCETYPE.OS307OEMTEMP ? new[] { f.TemperatureRaw }
                    : type == DATASOURCETYPE.OS307OEMCOND ? new[] { f.ConductivityRaw }
                    : new[] { f.TemperatureRaw, f.PressureRaw };
                Assert.Equal(raw.Select(r => (double)r), values);

                OS307DataSourceObject os307 = (OS307DataSourceObject)bench.Source;
                uint failed = os307.FailedRealTimeDataCount;
                // For OS307 the probe adds a "0" item, one more than the model's values.
                bench.Probe.SpoilNext = true;
                bench.WaitForCountAboveThenData(() => os307.FailedRealTimeDataCount, failed);

                // A line with the right items but a value that is no number gives no data.
                bench.Probe.Write("@3!" + string.Concat(raw.Select(r => " ---")) + "\r\n");
                // Only errors other than NO_ERROR reach DataErrors, so this waits for the bad
                // line's own error.
                ERROR error;
                Assert.True(bench.DataErrors.TryTake(out error, 5000), "no data error");
                Assert.Equal(ERROR.GETDATA_ERROR, error);

                bench.Disconnect();
                // The probe stops streaming on #3S, and Last shows it was the final command sent.
                Assert.Equal("#3S", bench.Probe.Received.Last());
                Assert.False(bench.Source.DataSourceSerialPort.IsOpen);
            }
        }
    }
}
