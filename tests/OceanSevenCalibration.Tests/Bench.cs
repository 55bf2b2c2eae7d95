/*
 * Links the program to a ProbeStandIn through a socat pseudo-terminal pair in a fresh temp folder,
 * and turns the DataService's notifications into blocking queues that tests wait on with timeouts.
 * The constructor starts socat, waits for both links, opens the probe on the device end and
 * subscribes. Tests then set the probe's properties, call Connect, which builds a source on the
 * program end, and read data with NextData or WaitForCountAboveThenData before calling Disconnect.
 * Dispose unsubscribes, clears the default thread culture, closes the probe, stops socat and
 * deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Threading;
using OceanSevenCalibration.DataService;
using OceanSevenCalibration.DataSourceObjectModel;
using OceanSevenCalibration.Errors;
using OceanSevenCalibration.Stubs;
using Xunit;

namespace OceanSevenCalibration.Tests
{
    /// <summary>
    /// The program's serial link to the probe stand-in: a pseudo-terminal pair made by socat, the
    /// DataService wired as ViewModelMain wires it, and the events its DataServiceNotify raises.
    /// </summary>
    internal sealed class Bench : IDisposable
    {
        /// <summary>
        /// A new GUID per bench keeps the link paths of two benches apart; Dispose deletes the
        /// folder with everything in it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "OceanSevenCalibration-" + Guid.NewGuid().ToString("N"));
        private readonly Process _socat;
        /// <summary>
        /// Connect blocks on this queue, so it waits until OnConnect has been raised, whatever
        /// thread raises it.
        /// </summary>
        private readonly BlockingCollection<ERROR> _connects = new BlockingCollection<ERROR>();
        /// <summary>
        /// OnDisconnect sets this and nothing resets it, so a second Disconnect on the same bench
        /// would pass at once.
        /// </summary>
        private readonly ManualResetEventSlim _disconnected = new ManualResetEventSlim();

        public readonly ProbeStandIn Probe;
        public readonly DataService.DataService Service = new DataService.DataService();
        public readonly BlockingCollection<FieldData> Data = new BlockingCollection<FieldData>();
        public readonly BlockingCollection<ERROR> DataErrors = new BlockingCollection<ERROR>();
        public DataSourceBase Source;

        /// <param name="culture">The culture of the threads the program starts; empty is invariant.</param>
        public Bench(DATASOURCETYPE model, string culture)
        {
            AppParameterTable.Fill();
            // DefaultThreadCurrentCulture applies only to threads started afterwards, so it is set
            // first; "" gives the invariant culture and "de-DE" one with a decimal comma.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(culture);
            Directory.CreateDirectory(_folder);
            string programEnd = Path.Combine(_folder, "program");
            string deviceEnd = Path.Combine(_folder, "device");
            // Each link= names a symlink to one pseudo-terminal; raw and echo=0 pass bytes
            // unchanged and keep what one end writes from coming back to it.
            ProcessStartInfo info = new ProcessStartInfo("socat",
                "-d -d pty,raw,echo=0,link=" + programEnd + " pty,raw,echo=0,link=" + deviceEnd);
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            _socat = Process.Start(info);
            // The redirected error stream, where -d -d sends socat's log, is read in the
            // background so a full pipe can't stall socat.
            _socat.BeginErrorReadLine();
            Stopwatch watch = Stopwatch.StartNew();
            // Polls every 20 ms for up to 5 s; if the links never appear the loop just ends, and
            // the failure shows when ProbeStandIn opens the missing device end.
            while (!(File.Exists(programEnd) && File.Exists(deviceEnd)) && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);
            ProgramEnd = programEnd;
            Probe = new ProbeStandIn(model, deviceEnd);

            DataServiceNotify notify = new DataServiceNotify();
            // The handlers only queue what they get, and the assertions run on the test thread.
            notify.OnConnectEvent += (dataSource, error) => _connects.Add(error);
            notify.OnDisconnectEvent += dataSource => _disconnected.Set();
            // One event can feed both queues: a FieldData goes to Data and any error other than
            // NO_ERROR goes to DataErrors, so a data error needs no FieldData.
            notify.OnChangeOfSourceDataEvent += (dataSource, sourceData, error) =>
            {
                if (sourceData is FieldData fieldData)
                    Data.Add(fieldData);
                if (error != ERROR.NO_ERROR)
                    DataErrors.Add(error);
            };
            Service.Subscribe(notify);
        }

        public string ProgramEnd { get; }

        /// <summary>
        /// Builds the source as ViewModelMain.ConnectDataSourceCommand does, without DtrEnable and
        /// RtsEnable, which a pseudo-terminal refuses, and connects it; returns the connect's error.
        /// </summary>
        public ERROR Connect(DATASOURCETYPE type, string name, string address)
        {
            // OS3XXCTD gets a DataSourceObject and every other type an OS307DataSourceObject,
            // matching the casts in ProbeConnectionTests.
            Source = type == DATASOURCETYPE.OS3XXCTD ? (DataSourceBase)new DataSourceObject(type) : new OS307DataSourceObject(type);
            Source.DataSourceAddress = address;
            Source.DataSourceName = name;
            Source.DataSourceDescription = name;
            // The port uses the same 9600 8N1 settings that ProbeStandIn opens the device end
            // with.
            Source.DataSourceSerialPort = new SerialPort(ProgramEnd, 9600, Parity.None, 8, StopBits.One);
            Source.DataSourceSerialPort.Handshake = Handshake.None;
            Service.Connect(Source);

            ERROR error;
            // The 40 s limit leaves room for the 10 s wake-up wait that ProbeConnectionTests
            // mentions; a missing event fails the test here instead of returning an error.
            Assert.True(_connects.TryTake(out error, 40000), "no OnConnect");
            return error;
        }

        public FieldData NextData()
        {
            FieldData fieldData;
            Assert.True(Data.TryTake(out fieldData, 5000), "no data");
            return fieldData;
        }

        /// <summary>
        /// Waits until the count reads more than before, then for data that arrives after it.
        /// </summary>
        public void WaitForCountAboveThenData(Func<uint> count, uint before)
        {
            // Polls every 10 ms for up to 5 s, then asserts, so a count that never rises fails
            // with "not counted".
            Stopwatch watch = Stopwatch.StartNew();
            while (count() <= before && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(10);
            Assert.True(count() > before, "not counted");
            // Dropping what is already queued makes NextData wait for data queued after the count
            // rose, which shows that frames still decode after the bad one.
            while (Data.TryTake(out _)) { }
            NextData();
        }

        public void Disconnect()
        {
            Service.Disconnect();
            Assert.True(_disconnected.Wait(20000), "no OnDisconnect");
        }

        public void Dispose()
        {
            // Unsubscribing first stops events from landing in the queues during teardown; the
            // culture goes back to null so later tests start threads with the system culture.
            Service.Unsubscribe();
            CultureInfo.DefaultThreadCurrentCulture = null;
            Probe.Dispose();
            _socat.Kill();
            _socat.WaitForExit();
            Directory.Delete(_folder, true);
        }
    }
}
