/*
 * Connects to a CTD probe over a serial port, reads its setup and calibration through a line-based
 * text command protocol, and then streams binary sample frames into decoded field values for
 * listeners. ConnectToDevice runs the command sequence (wake-up, attention, DF protocol choice,
 * GetProbeInfo, SS, OL) and only then starts DeviceReadThread. Every command goes through
 * ManageProbeCommand, which sends a header, reads one reply line and hands it to a Check* parser
 * chosen by header. The parsers fill the shared DataSourceInfo: parameter list, calibration
 * dictionary, serial number and firmware. The read thread later reads frame offsets, buffers and
 * checksums from that same state.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.IO.Ports;
using OceanSevenCalibration.Logger;
using OceanSevenCalibration.Errors;

#endregion //Using Directives

namespace OceanSevenCalibration.DataSourceObjectModel
{
    /// <summary>
    /// Probe-specific data source: adds the probe's command dialogue, frame layout and
    /// synchronisation logic on top of the serial port, timeouts and worker-thread plumbing
    /// inherited from DataSourceBase.
    /// </summary>
    public class DataSourceObject : DataSourceBase
    {
        #region Members

        #region Protected Constants

        /// <summary>
        /// ASCII Ctrl-T; GetAttention writes this single byte to ask the probe for an "ER 000"
        /// acknowledgement.
        /// </summary>
        private const byte CTRLT = 0x14;
        private const byte ESC = 0x1B;
        private const byte DEL = 0x7F;

        #endregion


        #region Private Members

        /// <summary>
        /// Command headers, numbered so that each value is the index of its text in aMsgHdrStr;
        /// cm_LAST doubles as "unknown header" in ExtractCmdId and CheckResult.
        /// </summary>
        private enum eMsgHdrID
        {
            cm_ER = 0,
            cm_SN,
            cm_VN,
            cm_RB,
            cm_TS,
            cm_DF,
            cm_CS,
            cm_SC,
            cm_SS,
            cm_CA,
            cm_OL,
            cm_SO,
            cm_FB,
            cm_GO,
            cm_DM,
            cm_MS,
            cm_LP,
            cm_TA,
            cm_CD,
            cm_RT,
            cm_RS,
            cm_OO,
            cm_KP,
            cm_LAST,
            eMsgHdrID_LENGTH
        }

        /// <summary>
        /// Two-letter header texts indexed by eMsgHdrID, so aMsgHdrStr[(int)cm_DF] is "DF"; the
        /// trailing empty entry sits at the cm_LAST index, so an empty reply header maps back to
        /// cm_LAST.
        /// </summary>
        private string[] aMsgHdrStr = new string[]{
                                                    "ER",
                                                    "SN",
                                                    "VN",
                                                    "RB",
                                                    "TS",
                                                    "DF",
                                                    "CS", 
                                                    "SC",
                                                    "SS",
                                                    "CA",
                                                    "OL",
                                                    "SO",
                                                    "FB",
                                                    "GO",
                                                    "DM",
                                                    "MS",
                                                    "LP",
                                                    "TA",
                                                    "CD",
                                                    "RT",
                                                    "RS",
                                                    "OO",
                                                    "KP",
                                                    ""  

                                                  };

        private enum eRosetteType
        {
            RO_NONE = 0,
            RO_1014,
            RO_1015,
            RO_1016
        }
        #endregion


        #region Probe protocol for DF3/DF6 command

        /// <summary>
        /// Data format last requested with a DF command ("06" or "03"); CheckDF compares the
        /// probe's echo against it, and CheckResult uses it to choose between the DF3 and DF6
        /// calibration parsers.
        /// </summary>
        private string PROBEPROTOCOL = "03";

        #endregion

        #region Private Variables
        /// <summary>
        /// Filled through the out parameter of CheckER whenever CheckResult validates an ER, OL or
        /// SO reply; holds the numeric code from the reply's second word, or -1 if parsing threw.
        /// </summary>
        private int _probeLastError; //last error setted from check answer function call
        #endregion //Private Members
        
        #endregion

        #region Constructors And Destructors

        /// <summary>
        /// Only passes the source type to the base class; the port, timeouts and DataSourceInfo
        /// come from there.
        /// </summary>
        public DataSourceObject(DATASOURCETYPE type)
            : base(type)
        {        }
       

        #endregion

        #region Public Methods

        #region ConnectToDevice
        /// <summary>
        /// Runs the full connection handshake and starts streaming; each failed step throws, and
        /// the shared catch closes the port and returns false, so a true result means the read
        /// thread is running.
        /// </summary>
        public override bool ConnectToDevice()
        {
            bool bRetVal = false;
            try
            {
                // Opening only when closed lets a reconnect reuse a port that is still open.
                if (!DataSourceSerialPort.IsOpen)
                {
                    DataSourceSerialPort.Open();
                }
                // These timeouts bound every ReadLine/Write in the command helpers, so a silent
                // probe ends a command attempt instead of blocking it.
                DataSourceSerialPort.ReadTimeout = MAXANSWERTIME;
                DataSourceSerialPort.WriteTimeout = MAXWRITECHARTIME;

                //wake up ctd
                if (WakeUpCtd(WAKEUPDELAY))
                {
                    //Get attention from ctd
                    if (GetAttention())
                    {
                        // Format 06 is tried first; if the probe does not echo "DF 06", the code
                        // falls back to 03, so older probes still connect.
                        PROBEPROTOCOL = "06";
                        bool bCmdExecutedProperly = false;
                        //CMD DF3/DF6
                        if (!(bCmdExecutedProperly = ManageProbeCommand(eMsgHdrID.cm_DF, PROBEPROTOCOL)))
                        {
                            PROBEPROTOCOL = "03";
                            bCmdExecutedProperly =
                                ManageProbeCommand(eMsgHdrID.cm_DF, PROBEPROTOCOL);
                        }

                        // Whichever format was accepted stays in PROBEPROTOCOL during
                        // GetProbeInfo, so the CA replies are parsed by the matching DF3 or DF6
                        // parser.
                        if (bCmdExecutedProperly)
                        {
                                //get probe info
                            if (GetProbeInfo())
                            {
                                //verification for current configuration
                                if (PROBEPROTOCOL != "03")
                                {
                                    // Streaming always runs in format 03, because the frame size
                                    // and offsets computed below assume four bytes per parameter;
                                    // a probe that took 06 is switched back here after its
                                    // calibration was read.
                                    PROBEPROTOCOL = "03";
                                    bCmdExecutedProperly = ManageProbeCommand(eMsgHdrID.cm_DF, PROBEPROTOCOL);
                                }
                                //CMD DF3
                                if (bCmdExecutedProperly)
                                {
                                    //CMD SS for frame size
                                    if (ManageProbeCommand(eMsgHdrID.cm_SS, ""))
                                    {
                                        //calculate frame size for DF3
                                        this.DataSourceInfo.FrameSize = this.DataSourceInfo.ParaListSS.Length * 4;
                                        // Frame layout: one synchro byte, four bytes per
                                        // parameter, one XOR checksum byte. With three parameters:
                                        // 3*4 + 2 = 14 bytes, data in bytes 1..12 and the checksum
                                        // in byte 13.
                                        this.DataSourceInfo.FrameSize += 2;

                                        //set frame offset for all data
                                        int count = 1;
                                        // Offsets follow ParaListSS order starting after the
                                        // synchro byte: the first parameter at 1, the next at 5,
                                        // then 9, and so on. A code missing from the dictionary is
                                        // only logged, but its four bytes are still skipped.
                                        for (int i = 0; i < this.DataSourceInfo.ParaListSS.Length; i++)
                                        {
                                            ProbeParameter p = null;

                                            // ParaListSS entries are numeric parameter codes as
                                            // text; a non-numeric entry makes int.Parse throw,
                                            // which aborts the connection through the outer catch.
                                            if (!this.DataSourceInfo.ProbeParameterDictionary.TryGetValue(int.Parse(this.DataSourceInfo.ParaListSS[i], InvC), out p))
                                            {
                                                Log.LogRoutine(EventLogEntryType.Error, "[GetProbeInfo] - Can't get parameter: " + this.DataSourceInfo.ParaListSS[i]
                                                    + " from dictionary for data source ID:  " + this.DataSourceId + "!", null);
                                            }
                                            else
                                            {
                                                p.ProbeFrameOffset = count;
                                                // Fresh four-byte buffer that ExtractingData
                                                // overwrites in place for each frame.
                                                p.RawValue = new byte[4];
                                            }

                                            count += 4;
                                        }


                                        // -- There is !No probe answer after "OL"?
                                    
                                        //Send "OL"
                                        bRetVal = SendProbeCommand(eMsgHdrID.cm_OL, "");
                                        // OL is sent without reading a reply; from here on, the
                                        // port carries binary frames that the read thread
                                        // consumes.
                                        if (!bRetVal)
                                        {
                                            throw new Exception("[ConnectToDevice] -  SendProbeCommand (cm_OL) failed for data source ID: "
                                                + this.DataSourceId + "!");
                                        }

                                        //start read thread
                                        StartReadThread();



                                    }
                                    else
                                    {
                                        throw new Exception("[ConnectToDevice] -  ManageProbeCommand (cm_SS) for DF3 protocol to get the frame size failed for data source ID: "
                                            + this.DataSourceId + "!");
                                    }

                                }
                                else
                                {
                                     throw new Exception("[ConnectToDevice] -  ManageProbeCommand (cm_DF) for DF3 protocol failed for data source ID: "
                                            + this.DataSourceId + "!");
                                }
                            }
                            else
                            {
                                throw new Exception("[ConnectToDevice] -  GetProbeInfo failed for data source ID: "
                                    + this.DataSourceId + "!");
                            }
                        }
                        else
                        {
                            throw new Exception("[ConnectToDevice] -  Command DF failed for data source ID: "
                                + this.DataSourceId + "!");
                        }
                        
                    }
                    else
                    {
                        throw new Exception("[ConnectToDevice] - GetAttention failed for data source ID: "
                            + this.DataSourceId + "!");
                    }
                }
                else
                {
                    throw new Exception("[ConnectToDevice] - WakeUpCtd failed for data source ID: "
                        + this.DataSourceId + "!");
                }

            }
            catch (Exception exc)
            {
                // Any failed step lands here; closing the port leaves no half-configured link
                // behind for the next attempt.
                bRetVal = false;
                //if error has occured don't do anything else
                //close port and wait for disconnect all datasources
                if (DataSourceSerialPort.IsOpen)
                {
                    DataSourceSerialPort.Close();
                }
                Log.LogRoutine(System.Diagnostics.EventLogEntryType.Error, "[ConnectToDevice] - Exception: ", exc);
            }
            return bRetVal;
        }

        #endregion

        #endregion

        #region Private Methods

        #region DeviceReadThread
        
        /// <summary>
        /// Worker loop: waits for buffered frames, checks each frame's XOR checksum and alternating
        /// synchro byte, decodes valid frames and reports them to the listener, and tries to
        /// realign the byte stream when a frame fails. It runs until KillThread is set.
        /// </summary>
        protected override void DeviceReadThread()
        {

            // Frame size is read once at start, so ConnectToDevice must have set it before
            // StartReadThread.
            int nSampleSize = this.DataSourceInfo.FrameSize;

            byte[] data = new byte[nSampleSize];
            int bytesRead = 0;
            byte byteExpectedSynchro = 0xF0;
            Log.LogRoutine(EventLogEntryType.Information, "[DeviceReadThread]: ID " + this.DataSourceId + " - Started!", null);
            // Counts frames read since this thread started; exposed through RawRealTimeDataCount.
            _rawRealTimeDataCount = 0;

            // KillThread is set by CloseAllWorkerThreads; the loop only checks it between
            // iterations, so a blocking read delays shutdown.
            while (!KillThread)
            {
                try
                {
                    // Reopens the port here after the exception handler below has closed it, so a
                    // transient error does not end the thread.
                    if(!DataSourceSerialPort.IsOpen)
                    DataSourceSerialPort.Open();
                    //foreach message there will be two id symbols
                    if (DataSourceSerialPort.BytesToRead >= 2 * nSampleSize)
                    {
                        // A full frame is read only once at least two frames are buffered; the
                        // read is assumed to start on a frame boundary, and the checksum check
                        // below catches misalignment.
                        bytesRead = DataSourceSerialPort.Read(data, 0, nSampleSize);
                        _rawRealTimeDataCount++;
                        // check checksum
                        if (VerifyChecksum(data, nSampleSize))
                        {
                            FieldData dataField = null;
                            ERROR messageError = ERROR.NO_ERROR;

                            // ExtractingData for data grid view
                            if ((dataField = ExtractingData(data)) == null)
                            {
                                // A null result from ExtractingData is still passed on, with
                                // GETDATA_ERROR, so the listener learns of every checksummed
                                // frame.
                                messageError = ERROR.GETDATA_ERROR;
                            }
                            if (_dataSourceNotify != null)_dataSourceNotify.OnChangeOfSourceData(this, dataField, messageError);
                            
                           // Synchro bytes alternate F0, 0F, F0 from frame to frame. On a match
                           // the expectation is flipped for the next frame; otherwise it is
                           // re-seeded from the byte just seen, so a frame starting with 0F makes
                           // F0 the next expected byte.
                           if(data[0] != byteExpectedSynchro)
                            {
                                //synchro alternate between F0 or 0F
                                byteExpectedSynchro = (byte)(data[0] ^ 0xFF);
                                Log.LogRoutine(EventLogEntryType.Warning, "[DeviceReadThread]: ID " + this.DataSourceId + " - Set synchro byte!", null);
                            }
                            else
                                byteExpectedSynchro ^= 0xFF;

                        }
                        else
                        {
                            // probe is not synchronized --> try to synchronize
                            if (data[0] == byteExpectedSynchro)
                            {
                                // Synchro in the expected place but a bad checksum is treated as a
                                // corrupted frame at the right position: it is counted as failed,
                                // and the expectation is flipped as for a good frame.
                                _failedRealTimeDataCount++;
                                byteExpectedSynchro ^= 0xFF;
                                Log.LogRoutine(EventLogEntryType.Warning, "[DeviceReadThread]: ID " + this.DataSourceId + " - Checksum error!", null);
                            }
                            else
                            {
                                Log.LogRoutine(EventLogEntryType.Warning, "[DeviceReadThread]: ID " + this.DataSourceId + " - Try to synchronize...", null);
                                // Wrong synchro and a bad checksum mean the stream is misaligned;
                                // ProbeSynchronizing slides the buffer byte by byte until a frame
                                // passes the checksum.
                                if (ProbeSynchronizing(data, nSampleSize))
                                {
                                    // synchro byte on start point is F0 or 0F
                                    if (data[0] == 0xF0 || data[0] == 0x0F)
                                        byteExpectedSynchro = (byte)(data[0] ^ 0xFF);
                                }
                            }
                        }
                    }
                    else
                        Thread.Sleep(10);
                }
                catch (Exception exc)
                {

                    Log.LogRoutine(EventLogEntryType.Error, "[DeviceReadThread]: ID " + this.DataSourceId, exc);
                    Debug.WriteLine("[DeviceReadThread]: exception ");
                    // Closing forces the reopen at the top of the next iteration and drops
                    // whatever partial data the port held.
                    DataSourceSerialPort.Close();
                }
            }
            Log.LogRoutine(EventLogEntryType.Information, "[DeviceReadThread]: ID " + this.DataSourceId + " - Terminated!", null);
        }
        #endregion //DeviceReadThread

        #region CloseAllWorkerThreads
        /// <summary>
        /// Stops streaming and disconnects: ends the read thread, sends SO then KP over the
        /// still-open port, clears the buffers, and in every case closes the port and marks the
        /// source DISCONNECTED.
        /// </summary>
        protected override void CloseAllWorkerThreads()
        {
            try
            {
                // The flag must be set before joining, or the read loop would never exit.
                KillThread = true;
                //wait to finish read thead with max wait time of WAKEUPDELAY milliseconds
                if (ReadThread != null)
                {
                    // Waits at most WAKEUPDELAY milliseconds for the loop to see the flag, then
                    // aborts it so shutdown cannot hang.
                    if (!ReadThread.Join(WAKEUPDELAY))
                        ReadThread.Abort();
                    ReadThread = null;
                }

                // The read thread's error handler may already have closed the port; the stop
                // commands are sent only if it is still open.
                if (DataSourceSerialPort.IsOpen)
                {
                    //stop sampling
                    if (ManageProbeCommand(eMsgHdrID.cm_SO, ""))
                    {
                        // KP is sent only after SO was acknowledged; CheckResult accepts any KP
                        // reply, so it fails only if sending or reading the reply fails.
                        if (!ManageProbeCommand(eMsgHdrID.cm_KP, ""))
                        {
                           Log.LogRoutine(EventLogEntryType.Error,
                            "[CloseAllWorkerThreads] - Command KP failed for data source: " + this.DataSourceId, null);
                        }
                    }
                    else
                    {
                        Log.LogRoutine(EventLogEntryType.Error,
                            "[CloseAllWorkerThreads] - Command SO failed for data source: " + this.DataSourceId, null);
                    }
                        // Pause before discarding, so late bytes from the probe are dropped too.
                        Thread.Sleep(100);

                    DataSourceSerialPort.DiscardInBuffer();
                    DataSourceSerialPort.DiscardOutBuffer();
                }

            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error,
                    "[CloseAllWorkerThreads]", exc);
            }
            finally
            {
                if (DataSourceSerialPort.IsOpen)
                {
                    DataSourceSerialPort.Close();
                }
                // Status is set in finally, so it reads DISCONNECTED even if a stop command threw.
                this.DataSourceStatus = DATASOURCESTATUS.DISCONNECTED;
            }
        }
        #endregion //CloseAllWorkerThreads

        #region WakeUpCtd
        /// <summary>
        /// Writes a line of spaces to wake the probe and then waits the given time so it is ready
        /// for commands; returns false only if the port is closed, and cannot detect whether the
        /// probe woke.
        /// </summary>
        private bool WakeUpCtd(int millisec)
        {
            if (DataSourceSerialPort.IsOpen)
            {
                DataSourceSerialPort.WriteLine("    ");
                Thread.Sleep(millisec);
                return true;
            }
            else
                return false;
        }
        #endregion //WakeUpCtd

        #region ExtractingData
        /// <summary>
        /// Converts data from probe for end user
        /// using polynom coefficiants 
        /// returns array of FieldData for use in gridview
        /// </summary>
        /// <param name="data"></param>
        /// <returns>FieldData - return null if unable to extract</returns>
        private FieldData ExtractingData(byte[] data)
        {
            // Stateless converter, created per frame; DecodeValue also gets the whole dictionary,
            // because a value may depend on other parameters.
            DataSourceDataConverter dataSourceDataConverter = new DataSourceDataConverter();
            
            ProbeParameter pP = null;
            ProbeParameter pT = null;
            ProbeParameter pC = null;
            ProbeParameter pCDouble = null;
            ProbeParameter pTDouble = null;

            FieldData fieldData = null;
            try
            {
                DataSourceInfo dataSource = this.DataSourceInfo;
                Dictionary<int, ProbeParameter> d = dataSource.ProbeParameterDictionary;

                // Each sensor follows the same steps: look up its code, copy RawDataLength bytes
                // from the frame starting at its ProbeFrameOffset, then decode. A sensor that is
                // not configured is skipped.
                d.TryGetValue((int)SENSOR_CODE.PRESSURE, out pP);
                if (pP != null)
                {
                    // RawDataLength is a string and is parsed on every iteration; its value must
                    // not exceed the four-byte RawValue buffer, or the index throws and the whole
                    // frame returns null.
                    for (int i = 0; i < int.Parse(pP.RawDataLength, InvC); i++)
                    {
                        pP.RawValue[i] = data[i + pP.ProbeFrameOffset];
                    }
                    // Decoding runs before the next sensor is filled, so a conversion that reads
                    // another parameter sees that parameter's value from this frame only if that
                    // parameter was decoded earlier in this sequence.
                    pP.CurrentValue = dataSourceDataConverter.DecodeValue(pP, d);
                }

                d.TryGetValue((int)SENSOR_CODE.TEMPERATURE, out pT);

                if (pT != null)
                {
                    for (int i = 0; i < int.Parse(pT.RawDataLength, InvC); i++)
                    {
                        pT.RawValue[i] = data[i + pT.ProbeFrameOffset];
                    }
                    pT.CurrentValue = dataSourceDataConverter.DecodeValue(pT, d);
                }

                d.TryGetValue((int)SENSOR_CODE.CONDUCTIVITY, out pC);

                if (pC != null)
                {
                    for (int i = 0; i < int.Parse(pC.RawDataLength, InvC); i++)
                    {
                        pC.RawValue[i] = data[i + pC.ProbeFrameOffset];
                    }
                    pC.CurrentValue = dataSourceDataConverter.DecodeValue(pC, d);

                }

                ////added support for CHIPOD parameters
                d.TryGetValue((int)SENSOR_CODE.TEMPERATUREDOUBLE, out pTDouble);
                if (pTDouble != null)
                {
                    for (int i = 0; i < int.Parse(pTDouble.RawDataLength, InvC); i++)
                    {
                        pTDouble.RawValue[i] = data[i + pTDouble.ProbeFrameOffset];
                    }
                    pTDouble.CurrentValue = dataSourceDataConverter.DecodeValue(pTDouble, d);
                }


                d.TryGetValue((int)SENSOR_CODE.CONDUCTIVITYDOUBLE, out pCDouble);
                if (pCDouble != null)
                {
                    for (int i = 0; i < int.Parse(pCDouble.RawDataLength, InvC); i++)
                    {
                        pCDouble.RawValue[i] = data[i + pCDouble.ProbeFrameOffset];
                    }
                    pCDouble.CurrentValue = dataSourceDataConverter.DecodeValue(pCDouble, d);
                }

                // A result is built only if pressure, temperature or conductivity is present; a
                // probe with only the double-sensor channels yields null, which the read thread
                // reports as GETDATA_ERROR.
                if (pP != null || pT != null || pC != null)
                {
                    fieldData = new FieldData();

                    if (pP != null)
                    {
                        //P
                        fieldData.Pressure = Convert.ToDouble(pP.CurrentValue, InvC);
                        // Each field carries both the converted value and the raw reading decoded
                        // without calibration, parsed with the invariant culture.
                        fieldData.PressureRaw = Convert.ToDouble(dataSourceDataConverter.DecodeRawValue(pP), InvC);
                    }

                    if (pT != null)
                    {
                        //T
                        fieldData.Temperature = Convert.ToDouble(pT.CurrentValue, InvC);
                        fieldData.TemperatureRaw = Convert.ToDouble(dataSourceDataConverter.DecodeRawValue(pT), InvC);
                    }

                    if (pTDouble != null)
                    {
                        //TempDouble
                        fieldData.TemperatureDouble = Convert.ToDouble(pTDouble.CurrentValue, InvC);
                        fieldData.TemperatureDoubleRaw = Convert.ToDouble(dataSourceDataConverter.DecodeRawValue(pTDouble), InvC);
                       
                    }
                    if (pC != null)
                    {
                        //C
                        fieldData.Conductivity = Convert.ToDouble(pC.CurrentValue, InvC);
                        fieldData.ConductivityRaw = Convert.ToDouble(dataSourceDataConverter.DecodeRawValue(pC), InvC);
                    }


                    if (pCDouble != null)
                    {
                        //Cond Double
                        fieldData.ConductivityDouble = Convert.ToDouble(pCDouble.CurrentValue, InvC);
                        fieldData.ConductivityDoubleRaw = Convert.ToDouble(dataSourceDataConverter.DecodeRawValue(pCDouble), InvC);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure, such as a bad RawDataLength, a frame too short for an offset, or a
                // conversion error, is logged and leaves fieldData as null or partly filled.
                Log.LogRoutine(EventLogEntryType.Error, "[ExtractingData] - Exception", exc);
            }
            return fieldData;
        }
        #endregion //Extracing Data
        #region Probe Synchronization
        /// <summary>
        /// Realigns the stream by shifting the buffer left one byte, appending the next byte from
        /// the port and retesting the checksum, up to frameSize-1 times. Returns true when a window
        /// passes; the caller then treats that buffer as the current frame.
        /// </summary>
        private bool ProbeSynchronizing(byte[] inputBuffer, int frameSize)
        {
            bool bIsSynchronized = false;
            try
            {
                // At most frameSize-1 shifts are needed: after that many, every start offset in
                // one frame's span has been tried.
                for (int k = 1; k < frameSize; k++)
                {
                    // data in port
                    if (DataSourceSerialPort.BytesToRead > 0)
                    {
                        byte lastReadByte;
                        for (int i = 0; i < frameSize - 1; i++)
                        {
                            // Shift left by one: the oldest byte is dropped and the last slot is
                            // freed for the byte read next.
                            inputBuffer[i] = inputBuffer[i + 1];
                        }

                        lastReadByte = (byte)(DataSourceSerialPort.ReadByte());
                        inputBuffer[frameSize - 1] = lastReadByte;

                        if (VerifyChecksum(inputBuffer, frameSize))
                        {
                            Log.LogRoutine(EventLogEntryType.Information, "[ProbeSynchronizing]: ID " + this.DataSourceId + " - Synchronized!", null);
                            bIsSynchronized = true;
                            break;
                        }
                    }
                    else
                    {
                        Log.LogRoutine(EventLogEntryType.Error, "[ProbeSynchronizing]: ID " + this.DataSourceId + " - Can't synchronize!", null);
                        break;
                    }

                }
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[ProbeSynchronizing]: ID " + this.DataSourceId, exc);
            }
            return bIsSynchronized;
        }
        #endregion //Probe Synchronization
        #region Checksum verification

        /// <summary>
        /// XOR checksum: bytes 0..frameSize-2 are XORed together and compared with the last byte.
        /// Example: F0, 01, 02 gives F0^01 = F1, F1^02 = F3, so a checksum byte of F3 passes. A
        /// frameSize larger than the buffer throws and is reported as false.
        /// </summary>
        public bool VerifyChecksum(byte[] inputBuffer, int frameSize)
        {
            byte lastInByte;
            byte verificationByte = 0;
            try
            {
                lastInByte = inputBuffer[frameSize - 1];
                for (int i = 0; i < frameSize - 1; i++)
                {
                    verificationByte ^= inputBuffer[i];
                }

                return (verificationByte == lastInByte);
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[VerifyChecksum] - Exception ", exc);
                return false;
            }

            
        }
        #endregion 
        #region GetAttention
        /// <summary>
        /// Puts the probe into command mode: sends SO once, ignoring the result, then repeatedly
        /// sends Ctrl-T until a reply line contains "ER 000" or MAXGETATTENTIONRETRY attempts are
        /// used.
        /// </summary>
        private bool GetAttention()
        {
            int attemptCount = 0;
            bool bIsAttention = false;

            string resStr = string.Empty;
            try
            {
                //put probe into "console" mode
                ManageProbeCommand(eMsgHdrID.cm_SO, "");
                // SO may fail while the probe is still streaming or asleep; only the Ctrl-T reply
                // decides success.
                byte[] ctrlT = { CTRLT };
                do
                {
                    attemptCount++;
                    try
                    {
                        // Clearing first keeps stale sample bytes or an earlier reply from being
                        // read as the answer to this Ctrl-T.
                        DataSourceSerialPort.DiscardInBuffer();
                        DataSourceSerialPort.Write(ctrlT, 0, 1);
                        //wait for answer
                        resStr = DataSourceSerialPort.ReadLine();
                        // is answer "ER 000"?   
                        bIsAttention = resStr.IndexOf("ER 000") != -1;
                    }
                    catch (Exception)
                    {
                        // A ReadLine timeout counts as a failed attempt, not an error, so the loop
                        // keeps retrying.
                        bIsAttention = false;
                    }

                    if (!bIsAttention)
                    {
                        // After a miss, waits one answer period and drops anything that arrived
                        // late before trying again.
                        Thread.Sleep(MAXANSWERTIME);
                        DataSourceSerialPort.DiscardInBuffer();
                    }
                }
                while (!bIsAttention && attemptCount < MAXGETATTENTIONRETRY);
                return bIsAttention;
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error,
                    "[GetAttention] - Exception", exc);
                return false;
            }
        }
        #endregion //GetAttention
 
        #region ManageProbeCommand
        /// <summary>
        /// Send-read-check with retries: each attempt sends the command, reads one reply line and
        /// validates it with CheckResult, up to REPEATCOMMANDRETRY attempts; runs at least once
        /// even if the retry limit is zero.
        /// </summary>
        private bool ManageProbeCommand(eMsgHdrID cmd, string para)
        {
            bool bCmdExecutedProperly = false;
            string resStr;
            int attemptCount = 0;

            try
            {
                do
                {
                    if (SendProbeCommand(cmd, para))
                    {
                        if (GetResult(out resStr))
                        {
                            // CheckResult may also store parsed data in DataSourceInfo, so a
                            // retried command can write the same fields more than once.
                            bCmdExecutedProperly = CheckResult(cmd, resStr, para);
                        }
                    }
                    attemptCount++;
                } while (!bCmdExecutedProperly && attemptCount < REPEATCOMMANDRETRY);
                return bCmdExecutedProperly;

            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error,
                    "[ManageProbeCommand] - Exception", exc);
                return false;
            }

        }
        #endregion

        #region SendProbeCommand
        /// <summary>
        /// Builds "HEADER" or "HEADER para", for example "DF 03" or "CA 1", and sends it as one
        /// line; returns false without sending if the port is null or closed. A null para throws
        /// and is reported as false.
        /// </summary>
        private bool SendProbeCommand(eMsgHdrID cmd, string para)
        {
            try
            {
                string comStr;
                if (DataSourceSerialPort != null && DataSourceSerialPort.IsOpen)
                {
                    // Input is cleared before writing, so the next GetResult reads only the reply
                    // to this command.
                    DataSourceSerialPort.DiscardInBuffer();
                    comStr = aMsgHdrStr[(int)cmd];
                    if (para.Length > 0)
                    {
                        comStr = comStr + " " + para;
                    }

                    DataSourceSerialPort.WriteLine(comStr);

                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[SendProbeCommand] - Exception", exc);
                return false;

            }
        }
        #endregion
        #region GetResult
        /// <summary>
        /// Reads one reply line, bounded by the port's ReadTimeout; a timeout or I/O error is
        /// logged and reported as false with an empty string.
        /// </summary>
        private bool GetResult(out string resString)
        {
            
            resString = string.Empty;
            try
            {
                if (DataSourceSerialPort != null && DataSourceSerialPort.IsOpen)
                {
                    resString = DataSourceSerialPort.ReadLine();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[GetResult] - Exception ", exc);
                resString = string.Empty;
                return false;
            }
        }
        #endregion

        #region CheckResult
        /// <summary>
        /// Routes a reply to the parser for its command; cm_LAST means "take the command from the
        /// reply's own header". Commands without a case here, such as CS or GO, always give false.
        /// </summary>
        private bool CheckResult(eMsgHdrID msgHdr, string resStr, string paraId)
        {
            bool bResult = false;
            try
            {
                if (msgHdr == eMsgHdrID.cm_LAST)
                    msgHdr = ExtractCmdId(resStr);

                switch (msgHdr)
                {
                    case eMsgHdrID.cm_CA:
                        // CA replies have different layouts in format 03 and format 06, so the
                        // parser depends on the protocol last requested with DF.
                        bResult = (PROBEPROTOCOL == "03") ? CheckCA_DF3(resStr, this.DataSourceInfo, paraId) : CheckCA_DF6(resStr, this.DataSourceInfo, paraId);
                        break;
                    case eMsgHdrID.cm_DF:
                        bResult = CheckDF(resStr, this.DataSourceInfo);
                        break;
                    case eMsgHdrID.cm_ER:
                        bResult = CheckER(resStr, out _probeLastError);
                        break;
                    // OL and SO are acknowledged with a plain "ER 000", so they share the ER
                    // check.
                    case eMsgHdrID.cm_OL:
                        bResult = CheckER(resStr, out _probeLastError);
                        break;
                    case eMsgHdrID.cm_RB:
                        bResult = CheckRB(resStr, this.DataSourceInfo);
                        break;
                    case eMsgHdrID.cm_RT:
                        bResult = CheckRT(resStr, this.DataSourceInfo);
                        break;
                    case eMsgHdrID.cm_SN:
                        bResult = CheckSN(resStr, this.DataSourceInfo);
                        break;
                    case eMsgHdrID.cm_SO:
                        bResult = CheckER(resStr, out _probeLastError);
                        break;
                    case eMsgHdrID.cm_KP:
                        // Any KP reply is accepted; only a send or read failure in
                        // ManageProbeCommand makes KP fail.
                        bResult = true;
                        break;
                    case eMsgHdrID.cm_SS:
                        bResult = CheckSS(resStr, this.DataSourceInfo);
                        break;
                    case eMsgHdrID.cm_TS:
                        bResult = CheckTS(resStr);
                        break;
                    case eMsgHdrID.cm_VN:
                        bResult = CheckVN(resStr, this.DataSourceInfo);
                        break;
                }
                return bResult;
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[CheckResult] - Exception ", exc);
                return false;
            }
        }
        #endregion CheckResult
        #region CheckRT
        /// <summary>
        /// Expects exactly five words, "RT type position fireTimeout homeTimeout", and stores the
        /// four values as strings on the probe info.
        /// </summary>
        private bool CheckRT(string resStr, DataSourceInfo probe)
        {
            string comStr = string.Empty;
            string rosetteType = string.Empty; //rosette type
            string rosettePosition = string.Empty; //rosette position
            string rosetteFireTimeOut = string.Empty; //rosette fire time-out
            string rosetteHomeTimeOut = string.Empty; //rosette home time-out
            int wordIndex = 0; //index of word to extract from result string
            try
            {

                wordIndex = WordNumber(resStr);

                if (wordIndex == 5)
                {
                    comStr = ExtractWord(resStr, 1);

                    rosetteType = ExtractWord(resStr, 2);
                    rosettePosition = ExtractWord(resStr, 3);
                    rosetteFireTimeOut = ExtractWord(resStr, 4);
                    rosetteHomeTimeOut = ExtractWord(resStr, 5);

                    if (comStr == "RT")
                    {
                        probe.RosetteType = rosetteType;
                        probe.RosettePosition = rosettePosition;
                        probe.RosetteFireTimeOut = rosetteFireTimeOut;
                        probe.RosetteHomeTimeOut = rosetteHomeTimeOut;
                        // The parses only check that the stored fields are numeric: a bad field
                        // throws, and the catch then overwrites all four fields with -1.
                        int type = int.Parse(rosetteType, InvC);
                        int pos = int.Parse(rosettePosition, InvC);
                        double fto = double.Parse(rosetteFireTimeOut, InvC);
                        double hto = double.Parse(rosetteHomeTimeOut, InvC);
                        return true;
                    }
                    else
                        return false;

                }
                else
                    return false;

            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[CheckRT] - Exception ", exc);
                probe.RosetteType = (-1).ToString(InvC);
                probe.RosettePosition = (-1).ToString(InvC);
                probe.RosetteFireTimeOut = (-1).ToString(InvC);
                probe.RosetteHomeTimeOut = (-1).ToString(InvC);
                return false;
            }
        }
        #endregion //CheckRT
        #region CheckCA_DF3
        /// <summary>
        /// Parses a format-03 CA reply into a ProbeParameter with eight calibration values and adds
        /// it to the dictionary under its parameter code. An "ER" reply or a wrongly shaped reply
        /// gets placeholder coefficients 0, 1, 0, 0, 0, 0, 0, 0 instead of failing.
        /// </summary>
        private bool CheckCA_DF3(string resStr, DataSourceInfo probe, string paraId)
        {
            string strCmd = "CA";
            string parameterId = paraId;
            string longName = string.Empty;
            string html = "8";
            string precision = "4";
            int wordIndex = 0;
            int qtyCalData = 8; //temperature, pressure, conductivity
            ProbeParameter curProbeParameter = null;
            DataSourceParameter curField = null;


            try
            {
                //check if the answer is 'ER'
                if (ExtractWord(resStr, 1) == "ER")
                {
                    // For an ER reply, the parameter id is the one requested (paraId), because the
                    // reply does not repeat it. Codes unknown to DataSourceParameterDictionary are
                    // skipped, yet the method still reports success.
                    if (DataSourceParameters.DataSourceParameterDictionary.TryGetValue(int.Parse(parameterId, InvC), out curField))
                    {
                        curProbeParameter = new ProbeParameter(curField.ParameterCode, curField.ShortName, curField.Precision,
                                                        curField.Unit, curField.IsDerived, curField.ComputingType, curField.IsVisualized, longName, html, precision);
                        curProbeParameter.CalibrationDataList.Add("0.0");
                        curProbeParameter.CalibrationDataList.Add("1.0");
                        for (int i = 2; i < qtyCalData; i++)
                        {
                            curProbeParameter.CalibrationDataList.Add("0.0");
                        }
                        // Dictionary.Add throws on a duplicate code, which is why GetProbeInfo
                        // clears the dictionary before the CA loop; the throw lands in the catch,
                        // which empties the whole dictionary.
                        probe.ProbeParameterDictionary.Add(int.Parse(parameterId, InvC), curProbeParameter);
                    }
                    return true;
                }

                wordIndex = WordNumber(resStr);
                strCmd = ExtractWord(resStr, 1);
                // From here on, the id comes from word 2 of the reply, overriding the requested
                // one; this also applies to the placeholder branch below.
                parameterId = ExtractWord(resStr, 2);
                if(wordIndex >= 11)
                    longName = ExtractWord(resStr, 11);
                // Format-03 layout is 11 words: "CA id c1 c2 c3 c4 c5 c6 c7 c8 longName"; words 3
                // to 10 become the calibration list in order.
                if (strCmd == "CA" && wordIndex == 11)
                {
                    if (DataSourceParameters.DataSourceParameterDictionary.TryGetValue(int.Parse(parameterId, InvC), out curField))
                    {
                        curProbeParameter = new ProbeParameter(curField.ParameterCode, curField.ShortName, curField.Precision,
                                                        curField.Unit, curField.IsDerived, curField.ComputingType, curField.IsVisualized, longName, html, precision);
                        for (int i = 0; i < qtyCalData; i++)
                        {
                            curProbeParameter.CalibrationDataList.Add(ExtractWord(resStr, i + 3));
                        }
                        probe.ProbeParameterDictionary.Add(int.Parse(parameterId, InvC), curProbeParameter);
                    }
                    return true;
                }
                else
                {
                    if (DataSourceParameters.DataSourceParameterDictionary.TryGetValue(int.Parse(parameterId, InvC), out curField))
                    {
                        curProbeParameter = new ProbeParameter(curField.ParameterCode, curField.ShortName, curField.Precision,
                                                        curField.Unit, curField.IsDerived, curField.ComputingType, curField.IsVisualized, longName, html, precision);
                        curProbeParameter.CalibrationDataList.Add("0.0");
                        curProbeParameter.CalibrationDataList.Add("1.0");
                        for (int i = 2; i < qtyCalData; i++)
                        {
                            curProbeParameter.CalibrationDataList.Add("0.0");
                        }
                        probe.ProbeParameterDictionary.Add(int.Parse(parameterId, InvC), curProbeParameter);
                    }
                    return true;
                }

            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[CheckCA_DF3] - Exception", exc);
                // Clearing on any failure means a partly built calibration set is never left
                // behind; ConnectToDevice then logs every parameter as missing.
                probe.ProbeParameterDictionary.Clear();
                return false;
            }
        }
        #endregion CheckCA_DF3
        #region CheckCA_DF6
        /// <summary>
        /// Parses a format-06 CA reply, whose coefficient count is given in the reply itself, into
        /// a ProbeParameter; like the DF3 parser, it substitutes placeholder coefficients for an ER
        /// reply or a reply whose shape does not match.
        /// </summary>
        private bool CheckCA_DF6(string resStr, DataSourceInfo probe, string paraId)
        {
            string strCmd = "CA";
            string parameterId = paraId;
            string longName = string.Empty;
            string html = "8";
            string precision = "4";
            int wordIndex = 0;
            int qtyCalData = 8; 
            ProbeParameter curProbeParameter = null;
            DataSourceParameter curField = null;
            

            try
            {
                //check if the answer is 'ER'
                if (ExtractWord(resStr, 1) == "ER")
                {
                    if (DataSourceParameters.DataSourceParameterDictionary.TryGetValue(int.Parse(parameterId, InvC), out curField))
                    {
                        curProbeParameter = new ProbeParameter(curField.ParameterCode, curField.ShortName, curField.Precision,
                                                        curField.Unit, curField.IsDerived, curField.ComputingType,
                                                        curField.IsVisualized, longName, 
                                                        html, precision);
                       
                        curProbeParameter.CalibrationDataList.Add("0.0");
                        curProbeParameter.CalibrationDataList.Add("1.0");
                        for (int i = 2; i < qtyCalData; i++)
                        {
                            curProbeParameter.CalibrationDataList.Add("0.0");
                        }
                        probe.ProbeParameterDictionary.Add(int.Parse(parameterId, InvC), curProbeParameter);
                    }
                    return true;
                }

                wordIndex = WordNumber(resStr);
                strCmd = ExtractWord(resStr, 1);
                parameterId = ExtractWord(resStr, 2);
                longName = ExtractWord(resStr, 3);
                // Word 4 is the coefficient count; it is parsed into qtyCalData and also passed on
                // as the html argument of ProbeParameter.
                html = ExtractWord(resStr, 4);
                // The reply must hold exactly 5 + count words and count must not exceed
                // MAXCALIBRATIONDATACOUNT. With count 3 the reply has 8 words, and the
                // coefficients are words 6, 7 and 8.
                if (int.TryParse(html, out qtyCalData) && strCmd == "CA" && qtyCalData <= MAXCALIBRATIONDATACOUNT && wordIndex == (5 + qtyCalData))
                {
                    if (DataSourceParameters.DataSourceParameterDictionary.TryGetValue(int.Parse(parameterId, InvC), out curField))
                    {
                        curProbeParameter = new ProbeParameter(curField.ParameterCode, curField.ShortName, curField.Precision,
                                                        curField.Unit, curField.IsDerived, curField.ComputingType, curField.IsVisualized,
                                                        longName, html, precision);
                        for (int i = 1; i <= qtyCalData; i++)
                        {
                            curProbeParameter.CalibrationDataList.Add(ExtractWord(resStr, i + 5));
                        }
                        probe.ProbeParameterDictionary.Add(int.Parse(parameterId, InvC), curProbeParameter);
                    }
                    return true;
                }
                else
                {
                    if (DataSourceParameters.DataSourceParameterDictionary.TryGetValue(int.Parse(parameterId, InvC), out curField))
                    {
                        curProbeParameter = new ProbeParameter(curField.ParameterCode, curField.ShortName, curField.Precision,
                                                        curField.Unit, curField.IsDerived, curField.ComputingType, curField.IsVisualized,
                                                        longName, html, precision);
                        curProbeParameter.CalibrationDataList.Add("0.0");
                        curProbeParameter.CalibrationDataList.Add("1.0");
                        // Here qtyCalData is whatever TryParse left: the parsed count if it
                        // succeeded, or 0 if it failed. A count of 0 gives a placeholder of only
                        // 0.0 and 1.0.
                        for (int i = 2; i < qtyCalData; i++)
                        {
                            curProbeParameter.CalibrationDataList.Add("0.0");
                        }
                        probe.ProbeParameterDictionary.Add(int.Parse(parameterId, InvC), curProbeParameter);
                    }
                    return true;
                }

            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[CheckCA_DF3] - Exception", exc);
                probe.ProbeParameterDictionary.Clear();
                return false;
            }
        }
        #endregion
        #region CheckSS
        /// <summary>
        /// Takes the SS reply "SS code1 code2 ..." as the list of sampled parameter codes, in the
        /// order they occur in each data frame. The list's length sets the frame size in
        /// ConnectToDevice and the number of CA queries in GetProbeInfo.
        /// </summary>
        private bool CheckSS(string resStr, DataSourceInfo probe)
        {
            string comStr = string.Empty;
            int wordIndex = 0;
            bool correctParameters = true;
            try
            {
                comStr = ExtractWord(resStr, 1);
                wordIndex = WordNumber(resStr);
                // One word is the header, so "SS 1 2 3" gives three parameters; zero parameters,
                // or more than MAXDataSourceParameterCOUNT, is rejected.
                wordIndex -= 1;
                if (wordIndex > 0 && wordIndex <= MAXDataSourceParameterCOUNT)
                {
                    // The list is stored before the header is checked, so a reply with a wrong
                    // header can still replace ParaListSS even though false is returned.
                    probe.ParaListSS = new string[wordIndex];
                    for (int i = 0; i < wordIndex; i++)
                    {
                        probe.ParaListSS[i] = ExtractWord(resStr, i + 2);
                    }
                }
                else
                {
                    probe.ParaListSS = null;
                    correctParameters = false;
                }
                if (comStr == "SS" & correctParameters)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[CheckSS] - Exception ", exc);
                probe.ParaListSS = null;
                return false;
            }
        }
        #endregion
        #region CheckTS
        /// <summary>
        /// The time-set command has no data of its own; it succeeds exactly when the probe answers
        /// "ER 000".
        /// </summary>
        private bool CheckTS(string resStr)
        {
            try
            {
                int value;
                if (CheckER(resStr, out value))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[CheckTS] - Exception ", exc);
                return false;
            }
        }
        #endregion
        #region CheckRB
        /// <summary>
        /// Stores word 2 of an RB reply as the battery voltage text; the float parse only checks
        /// that it is numeric, and a failure replaces the stored text with -1.
        /// </summary>
        private bool CheckRB(string resStr, DataSourceInfo probe)
        {
            string comStr = string.Empty;
            string wordStr = string.Empty;
            try
            {
                comStr = ExtractWord(resStr, 1);
                wordStr = ExtractWord(resStr, 2);
                // Stored before any check, so a reply with a wrong header still leaves its second
                // word as the voltage, although false is returned.
                probe.ProbeBatteryVoltage = wordStr;
                if (comStr == "RB")
                {
                    float retValue = float.Parse(wordStr, InvC);
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[CheckRB] - Exception ", exc);
                probe.ProbeBatteryVoltage = (-1).ToString(InvC);
                return false;
            }
        }
        #endregion
        #region CheckSN

        /// <summary>
        /// Accepts "SN xxx-xxxxxxx": word 2 must be 11 characters with a hyphen at index 3. The
        /// serial number becomes the probe's serial number, the source's DataSourceId and part of
        /// its display name.
        /// </summary>
        private bool CheckSN(string resStr, DataSourceInfo probe)
        {
            string comStr = string.Empty;
            string wordStr = string.Empty;
            bool bResult = false;
            try
            {
                comStr = ExtractWord(resStr, 1);
                wordStr = ExtractWord(resStr, 2);
                if (comStr == "SN" && (wordStr.IndexOf('-') == 3) && (wordStr.Length == 11))
                {
                    // Every later log message and exception text uses the DataSourceId set here,
                    // so GetProbeInfo sends SN first.
                    probe.SerialNumber = DataSourceId = wordStr;
                    DataSourceName = this.DataSourceDescription + " " + this.DataSourceId;
                    bResult = true;
                }
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[CheckSN] - Exception ", exc);
            }
            return bResult;
        }
        #endregion
        #region CheckVN
        /// <summary>
        /// Checks a VN reply by parsing a version number from the six characters after the first
        /// colon, with one underscore removed. For example, "VN X: 1.2_3" gives " 1.2_3", then
        /// "1.2_3" after trimming, then "1.23" after removal, which parses as 1.23.
        /// </summary>
        private bool CheckVN(string resStr, DataSourceInfo probe)
        {
            string comStr = string.Empty;
            string wordStr = string.Empty;
            try
            {
                float currVersion;
                int index = resStr.IndexOf(':');
                if (index >= 0)
                    wordStr = resStr.Substring(index + 1, 6);
                wordStr = wordStr.Trim();
                index = wordStr.IndexOf('_');
                if (index >= 0)
                    wordStr = wordStr.Remove(index, 1);
                comStr = ExtractWord(resStr, 1);
                if (comStr == "VN")
                {
                    currVersion = float.Parse(wordStr, InvC);
                    // The stored firmware text is the whole reply minus its first three
                    // characters, that is the header and one separator.
                    probe.FirmwareVersion = resStr.Remove(0, 3);
                    return true;
                }
                else
                {
                    probe.FirmwareVersion = (-1).ToString(InvC);
                    return false;
                }
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[CheckVN] - Exception ", exc);
                probe.FirmwareVersion = (-1).ToString(InvC);
                return false;
            }
        }
        #endregion
        #region CheckER
        /// <summary>
        /// Success only for "ER" followed by a three-character code equal to zero, as in "ER 000".
        /// "ER 0" fails the length test, and "ER 012" returns false with error 12.
        /// </summary>
        private bool CheckER(string resStr, out int error)
        {
            string comStr = string.Empty;
            string wordStr = string.Empty;
            try
            {
                comStr = ExtractWord(resStr, 1);
                wordStr = ExtractWord(resStr, 2);

                // TryParse always assigns error, so the out value holds the code or 0 even when
                // the header is not "ER".
                if (int.TryParse(wordStr, out error))
                {
                    if (comStr == "ER" && wordStr.Length == 3 && error == 0)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[CheckER] - Exception ", exc);
                error = -1;
                return false;
            }
        }
        #endregion
        #region CheckDF
        /// <summary>
        /// Stores word 2 of the reply as the probe's protocol and succeeds only if the header is
        /// "DF" and the echoed format equals PROBEPROTOCOL, the format just requested.
        /// </summary>
        private bool CheckDF(string resStr, DataSourceInfo probe)
        {
            string comStr = string.Empty;
            string wordStr = string.Empty;
            try
            {
                comStr = ExtractWord(resStr, 1);
                wordStr = ExtractWord(resStr, 2);
                probe.ProbeProtocol = wordStr;
                if (comStr == "DF" && probe.ProbeProtocol == PROBEPROTOCOL)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[CheckDF] - Exception ", exc);
                probe.ProbeProtocol = (-1).ToString();
                return false;
            }
        }
        #endregion
        #region ExtractWord
        /// <summary>
        /// Returns the ord-th space-separated word (1-based), with runs of spaces collapsed by
        /// Trim. If ord is beyond the last word, the last word is returned: for "ER 000", ord 3
        /// gives "000". Only the space character separates words.
        /// </summary>
        private string ExtractWord(string str, int ord)
        {
            string resStr = str;
            try
            {
                int wordIndex = 1;
                resStr = resStr.Trim();
                while (wordIndex < ord)
                {
                    // When no space remains, IndexOf gives -1, so Remove(0, 0) leaves the string
                    // unchanged; this is why an ord past the end keeps returning the last word.
                    resStr = resStr.Remove(0,
                        resStr.IndexOf(" ", 0, resStr.Length) + 1);
                    resStr = resStr.Trim();
                    wordIndex++;

                }
                // If the remaining text still contains a space, only the part before it is kept.
                if ((wordIndex = resStr.IndexOf(" ", 0, resStr.Length)) > 0)
                {
                    resStr = resStr.Substring(0, wordIndex);
                }
                return resStr.Trim();
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[ExtractWord] - Exception ", exc);
                return string.Empty;
            }
        }
        #endregion
        #region WordNumber
        /// <summary>
        /// Counts space-separated words, ignoring leading, trailing and repeated spaces: "CA 1  x "
        /// gives 3, an empty or all-space string gives 0, and a null string throws inside and is
        /// reported as 0.
        /// </summary>
        private int WordNumber(string str)
        {
            try
            {
                int wordCnt = 0;
                int wordIndex = 0;
                str = str.Trim();
                while ((wordIndex = str.IndexOf(" ", 0, str.Length)) > 0)
                {
                    str = str.Remove(0,
                           str.IndexOf(" ", 0, str.Length) + 1);
                    str = str.Trim();
                    wordCnt++;

                }
                // The loop counts only words followed by a space; the final word is added here if
                // any text remains.
                if (str.Length > 0) wordCnt++;
                return wordCnt;
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[WordNumber] - Exception ", exc);
                return 0;
            }
        }
        #endregion
        #region ExtractCmdId
        /// <summary>
        /// Maps the first word of a reply to its eMsgHdrID by searching aMsgHdrStr in order; an
        /// unknown or empty header gives cm_LAST.
        /// </summary>
        private eMsgHdrID ExtractCmdId(string str)
        {
            try
            {
                eMsgHdrID msgHdr = eMsgHdrID.cm_LAST;
                str = str.Trim(); //from front and end
                string cmdStr = ExtractWord(str, 1);

                for (int i = 0; i < aMsgHdrStr.Length; i++)
                {
                    if (cmdStr == aMsgHdrStr[i])
                    {
                        // The cast is valid because aMsgHdrStr and eMsgHdrID share the same order,
                        // so array index i is the enum value i.
                        msgHdr = (eMsgHdrID)i;
                        break;
                    }
                }
                return msgHdr;
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error, "[ExtractCmdId] - Exception ", exc);
                return eMsgHdrID.cm_LAST;
            }
        }
        #endregion
        #region GetProbeInfo
        //will renturn true if probe data has been got
        private bool GetProbeInfo()
        {
            // Queries the probe's identity and configuration in a fixed order: SN, VN, RB, TS, SS,
            // CA for each listed parameter, then RT. The first failing step throws, is logged
            // here, and makes the method return false, leaving DataSourceInfo partly filled.
            bool bResult = false;
            try
            {
                //SN command
                if (ManageProbeCommand(eMsgHdrID.cm_SN, ""))
                {
                    //VN command
                    if (ManageProbeCommand(eMsgHdrID.cm_VN, ""))
                    {
                        //RB command
                        if (ManageProbeCommand(eMsgHdrID.cm_RB, ""))
                        {
                            // TS sends the host's local time as "dd-MM-yyyy HH:mm:ss"; the
                            // backslashes make the hyphens and colons literal rather than
                            // culture-dependent separators.
                            string strCurTime = DateTime.Now.ToString(@"dd\-MM\-yyyy HH\:mm\:ss");
                            //TS command
                            if (ManageProbeCommand(eMsgHdrID.cm_TS, strCurTime))
                            {
                                //SS command
                                if (ManageProbeCommand(eMsgHdrID.cm_SS, ""))
                                {
                                    //clear probe parameters 
                                    if (this.DataSourceInfo.ProbeParameterDictionary != null && this.DataSourceInfo.ProbeParameterDictionary.Count > 0)
                                        this.DataSourceInfo.ProbeParameterDictionary.Clear();
                                    
                                    //CA command
                                    for (int i = 0; i < this.DataSourceInfo.ParaListSS.Length; i++)
                                    {
                                        // One CA query per code from the SS reply just parsed, in
                                        // frame order; CheckResult picks the DF3 or DF6 parser
                                        // from the protocol now in effect.
                                        if (!ManageProbeCommand(eMsgHdrID.cm_CA,
                                                                this.DataSourceInfo.ParaListSS[i]))
                                        {
                                            throw new Exception(
                                                "[GetProbeInfo]- Command CA failed for data source ID:  "
                                                + this.DataSourceId + "!");
                                        }
                                    }

                                    //RT command
                                    if (ManageProbeCommand(eMsgHdrID.cm_RT, ""))
                                    {
                                        bResult = true;
                                    }
                                    else
                                    {
                                        throw new Exception("[GetProbeInfo]- Command RT failed for data source ID:  "
                                            + this.DataSourceId + "!");
                                    }
                                }
                                else
                                {
                                    throw new Exception("[GetProbeInfo]- Command SS failed for data source ID:  "
                                            + this.DataSourceId + "!");
                                }
                            }
                            else
                            {
                                // The time string sent is logged to help diagnose a TS rejection.
                                Log.LogRoutine(EventLogEntryType.Information, strCurTime, null);
                                throw new Exception("[GetProbeInfo]- Command TS failed for data source ID:  "
                                            + this.DataSourceId + "!");
                            }
                        }
                        else
                        {
                            throw new Exception("[GetProbeInfo]- Command RB failed for data source ID:  "
                                            + this.DataSourceId + "!");
                        }
                    }
                    else
                    {
                        throw new Exception("[GetProbeInfo]- Command VN failed for data source ID:  "
                                            + this.DataSourceId + "!");
                    }
                }
                else
                {
                    throw new Exception("[GetProbeInfo]- Command SN failed for data source ID:  "
                                            + this.DataSourceId + "!");
                }
            }
            catch (Exception exc)
            {
                Log.LogRoutine(EventLogEntryType.Error,
                        "[GetProbeInfo] - Exception for data source ID:  " + this.DataSourceId, exc);
            }
            return bResult;
        }
        #endregion GetProbeInfo

        #endregion




        /// <summary>
        /// Frames read by the current read thread; DeviceReadThread resets it to zero when it
        /// starts and adds one for each frame read, valid or not.
        /// </summary>
        public uint RawRealTimeDataCount
        {
            get
            {
                return _rawRealTimeDataCount;
            }
            set
            {
                _rawRealTimeDataCount = value;
            }
        }
        private uint _rawRealTimeDataCount = 0;

        /// <summary>
        /// Incremented only when a frame has the expected synchro byte but a bad checksum;
        /// misaligned frames that trigger resynchronisation are not counted here.
        /// </summary>
        public uint FailedRealTimeDataCount
        {
            get
            {
                return _failedRealTimeDataCount;
            }
            set
            {
                _failedRealTimeDataCount = value;
            }
        }
        private uint _failedRealTimeDataCount = 0;
    }



}
