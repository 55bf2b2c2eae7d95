using System;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;
using OceanSevenCalibration.Errors;
using System.Globalization;

namespace OceanSevenCalibration.DataSourceObjectModel
{
    /// <summary>
    /// base class for all datasources
    /// </summary>
    public class DataSourceBase : IDataSourceService
    {
        #region private members
        private DATASOURCETYPE _dataSourceType;                                     // physical connected via serial port / internet
        private string _dataSourceName;                                             // name of datasource (i.e. SBE19Plus)
        private string _dataSourceDescription;
        private string _dataSourceId;                                               // id of datasource
        private string _dataSourceAddress;                                          // i.e. IP Address "192.168.0.1" or COM1, COM2, etc.
        private SerialPort _dataSourceSerialPort;                                   // serial port of datasource
        private DataSourceInfo _dataSourceInfo;                                     // collected information from datasource, i.e. OS#
        private DATASOURCESTATUS _dataSourceStatus = DATASOURCESTATUS.UNDEFINED;    // current status of datasource
        private bool _killThread = false;                                           // kill the reading thread
        private Thread _readThread = null;                                          // current thread reading data from datasource
        #region target folder related members
        private string _dataSourceTargetFolderPath = string.Empty;                  // target folder of data from datasource, i.e. "D:\\SOOS\\20130517"
        private string _dataSourceTargetFileName = string.Empty;                    // target filename of data from datasource, i.e. "SBE37Sim_000000.TXT
        #endregion target folder and target filename
        #endregion members
        #region protected constants
        public const int MAXWRITECHARTIME = 500;                                    // maximum time for one char to transmit to SBE19Plus
        public const int MAXANSWERTIME = 2000;                                      // maximum time for answer of SBE19Plus
        public const int MAXGETINFORMATIONRETRY = 3;                                // maximum retry of GetInformation
        const string COMMAND_ATTENTION = "#";                                       // command attention char
        const string ANSWER_ATTENTION = "@";                                        // answer attention char
        const string CR = "\r";                                                     // carriage return
        const string LF = "\n";
        const string CRLF = "\r\n";
        const string ACKNOWLEDGE = "!";                                              // answer of SBE19Plus = message had been understand
        const string NOTACKNOWLEDGE = "?";                                           // answer of SBE19Plus = message had not been understand
        public const int MAXCALIBRATIONDATACOUNT = 12;                              // maximum calibration coefficients
        public const int MAXGETATTENTIONRETRY = 10;                                 // maximum retry of GetAttention action
        public const int WAKEUPDELAY = 10000;                                       // maximum time for delay of wakeup
        public const int REPEATCOMMANDRETRY = 3;                                    // maximum retries for repetition of commands
        public const int MAXTIMEBETWEENCOMMANDS = 500;                              // maximum time between commands
        #endregion protected constants
        #region protected members
        protected         CultureInfo InvC = new CultureInfo("");                       // culture invariant 
        protected IDataSourceServiceNotify _dataSourceNotify = null;                // a (usually form) object that inititated connection to SBE19Plus
        protected const int MAXDataSourceParameterCOUNT = 64;                       // maximum number or parameters set-up holds
        #endregion protected members
        #region protected constants
        protected const int ERROR_SUCCESS = 0;                                      // success
        protected const int ERROR_INVALID = -1;                                     // invalid connection
        #endregion protected constants

