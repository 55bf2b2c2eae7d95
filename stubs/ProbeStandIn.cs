/*
 * Stand-in for the bench's probe, a device that can't be had here: an OS3xx CTD probe or an OS307
 * OEM sensor on the device end of a pseudo-terminal pair made by socat. It answers what the
 * program sends the way the program's checks expect, computing every answer and frame from what it
 * is set up with (model, address, serial, parameter codes, coefficients and raw readings), and
 * ignores what it doesn't know.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using OceanSevenCalibration.DataSourceObjectModel;

namespace OceanSevenCalibration.Stubs
{
    public class ProbeStandIn : IDisposable
    {
        private const byte CTRLT = 0x14;
        private static readonly CultureInfo InvC = CultureInfo.InvariantCulture;

        private readonly SerialPort _port;
        private readonly Thread _commandThread;
        private readonly List<string> _received = new List<string>();
        private volatile bool _running = true;
        private volatile bool _streaming = false;
        private Thread _streamThread;
        private string _protocol = "03";

        public DATASOURCETYPE Model { get; set; }
        public string Address { get; set; } = "1";
        // CTD: serial number; OS307: the id its info answer ends with.
        public string Serial { get; set; } = "070-1234567";
        public bool SupportsProtocol06 { get; set; } = true;
        // CTD: parameter codes in SS order, with the coefficients of each.
        public string[] Codes { get; set; } = new string[0];
        public double[][] Coefficients { get; set; } = new double[0][];
        // CTD: the long name of each code, sent with its coefficients.
        public string[] Names { get; set; } = new string[0];
        // CTD: one raw reading per code; OS307: the values each stream line carries.
        public float[] Raw { get; set; } = new float[0];
        // Spoils the next frame's checksum (CTD) or item count (OS307).
        public bool SpoilNext { get; set; }
        public int StreamIntervalMs { get; set; } = 30;

        public ProbeStandIn(DATASOURCETYPE model, string deviceEnd)
        {
            Model = model;
            _port = new SerialPort(deviceEnd, 9600, Parity.None, 8, StopBits.One);
            _port.Handshake = Handshake.None;
            _port.ReadTimeout = 100;
            _port.Open();
            _commandThread = new Thread(ReadCommands) { IsBackground = true, Name = "Probe stand-in" };
            _commandThread.Start();
        }

        /// <summary>
        /// The commands received so far, in order; Ctrl-T is listed as "^T".
        /// </summary>
        public string[] Received
        {
            get { lock (_received) return _received.ToArray(); }
        }

        private bool IsCtd
        {
            get { return Model == DATASOURCETYPE.OS3XXCTD; }
        }

        private void ReadCommands()
        {
            StringBuilder line = new StringBuilder();
            byte[] buffer = new byte[256];
            while (_running)
            {
                int count;
                try { count = _port.Read(buffer, 0, buffer.Length); }
                catch (TimeoutException) { continue; }
                catch (Exception) { if (_running) continue; break; }

                for (int i = 0; i < count; i++)
                {
                    char c = (char)buffer[i];
                    if (IsCtd && buffer[i] == CTRLT)
                    {
                        Record("^T");
                        Answer("ER 000");
                    }
                    else if (c == '\n' || c == '\r')
                    {
                        string command = line.ToString().Trim();
                        line.Clear();
                        if (command.Length == 0)
                            continue;
                        Record(command);
                        if (IsCtd) AnswerCtd(command); else AnswerOs307(command);
                    }
                    else
                        line.Append(c);
                }
            }
        }

        private void Record(string command)
        {
            lock (_received) _received.Add(command);
        }

        private void AnswerCtd(string command)
        {
            string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "SO":
                    StopStream();
                    Answer("ER 000");
                    break;
                case "KP":
                case "TS":
                    Answer("ER 000");
                    break;
                case "DF":
                    if (words.Length < 2 || (words[1] != "03" && words[1] != "06"))
                        break;
                    if (words[1] == "06" && !SupportsProtocol06)
                    {
                        Answer("ER 001");
                        break;
                    }
                    _protocol = words[1];
                    Answer("DF " + _protocol);
                    break;
                case "SN":
                    Answer("SN " + Serial);
                    break;
                case "VN":
                    Answer("VN OS3XX V:01_234");
                    break;
                case "RB":
                    Answer("RB 12.4");
                    break;
                case "RT":
                    Answer("RT 0 0 10 10");
                    break;
                case "SS":
                    Answer("SS " + string.Join(" ", Codes));
                    break;
                case "CA":
                    int index = words.Length > 1 ? Array.IndexOf(Codes, words[1]) : -1;
                    if (index >= 0)
                        Answer(CalibrationAnswer(index));
                    break;
                case "OL":
                    StartStream();
                    break;
            }
        }

        private string CalibrationAnswer(int index)
        {
            string code = Codes[index];
            string name = Names[index];
            string coefficients = string.Join(" ", Coefficients[index].Select(c => c.ToString("R", InvC)));
            if (_protocol == "06")
                return "CA " + code + " " + name + " " + Coefficients[index].Length.ToString(InvC) + " 2026-01-15 " + coefficients;
            return "CA " + code + " " + coefficients + " " + name;
        }

        private void AnswerOs307(string command)
        {
            if (command.Length < 3 || command[0] != '#' || command.Substring(1, Address.Length) != Address)
                return;
            string prefix = "@" + Address + "!";
            switch (command[1 + Address.Length])
            {
                case 'S':
                    StopStream();
                    Write(prefix + " 000\r");
                    break;
                case 'V':
                    Write(prefix + " 000\r");
                    break;
                case 'I':
                    Write(prefix + " OS307 OEM 1.0 " + Serial + "\r");
                    break;
                case 'R':
                    Write(prefix + " 000\r");
                    StartStream();
                    break;
            }
        }

        private void StartStream()
        {
            if (_streaming)
                return;
            _streaming = true;
            _streamThread = new Thread(Stream) { IsBackground = true, Name = "Probe stand-in stream" };
            _streamThread.Start();
        }

        private void StopStream()
        {
            lock (_port) _streaming = false;
        }

        private void Stream()
        {
            byte sync = 0xF0;
            while (_streaming && _running)
            {
                lock (_port)
                {
                    if (!_streaming)
                        break;
                    bool spoil = SpoilNext;
                    SpoilNext = false;
                    if (IsCtd)
                    {
                        byte[] frame = Frame(sync, spoil);
                        _port.Write(frame, 0, frame.Length);
                        sync ^= 0xFF;
                    }
                    else
                        Write(StreamLine(spoil));
                }
                Thread.Sleep(StreamIntervalMs);
            }
        }

        // Sync byte, each reading as a little-endian float in SS order, then the XOR of all before.
        private byte[] Frame(byte sync, bool spoil)
        {
            List<byte> frame = new List<byte> { sync };
            foreach (float reading in Raw)
            {
                byte[] bytes = BitConverter.GetBytes(reading);
                if (!BitConverter.IsLittleEndian)
                    Array.Reverse(bytes);
                frame.AddRange(bytes);
            }
            byte checksum = 0;
            foreach (byte b in frame)
                checksum ^= b;
            frame.Add(spoil ? (byte)(checksum ^ 0xFF) : checksum);
            return frame.ToArray();
        }

        private string StreamLine(bool spoil)
        {
            IEnumerable<string> items = Raw.Select(r => r.ToString("R", InvC));
            if (spoil)
                items = items.Concat(new[] { "0" });
            return "@" + Address + "! " + string.Join(" ", items) + "\r\n";
        }

        private void Answer(string line)
        {
            Write(line + "\r\n");
        }

        // Also sends a line of the test's own, between two stream lines.
        public void Write(string text)
        {
            lock (_port) _port.Write(text);
        }

        public void Dispose()
        {
            _streaming = false;
            _running = false;
            _commandThread.Join(1000);
            if (_streamThread != null)
                _streamThread.Join(1000);
            _port.Close();
        }
    }
}
