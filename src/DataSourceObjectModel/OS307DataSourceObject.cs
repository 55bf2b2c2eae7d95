/*
 * Talks to one serial-attached probe over a line-based text protocol. Commands go out as "#", the
 * address, a command letter, an optional parameter and CR. Replies come back as space-separated
 * words whose first word carries "@", the address and "!". ConnectToDevice opens the port, then in
 * a fixed order quiets the probe (GetAttention), reads its identity (GetProbeInfo), starts the
 * data stream and launches the read thread; each command goes through ManageProbeCommand, which
 * sends, reads up to CR and checks the reply in a retry loop. DeviceReadThread then reads streamed
 * lines, checks them with VerifyData, parses them with ExtractingData and passes the result to the
 * subscribed notifier. CloseAllWorkerThreads stops that thread before sending its own command,
 * because both paths read the same port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Diagnostics;
using System.Threading;

using OceanSevenCalibration.Errors;

namespace OceanSevenCalibration.DataSourceObjectModel
{
    /// <summary>
    /// Specializes DataSourceBase for this probe; the serial port, address, timeouts, retry limits
    /// and the KillThread flag are not declared here, while the command and response framing and
    /// the two frame counters are.
    /// </summary>
    public class OS307DataSourceObject : DataSourceBase
    {
        //--------------------------------------------------------
        // OS307DataSourceObject::Private
        //-------------------------------------------------------- 
        // Protocol format
        // Command String
        private const string COMMAND_STARTING_DELIMITER = "#";
        // Response string
        private const string RESPONSE_STARTING_DELIMITER = "@";
        //Ending delimiter for both command and response
        private const string ENDING_DELIMITER = "\r";
        //command response acknowledgement
        private const string COMMAND_ACKNOWLEDGED = "!";

        //command string
        private string[] aCommandStr = { "", "I", "R", "S", "V", ""};

        // RESPONSE_HEADER_SIZE: defines starting delimiter char count (1) + data source address char count (1) + the command acknowledgement char count (1)
        private static readonly int RESPONSE_HEADER_SIZE = RESPONSE_STARTING_DELIMITER.Length + "1".Length + COMMAND_ACKNOWLEDGED.Length;

        // raw real time data received count
        private uint _rawRealTimeDataCount = 0;
        // the failed verified real time data count
        private uint _failedRealTimeDataCount = 0;

        //-------------------------
        // PUBLIC METHODS
        //-------------------------

        // public property 
        public uint RawRealTimeDataCount
        {
            // Incremented once for every line DeviceReadThread reads, whether or not it passes
            // verification, and reset to zero each time that thread starts.
            get { return _rawRealTimeDataCount; }
            // Lets callers reset or preset the count between sessions.
            set { _rawRealTimeDataCount = value; }

        }
        // public property 
        public uint FailedRealTimeDataCount
        {
            // Incremented when VerifyData rejects a streamed line; unlike the raw count, the read
            // thread does not reset it, so it accumulates across reconnects unless cleared through
            // this setter.
            get { return _failedRealTimeDataCount; }
            set { _failedRealTimeDataCount = value; }

        }
        // constructor
        public OS307DataSourceObject(DATASOURCETYPE type)
            : base(type)
        { }


        //-----------------------
        //-----------------------
        // ConnectToDevice
        //-----------------------
        //-----------------------
        public override bool ConnectToDevice()
        {
            // Stays false unless the start-data-stream command succeeds; every earlier failure
            // throws into the catch below.
            bool ret = false;
            try
            {
                // Opened only when closed, so a reconnect on an already open port reuses it; this
                // method sets no port name or baud rate, only the two timeouts.
                if (!DataSourceSerialPort.IsOpen)
                {
                    DataSourceSerialPort.Open();
                }

                // assigning device reading attributes
                DataSourceSerialPort.ReadTimeout = MAXANSWERTIME;
                // These timeouts make the blocking Read in GetResult and ReadLine in the read
                // thread throw TimeoutException instead of waiting forever; that exception is what
                // turns a silent probe into a retry or a port reopen.
                DataSourceSerialPort.WriteTimeout = MAXWRITECHARTIME;

                // getting source id for data source
                if (GetAttention())
                {
                    // geting probe info for data source
                    if (GetProbeInfo())
                    {
                        // starting probe data stream from data source
                        ret = ManageProbeCommand(eCOMMAND.StartDataStream, "0");
                        // StartDataStream with "0" goes out as "#" + address + "R0" + CR. The read
                        // thread starts only after this acknowledgement, so it never competes with
                        // ManageProbeCommand for a reply.
                        if (!ret)
                        {
                            throw new Exception("[ConnectToDevice] - ManageProbeCommand (StartDataStream) failed for data source ID: " + DataSourceId + "!");
                        }

                        // starting data source read thread
                        StartReadThread();
                    }
                    else
                    {
                        throw new Exception("[ConnectToDevice] - GetProbeInfo failed for data source!");
                    }
                }
                else
                {
                    throw new Exception("[ConnectToDevice] - GetAttention failed for data source!");
                }


            }
            catch (Exception e)
            {
                // Any step failing lands here. Closing the port undoes the Open above, so a later
                // call starts from a closed port; a DataSourceId already set by a successful info
                // step is kept.
                ret = false;
                // release resources on failure
                if (DataSourceSerialPort.IsOpen)
                {
                    DataSourceSerialPort.Close();
                }

                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error,"[ConnectToDevice] - Exception: ", e);
            }

            return ret;
        }

        //-----------------------
        //-----------------------
        // DeviceReadThread
        //-----------------------
        //-----------------------
        protected override void DeviceReadThread()
        {
            string rnIn = string.Empty;

            OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Information, "[DeviceReadThread]: ID " + DataSourceId + " - Started!");

            // Reset here so the raw count covers only the current streaming session.
            _rawRealTimeDataCount = 0;

            // KillThread is set by CloseAllWorkerThreads and is checked only between passes, so a
            // pass blocked in ReadLine has to finish or time out first; the closer therefore joins
            // with a timeout and then aborts.
            while (!KillThread)
            {
                try
                {
                    // Reopens the port that the catch below closed after an error. If Open itself
                    // throws, the same catch runs again, and the loop keeps trying until
                    // KillThread is set.
                    if (!DataSourceSerialPort.IsOpen)
                        DataSourceSerialPort.Open();

                    // Reads only when more than RESPONSE_HEADER_SIZE bytes (3: "@", a
                    // one-character address and "!") are buffered, so ReadLine is not entered for
                    // a bare header. ReadLine still blocks until the port's NewLine arrives or
                    // ReadTimeout expires.
                    if (DataSourceSerialPort.BytesToRead > RESPONSE_HEADER_SIZE)
                    {
                        // read RN frame
                        rnIn = DataSourceSerialPort.ReadLine();
                        // Counted before verification, so within one session raw minus the
                        // failures added in that session gives the lines that passed VerifyData.
                        _rawRealTimeDataCount++;
                        // verify data
                        if (VerifyData(rnIn, DataSourceType))
                        {
                            // get the data 
                            FieldData fieldData;
                            // A verified line can still fail to parse, for example a non-numeric
                            // value. The notifier then receives null with GETDATA_ERROR instead of
                            // the line being skipped.
                            ERROR error = ERROR.NO_ERROR;
                            fieldData = ExtractingData(rnIn);
                            if (fieldData == null)
                            {
                                error = ERROR.GETDATA_ERROR;
                            }

                            // notify subscribed clients (if any) that there is new data available
                            if (_dataSourceNotify != null)
                                _dataSourceNotify.OnChangeOfSourceData(this, fieldData, error);
                        }
                        else
                        {
                            // Covers both a wrong word count and a missing header; only the count
                            // case also gets its own log entry inside VerifyData.
                            _failedRealTimeDataCount++;
                            OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[DeviceReadThread]: ID " + DataSourceId + " - Verify data error!");
                        }
                    }
                    else
                        Thread.Sleep(10); // minimize thread switching overhead
                }

                catch (Exception e)
                {
                    // A ReadLine timeout also lands here, so a frame whose line ending never
                    // arrives leads to a close and reopen instead of a stuck thread.
                    OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[DeviceReadThread]: ID " + DataSourceId, e);
                    Debug.WriteLine("[DeviceReadThread]: exception ");
                    // close the serial port; it is reopened on the next pass
                    DataSourceSerialPort.Close();
                }
            }

            OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Information, "[DeviceReadThread]: ID " + DataSourceId + " - Terminated!");

            return;
        }

        //-----------------------
        //-----------------------
        // CloseAllWorkerThreads
        //-----------------------
        //-----------------------
        protected override void CloseAllWorkerThreads()
        {
            try
            {
                // Setting KillThread first makes DeviceReadThread leave its loop. The thread must
                // be gone before ManageProbeCommand below runs, or its ReadLine could consume the
                // stop acknowledgement that GetResult is waiting for.
                KillThread = true;

                // wait until ReadThread exits
                //
                if (ReadThread != null)
                {
                    // Join waits up to WAKEUPDELAY milliseconds, since the thread may be blocked
                    // in ReadLine until ReadTimeout; after that Thread.Abort raises
                    // ThreadAbortException inside the read loop.
                    if (!ReadThread.Join(WAKEUPDELAY))
                        ReadThread.Abort();
                    ReadThread = null;
                }


                if (DataSourceSerialPort.IsOpen)
                {
                    // Stop goes through ManageProbeCommand, so it is retried and counts as
                    // successful only when the reply's second word is "000". A failure is only
                    // logged, because the port is closed regardless in finally.
                    if (!ManageProbeCommand(eCOMMAND.StopDataStream, ""))
                    {
                        OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[CloseAllWorkerThreads] - Command Stop Data Stream failed for data source: " + DataSourceId);
                    }
                    
                    // The data source may continue to sent data even after <Stop Data Stream> command. So wait to clear in and out buffer

                    Thread.Sleep(100);

                    // Clear input and output buffers
                    DataSourceSerialPort.DiscardInBuffer();         // Discards data from the serial driver's receive buffer
                    DataSourceSerialPort.DiscardOutBuffer();         // Discards data from the serial driver's transmit buffer

                }
            }
            
            catch (Exception e)
            {
                // Errors are logged and not rethrown; callers learn nothing beyond the status set
                // in finally.
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[CloseAllWorkerThreads]",e);
            }
            finally
            {
                // always close serial port
                if (DataSourceSerialPort.IsOpen)
                {
                    DataSourceSerialPort.Close();
                }
                // Set to DISCONNECTED whether or not the join, the stop command or the buffer
                // discards succeeded.
                DataSourceStatus = DATASOURCESTATUS.DISCONNECTED;
            }
        }

        #region Extract Data

        //------------------
        //------------------
        // ExtractingData
        //------------------
        //------------------
        private FieldData ExtractingData(string data)
        {
            // Returns null for an empty line, a missing header or a parse error. It returns a
            // FieldData with no raw values set when neither the word count nor DataSourceType
            // matches a branch below.
            FieldData fieldData = null;

            try
            {
                char[] delimiterChars = { ' ' };
                // Splitting on spaces with RemoveEmptyEntries tolerates runs of spaces; for
                // example, "@1!  12.5  1013.2" with address "1" gives ["@1!", "12.5", "1013.2"].
                string[] outStr = data.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);

                if (outStr.Length > 0)
                {
                   // make sure data source sends an ack to input command
                    if (outStr[0].IndexOf(RESPONSE_STARTING_DELIMITER + DataSourceAddress + COMMAND_ACKNOWLEDGED) != -1)
                    {
                        fieldData = new FieldData();
                        // For the temperature/pressure type, word 1 is the temperature and word 2
                        // the pressure; the example above gives TemperatureRaw 12.5 and
                        // PressureRaw 1013.2.
                        if ((outStr.Length >= 3) && (DataSourceType == DATASOURCETYPE.OS307OEMTEMPPRESS))   // OEM Temperature Pressure
                        {
                            // Converted with the InvC format provider. A value that does not parse
                            // throws, and the catch logs it and returns null.
                            fieldData.TemperatureRaw = Convert.ToDouble(outStr[1], InvC);
                            fieldData.PressureRaw = Convert.ToDouble(outStr[2], InvC);
                        }
                        else   // OEM Temperature OEM Conductivity
                        {
                            // Single-value types use only word 1. Any other DataSourceType, or too
                            // few words, leaves the FieldData empty but non-null.
                            if ((outStr.Length >= 2) && (DataSourceType == DATASOURCETYPE.OS307OEMTEMP))
                            {
                                fieldData.TemperatureRaw = Convert.ToDouble(outStr[1], InvC);
                            }
                            else
                                if ((outStr.Length >= 2) && (DataSourceType == DATASOURCETYPE.OS307OEMCOND))
                                {
                                    fieldData.ConductivityRaw = Convert.ToDouble(outStr[1], InvC);
                                }
                        }
                    }
                    else
                    {
                        // something wrong with the data that is read
                        fieldData = null;
                    }
                }
                else
                {
                    // something wrong with the data that is read
                    fieldData = null;
                }
            }
            catch (Exception e)
            {
                fieldData = null;
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[ExtractingData] - Exception", e);
            }

            return fieldData;
        }


        //-------------------------
        //-------------------------
        // VerifyData
        //-------------------------
        //--------------------------
        public bool VerifyData(string inputData, DATASOURCETYPE sourceType)
        {
            string word = string.Empty;

            try
            {
                // The expected word count depends on the type: exactly 3 for temperature/pressure
                // and exactly 2 otherwise. So "@1! 12.5" passes for a single-value type but fails
                // for the temperature/pressure type.
                if (sourceType == DATASOURCETYPE.OS307OEMTEMPPRESS)
                {
                    if (WordNumber(inputData) != 3)
                    {
                        // Since OEM Temperature pressure data source sends 3 items data verify the number of items
                        OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[VerifyData]: ID " + DataSourceId + " - invalid number of data items!");
                        return false;
                    }
                }
                else 
                {
                    if (WordNumber(inputData) != 2)
                    {
                        // Other data sources except OEM Temperature pressure data source sends 2 items data verify the number of items
                        OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[VerifyData]: ID " + DataSourceId + " - invalid number of data items!");
                        return false;
                    }
                    
                }


                // get data source ID / address
                word = ExtractWord(inputData, 1);

                // verify data source ID
                if (word.IndexOf(RESPONSE_STARTING_DELIMITER + DataSourceAddress + COMMAND_ACKNOWLEDGED) != -1)
                {
                    // The header test uses IndexOf, so it passes when "@" + address + "!" appears
                    // anywhere in the first word, not only at its start.
                    return true;
                }
                else
                {
                    // A header mismatch is not logged here, unlike a wrong word count;
                    // DeviceReadThread logs both as a verify error.
                    return false;
                }

            }
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[VerifyData] - Exception ", e);
                return false;
            }
        }

        //-------------------------
        //-------------------------
        // GetAttention
        //-------------------------
        //-------------------------
        private bool GetAttention()
        {
            // Up to MAXGETATTENTIONRETRY outer tries. Each try is a ManageProbeCommand with its
            // own REPEATCOMMANDRETRY tries, so up to the product of the two non-verbose commands
            // can be sent before this gives up.
            int retryCount = 0;
            bool retStatus = false;

            try
            {
                // Send a stop data stream request first to the probe.  This should allow for
                // recovery if the software restarts without shutting down the
                // probe.
                SendProbeCommand(eCOMMAND.StopDataStream, "");

                do
                {
                    retryCount++;
                    try
                    {
                        // NonVerbose with "0" goes out as "#" + address + "V0" + CR and succeeds
                        // only on a "000" reply. Any reply to the stop sent above is dropped,
                        // because SendProbeCommand empties the input buffer before writing.
                        retStatus = ManageProbeCommand(eCOMMAND.NonVerbose, "0");
                    }
                    catch (Exception)
                    {
                        // This inner catch keeps an exception on one try from ending the retry
                        // loop.
                        retStatus = false;
                    }
                    if (!retStatus)
                    {
                        // Pauses MAXANSWERTIME only after a failed try; a success leaves the loop
                        // at once.
                        Thread.Sleep(MAXANSWERTIME);
                    }

                }
                while (!retStatus && retryCount < MAXGETATTENTIONRETRY);

                return retStatus;

            }

            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[GetAttention] - Exception", e);
                return false;
            }
        }



        #endregion

        #region ProbeCommand

        //-------------------------
        //-------------------------
        // ManageProbeCommand
        //-------------------------
        //-------------------------
        private bool ManageProbeCommand(eCOMMAND cmd, string para)
        {
            //send commands to probe, receive response and status
            bool ret = false;
            string resStr;
            // Counts failed tries only, and the loop breaks on the first passing reply. If
            // REPEATCOMMANDRETRY were 3, the command would be sent at most three times.
            int retryCount = 0;

            try
            {
                do
                {
                    if (SendProbeCommand(cmd, para))
                    {
                        // GetResult blocks until CR or ReadTimeout. A timeout makes it return
                        // false, which counts as a failed try just like a rejected reply.
                        if (GetResult(out resStr))
                        {
                            ret = CheckResult(cmd, resStr, para);
                        }
                    }

                    if (!ret)
                        retryCount++;
                    else
                        break;
                }
                while (retryCount < REPEATCOMMANDRETRY);		//repeat 3 times if not pass

                return ret;
            }
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[ManageProbeCommand] - Exception", e);
                return false;
            }
        }

        //-------------------------
        //-------------------------
        // SendProbeCommand
        //-------------------------
        //-------------------------
        private bool SendProbeCommand(eCOMMAND cmd, string para)
        {
            //send commands to the probe, add starting delimiter "#", ending delimiter <CR>, parameter (if any).

            try
            {
                // Returns false without writing when the port is null or closed;
                // ManageProbeCommand treats that like a failed reply and retries.
                if ( (DataSourceSerialPort != null) && (DataSourceSerialPort.IsOpen) )
                {
                    // clear read buffer in case there were leftover data to insure reading serial data as per the command acknowledgement
                    DataSourceSerialPort.DiscardInBuffer();		//Discards data from the serial driver's receive buffer.

                    // aCommandStr is indexed by the eCOMMAND value, so the array and the enum must
                    // stay in the same order. For example, Info (1) maps to "I", giving "#1I" + CR
                    // for address "1" with an empty parameter.
                    string cmdStr = COMMAND_STARTING_DELIMITER + DataSourceAddress + aCommandStr[(int) cmd];
                    if (para.Length > 0)						
                    {
                        cmdStr += para;						
                    }

                    cmdStr += ENDING_DELIMITER;

                    // Bounded by WriteTimeout; a timeout throws, is logged below and counts as a
                    // failed send.
                    DataSourceSerialPort.Write(cmdStr);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                    OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[SendProbeCommand] - Exception", e);
                    return false;
            }
        }

        //-------------------------
        //-------------------------
        // GetResult
        //-------------------------
        //-------------------------
        private bool GetResult(out string resString)
        {
            resString = string.Empty;

            try
            {
                if ((DataSourceSerialPort != null) && (DataSourceSerialPort.IsOpen))
                {
                    // Reads one byte at a time so reading stops exactly at the CR ending the
                    // reply, leaving any later bytes in the port buffer.
                    byte[] data = new byte[1];
                    
                    while (true)
                    {
                        // Blocks until a byte arrives or ReadTimeout expires. On timeout the
                        // exception is caught below, and any partial reply is discarded and
                        // replaced by an empty string.
                        DataSourceSerialPort.Read(data,0, 1);

                        // 0x0d is the CR of ENDING_DELIMITER and is not kept, so "@1! 000" + CR
                        // yields "@1! 000". Each other byte is decoded as ASCII, where bytes above
                        // 0x7F become "?".
                        if (data[0] == 0x0d)
                            break;
                        else
                            resString += System.Text.Encoding.ASCII.GetString(data, 0, 1);
                    }
                    
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[GetResult] - Exception ", e);
                resString = string.Empty;
                return false;
            }
        }

        //-------------------------
        //-------------------------
        // CheckResult
        //-------------------------
        //-------------------------
        private bool CheckResult(eCOMMAND cmd, string resStr, string paraId)
        {
            bool ret = false;

            try
            {

                // None and eCOMMAND_LENGTH have no case and leave ret false, so ManageProbeCommand
                // would retry them until its limit and fail.
                switch (cmd)
                {
                    case eCOMMAND.Info:
                        ret = CheckINFO(resStr);
                        break;

                    case eCOMMAND.StartDataStream:
                        ret = CheckSTART(resStr);
                        break;

                    case eCOMMAND.StopDataStream:
                        ret = CheckSTOP(resStr);
                        break;

                    case eCOMMAND.NonVerbose:
                        ret = CheckNONVERBOSE(resStr);
                        break;
                }
                return ret;
            }
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[CheckResult] - Exception ", e);
                return false;
            }
        }

        //-------------------------
        //-------------------------
        // CheckINFO
        //-------------------------
        //-------------------------
        private bool CheckINFO(string resStr)
        {
            string word = string.Empty;
            string word5 = string.Empty;

            try
            {
                // The info reply needs at least five words. Word 1 must carry the header, and word
                // 5 becomes DataSourceId: a five-word reply ending in "1234" sets DataSourceId to
                // "1234" and DataSourceName to DataSourceDescription + " 1234".
                if (WordNumber(resStr) >= 5)
                {
                    // get data source ID / address
                    word = ExtractWord(resStr, 1);
                    word5 = ExtractWord(resStr, 5);

                    // verify data source ID
                    if (word.IndexOf(RESPONSE_STARTING_DELIMITER + DataSourceAddress + COMMAND_ACKNOWLEDGED) != -1)
                    {
                        // assign data source ID
                        DataSourceId = word5;
                        // assign 
                        DataSourceName = DataSourceDescription + " " + DataSourceId;
                        
                        // return success
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[CheckINFO] - Exception ", e);
                return false;
            }
        }

        //-------------------------
        //-------------------------
        // CheckSTART
        //-------------------------
        //-------------------------
        private bool CheckSTART(string resStr)
        {
            string word = string.Empty;

            try
            {
                // Needs at least two words and the header but, unlike the stop and non-verbose
                // checks, does not look at the second word's value.
                if (WordNumber(resStr) > 1)
                {
                    // get data source ID / address
                    word = ExtractWord(resStr, 1);
                    // verify data source ID
                    if (word.IndexOf(RESPONSE_STARTING_DELIMITER + DataSourceAddress + COMMAND_ACKNOWLEDGED) != -1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[CheckINFO] - Exception ", e);
                return false;
            }
            
        }
        //-------------------------
        //-------------------------
        // CheckSTOP
        //-------------------------
        //-------------------------
        private bool CheckSTOP(string resStr)
        {
            string word = string.Empty;
            string word2 = string.Empty;

            try
            {
                if (WordNumber(resStr) >= 2)
                {
                    // get data source ID / address
                    word = ExtractWord(resStr, 1);
                    word2 = ExtractWord(resStr, 2);
                    // verify data source ID
                    if (word.IndexOf(RESPONSE_STARTING_DELIMITER + DataSourceAddress + COMMAND_ACKNOWLEDGED) != -1)
                    {
                        // Only an exact "000" second word counts as success; "@1! 000" passes and
                        // "@1! 001" fails.
                        if (word2 == "000")
                            return true;
                        else
                            return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[CheckSTOP] - Exception ", e);
                return false;
            }
        }
        //-------------------------
        //-------------------------
        // CheckNONVERBOSE
        //-------------------------
        //-------------------------
        private bool CheckNONVERBOSE(string resStr)
        {
            string word = string.Empty;
            string word2 = string.Empty;

            try
            {
                // Same rule as CheckSTOP: at least two words, the header in word 1, and word 2
                // exactly "000".
                if (WordNumber(resStr) >= 2)
                {
                    // get data source ID / address
                    word = ExtractWord(resStr, 1);
                    word2 = ExtractWord(resStr, 2);
                    // verify data source ID
                    if (word.IndexOf(RESPONSE_STARTING_DELIMITER + DataSourceAddress + COMMAND_ACKNOWLEDGED) != -1)
                    {
                        if (word2 == "000")
                            return true;
                        else
                            return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[CheckNONVERBOSE] - Exception ", e);
                return false;
            }
        }



        //-------------------------
        //-------------------------
        // ExtractWord
        //-------------------------
        //-------------------------
        private string ExtractWord(string str, int ord)
        {
            string tmp = str;
            // ord is 1-based: 1 returns the first word.
            int i = 1;
            int newLine;

            try
            {
                tmp = tmp.Trim();

                while (i < ord)
                {
                    // Drops everything up to and including the first space. When no space is left,
                    // IndexOf returns -1 and Remove(0, 0) removes nothing, so an ord past the last
                    // word returns the last word; for example, ExtractWord("@1! 000", 3) gives
                    // "000".
                    tmp = tmp.Remove(0, tmp.IndexOf(" ", 0, tmp.Length) + 1);
                    tmp = tmp.Trim();
                    i++;
                }
                // Cuts the remainder at its next space. For "@1! 12.5 1013.2" with ord 2, the loop
                // leaves "12.5 1013.2" and this step yields "12.5"; only the space character
                // separates words, not tabs.
                if ((newLine = tmp.IndexOf(" ", 0, tmp.Length)) > 0)
                {
                    tmp = tmp.Substring(0, newLine);
                }
                tmp = tmp.Trim();

                return tmp;
            }
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[ExtractWord] - Exception ", e);
                return string.Empty;
            }

        }


        //-------------------------
        //-------------------------
        // WordNumber
        //-------------------------
        //-------------------------
        private int WordNumber(string str)
        {
            int word = 0;
            int ret;
            try
            {
                // Trim removes all leading and trailing whitespace, including CR, so a line
                // terminator never counts as a word.
                str = str.Trim();

                // Each pass strips one word and its following spaces. "@1! 12.5 1013.2" counts 2
                // in the loop plus 1 for the remainder, giving 3; an empty or all-whitespace
                // string gives 0.
                while ((ret = str.IndexOf(" ", 0, str.Length)) > 0)
                {
                    str = str.Remove(0, str.IndexOf(" ", 0, str.Length) + 1);
                    str = str.Trim();
                    word++;
                }
                if (str.Length > 0)
                    word++;

                return word;
            }
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[WordNumber] - Exception ", e);
                return 0;
            }

        }

        //-------------------------
        //-------------------------
        // GetProbeInfo
        //-------------------------
        //-------------------------
        private bool GetProbeInfo()
        {
            bool probeInfoStatus = false;

            try
            {
                // Info is sent with no parameter. On success, CheckINFO has already set
                // DataSourceId and DataSourceName.
                if (ManageProbeCommand(eCOMMAND.Info, ""))
                {
                    probeInfoStatus = true;
                }
                else
                {
                    // Thrown only to reach the catch that logs it; the method returns false
                    // instead of propagating.
                    throw new Exception("[GetProbeInfo]- Command Info failed for data source ID:  " + DataSourceId + "!");
                }
            }
            catch (Exception e)
            {
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error, "[GetProbeInfo] - Exception for data source ID:  " + DataSourceId, e);
            }

            return probeInfoStatus;
        }

        #endregion

        //---------------------
        // eCOMMAND
        //---------------------
        private enum eCOMMAND
        {
            /// <summary>
            /// These numeric values are indexes into aCommandStr: None 0 (""), Info 1 ("I"),
            /// StartDataStream 2 ("R"), StopDataStream 3 ("S"), NonVerbose 4 ("V"), eCOMMAND_LENGTH
            /// 5 ("").
            /// </summary>
            None = 0,
            Info,
            StartDataStream,
            StopDataStream,
            NonVerbose,
            eCOMMAND_LENGTH
        }
    }
}