        #region construction
        /// <summary>
        /// constructor
        /// </summary>
        public DataSourceBase(DATASOURCETYPE type)
        {
            _dataSourceType = type;
            _dataSourceName = String.Empty;
            _dataSourceId = String.Empty;
            _dataSourceDescription = String.Empty;
            _dataSourceStatus = DATASOURCESTATUS.UNDEFINED;
            _dataSourceTargetFileName = String.Empty;
            _dataSourceTargetFolderPath = String.Empty;
            _dataSourceSerialPort = new SerialPort();
            _dataSourceSerialPort.Encoding = Encoding.UTF8;
            _dataSourceInfo = new DataSourceInfo();
        }
        #endregion publics
        #region public properties
        /// <summary>
        /// name/type (i.e. <SendStatusOnly/>, <Name=", <HasStarted>true</HasStarted>,  <DevID option="74">SBE19plus
        /// </summary>
        public DATASOURCETYPE DataSourceType
        {
            get { return _dataSourceType; }
            set { _dataSourceType = value; }
        }
        /// <summary>
        /// name/type (i.e. SBE19plus)
        /// </summary>
        public string DataSourceName
        {
            get
            {
                return _dataSourceName;
            }
            set
            {
                _dataSourceName = value;
            }
        }
        /// <summary>
        /// free description/text (i.e. "Calibration Set-Up
        /// </summary>
        public string DataSourceDescription
        {
            get
            {
                return _dataSourceDescription;
            }
            set
            {
                _dataSourceDescription = value;
            }
        }
        /// <summary>
        /// device id, i.e. serial number
        /// </summary>
        public string DataSourceId
        {
            get
            {
                return _dataSourceId;
            }
            set
            {
                _dataSourceId = value;
            }
        }
        /// <summary>
        /// type - i.e. IP Address or Serial Port
        /// </summary>
        public string DataSourceAddress
        {
            get
            {
                return _dataSourceAddress;
            }
            set
            {
                _dataSourceAddress = value;
            }
        }
        public DATASOURCESTATUS DataSourceStatus
        {
            get
            {
                return _dataSourceStatus;
            }
            set
            {
                _dataSourceStatus = value;
            }
        }
        public bool KillThread
        {
            get
            {
                return _killThread;
            }
            set
            {
                _killThread = value;
            }
        }
        public Thread ReadThread
        {
            get
            {
                return _readThread;
            }
            set
            {
                _readThread = value;
            }
        }
        public string DataSourceTargetFolderPath
        {
            get
            {
                return _dataSourceTargetFolderPath;
            }
            set
            {
                _dataSourceTargetFolderPath = value;
            }
        }
        public string DataSourceTargetFileName
        {
            get
            {
                return _dataSourceTargetFileName;
            }
            set
            {
                _dataSourceTargetFileName = value;
            }
        }
        public SerialPort DataSourceSerialPort
        {
            get
            {
                return _dataSourceSerialPort;
            }
            set
            {
                _dataSourceSerialPort = value;
            }
        }
        public DataSourceInfo DataSourceInfo
        {
            get
            {
                return _dataSourceInfo;
            }
            set
            {
                _dataSourceInfo = value;
            }
        }
        #endregion public properties
        #region public methods
        /// <summary>
        /// connect to device as "configured"
        /// </summary>
        /// <param name="notifyObject">(usually a form) that wants to get notifications</param>
        public void Connect(IDataSourceServiceNotify notifyObject)
        {
            // test for invalid notify object
            if (notifyObject != null)
            {
                _dataSourceNotify = notifyObject;
                bool b = ConnectToDevice();
                DataSourceStatus = b ? DATASOURCESTATUS.CONNECTED : DATASOURCESTATUS.DISCONNECTED;
                notifyObject.OnConnect(this, b ? ERROR.NO_ERROR : ERROR.CONNECT_ERROR);
            }
        }// end of Connect method
        /// <summary>
        /// disconnect from datasource (call device specific dis-connect method)
        /// </summary>
        public void Disconnect()
        {
            // test for object to notify
            if (_dataSourceNotify != null)
            {
                // disconnect from datasource/device
                DisconnectFromDevice();
                //notify that disconnected
                _dataSourceNotify.OnDisconnect(this);
                _dataSourceNotify = null;
            }
        }// end of Disconnect method
        /// <summary>
        /// disconnect/close communication to hardware device
        /// </summary>
        public void DisconnectFromDevice()
        {
            // close all acquiring threads
            CloseAllWorkerThreads();
            // test for open serial port
            if (DataSourceSerialPort.IsOpen)
            {
                // close/release serial port
                DataSourceSerialPort.Close();
            }
        }//end of DisconnectFromDevice
        /// <summary>
        /// virtual method for device specific connection function
        /// </summary>
        /// <returns>success or failure</returns>
        public virtual bool ConnectToDevice()
        {
            bool b = false;
            return b;
        }
        /// <summary>
        /// start the read thread
        /// </summary>
        public void StartReadThread()
        {
            // reset kill thread flag 
            _killThread = false;
            // define a thread start object with pointer to the DeviceReadThread method
            ThreadStart ts = new ThreadStart(DeviceReadThread);
            
            // create a thread                    
            _readThread = new Thread(ts);
            // name it
            _readThread.Name = "Device Read Thread";
            //start the thread
            _readThread.Start();
        }//end of startReadThread
        #endregion public methods
        #region protected methods
        /// <summary>
        /// asynchronous read of incoming data from data source
        /// </summary>
        protected virtual void DeviceReadThread()
        {
        } //end of DeviceReadThread
        /// <summary>
        /// close all running worker threads (DeviceReadThread)
        /// </summary>
        protected virtual void CloseAllWorkerThreads()
        {
        } //end of CloseAllWorkerThreads
        #endregion protected methods
    }//end of DataSourceBase class
}//end of Namespace OceanSevenCalibration.DataSourceObjectModel
