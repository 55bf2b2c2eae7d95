/*
 * Drives a WPF calibration screen for a serial probe: it lists the openable COM ports, connects a
 * chosen data source through a data service, averages the incoming samples in blocks, and lets the
 * user record each finished average as a row and save the rows to a text file. Control flows from
 * bound RelayCommands into Connect/Disconnect, and back from the service through DataServiceNotify
 * events whose handlers update status, button flags and the displayed Measure values. Initialize
 * must run first, because it builds the collections, subscribes to the service and takes the two
 * extra-sensor columns out of the main window's grid. Incoming data is marshalled onto the UI
 * dispatcher captured in the constructor, and a lock guards the published averages that
 * AcquireDataCommand copies into a new row.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Diagnostics;
using System.Globalization;

using Microsoft.Win32;

using OceanSevenCalibration.Model.DataModel;
using OceanSevenCalibration.Helpers;
using OceanSevenCalibration.ViewModel;
using OceanSevenCalibration.DataSourceObjectModel;
using OceanSevenCalibration.DataService;
using OceanSevenCalibration.Logger;
using OceanSevenCalibration.Errors;

namespace OceanSevenCalibration.ViewModel
{
    class ViewModelMain : ViewModelBase, IDisposable
    {
        #region Private variables

        // UI Dispatcher
        private Dispatcher _dispatcher;

        // DataService
        private IDataService _dataService;

        // DataServiceNotify
        private DataServiceNotify _dataServiceNotify;

        // Selected DataSource
        private DataSourceBase _dataSource;

        //
        // Condifiguration for Grid of file Name
        //
        private GridViewColumn DoubleTempColumn = new GridViewColumn();
        /// <summary>
        /// Saved copy of the grid's column at index 5, taken in Initialize so it can be put back
        /// when a second conductivity sensor is present.
        /// </summary>
        private GridViewColumn DoubleCondColumn = new GridViewColumn();
        /// <summary>
        /// Replaced in Initialize by the GridView named "List" in the main window; this initial
        /// instance is not used after that.
        /// </summary>
        private GridView GridColumns = new GridView();
        /// <summary>
        /// True while the two extra columns are in the grid, so SetGridForDoubleSensors adds them
        /// at most once and removes them only after they were added.
        /// </summary>
        private bool GridWasModified = false; 

        // Calculate the average values
        private double _pressureAverage = 0;
        /// <summary>
        /// Running means for the current block of samples, updated per sample in
        /// _dataServiceNotify_OnChangeOfSourceDataEvent and copied into the Measure properties when
        /// the block is complete; Connect and each publication reset them all to zero.
        /// </summary>
        private double _pressureRawAverage = 0;
        private double _temperatureAverage = 0;
        private double _temperatureRawAverage = 0;
        private double _conductivityAverage = 0;
        private double _conductivityRawAverage = 0;
        private double _temperatureDoubleAverage = 0;
        private double _temperatureDoubleRawAverage = 0;
        private double _conductivityDoubleAverage = 0;
        private double _conductivityDoubleRawAverage = 0;

        // Lock object for synchronization
        private object thisLock = new object();

        // Connection
        private bool isSubscribed = false;

        #endregion

        #region Window UI (Parameters)

        // Average calibration values
        public double SamplesToAverage { get; private set; }

        #endregion
    
        #region Commands

        /// <summary>
        /// Each command is bound in Initialize to one private handler below; they stay null until
        /// then.
        /// </summary>
        public RelayCommand ConnectCommand { get; set; } = null;

        public RelayCommand AcquireCommand { get; set; } = null;

        public RelayCommand DeleteCommand { get; set; } = null;

        public RelayCommand SaveCommand { get; set; } = null;

        public RelayCommand PreviewMouseLeftButtonDownCommand { get; set; } = null;

        public RelayCommand HelpCommand { get; set; } = null;

        #endregion

        #region Numeric UI

        private string _applicationStatus = string.Empty;
        public string ApplicationStatus
        {
            get { return _applicationStatus; }
            set
            {
                if (_applicationStatus != value)
                {
                    _applicationStatus = value;
                    RaisePropertyChanged("ApplicationStatus");
                }
            }
        }

        private string _probeName = string.Empty;
        public string ProbeName
        {
            get { return _probeName; }
            set
            {
                if (_probeName != value)
                {
                    _probeName = value;
                    RaisePropertyChanged("ProbeName");
                }
            }
        }

        private double _datasetCount = 0;
        public double DatasetCount
        {
            get { return _datasetCount; }
            set
            {
                if (_datasetCount != value)
                {
                    _datasetCount = value;
                    RaisePropertyChanged("DatasetCount");
                }
            }
        }
        #endregion

        #region Numeric grid

        /// <summary>
        /// Rows recorded by AcquireDataCommand, in order of acquisition; Connect clears them, and
        /// SaveMeasuresCommand writes them out in this order.
        /// </summary>
        public ObservableCollection<AcquiredMeasure> AcquiredMeasures { get; set; }

        private AcquiredMeasure _selectedMeasure = null;
        public AcquiredMeasure SelectedMeasure
        {
            get { return _selectedMeasure; }
            set
            {
                if (_selectedMeasure != value)
                {
                    _selectedMeasure = value;
                    RaisePropertyChanged("SelectedMeasure");

                    // Delete is enabled only while a grid row is selected, so DeleteMeasureCommand
                    // normally has a row to remove.
                    if (_selectedMeasure != null)
                        DeleteIsEnabled = true;
                    else DeleteIsEnabled = false;
                }
            }
        }

        #endregion

        #region Physical values

        public Measure Pressure { get; set; }

        public Measure Temperature { get; set; }
        public Measure TemperatureDouble { get; set; }

        public Measure Conductivity { get; set; }
        public Measure ConductivityDouble { get; set; }

        #endregion

        #region Button's IsEnable property

        private DATASOURCESTATUS _connectStatus = DATASOURCESTATUS.UNDEFINED;
        public DATASOURCESTATUS ConnectStatus
        {
            get { return _connectStatus; }
            set
            {
                if (_connectStatus != value)
                {
                    _connectStatus = value;
                    RaisePropertyChanged("ConnectStatus");
                }
            }
        }

        private bool _connectIsEnabled = false;
        public bool ConnectIsEnabled
        {
            get { return _connectIsEnabled; }
            set
            {
                if (_connectIsEnabled != value)
                {
                    _connectIsEnabled = value;
                    RaisePropertyChanged("ConnectIsEnabled");
                }
            }
        }

        private bool _tempDoubleIsEnabled = false;
        public bool TempDoubleIsEnabled
        {
            get { return _tempDoubleIsEnabled; }
            set
            {
                if (_tempDoubleIsEnabled != value)
                {
                    _tempDoubleIsEnabled = value;
                    RaisePropertyChanged("TempDoubleIsEnabled");
                }
            }
        }

        private bool _condDoubleIsEnabled = false;
        public bool CondDoubleIsEnabled
        {
            get { return _condDoubleIsEnabled; }
            set
            {
                if (_condDoubleIsEnabled != value)
                {
                    _condDoubleIsEnabled = value;
                    RaisePropertyChanged("CondDoubleIsEnabled");
                }
            }
        }

        private bool _acquireIsEnabled = false;
        public bool AcquireIsEnabled
        {
            get { return _acquireIsEnabled; }
            set
            {
                if (_acquireIsEnabled != value)
                {
                    _acquireIsEnabled = value;
                    RaisePropertyChanged("AcquireIsEnabled");
                }
            }
        }

        private bool _saveIsEnabled = false;
        public bool SaveIsEnabled
        {
            get { return _saveIsEnabled; }
            set
            {
                if (_saveIsEnabled != value)
                {
                    _saveIsEnabled = value;
                    RaisePropertyChanged("SaveIsEnabled");
                }
            }
        }

        private bool _deleteIsEnabled = false;
        public bool DeleteIsEnabled
        {
            get { return _deleteIsEnabled; }
            set
            {
                if (_deleteIsEnabled != value)
                {
                    _deleteIsEnabled = value;
                    RaisePropertyChanged("DeleteIsEnabled");
                }
            }
        }
        #endregion

        #region Parameter Fields

        private string _currentPort = string.Empty;
        public ObservableCollection<string> AvailableCOMPorts { get; set; }
        public string CurrentPort
        {
            get { return _currentPort; }
            set
            {
                if (_currentPort != value)
                {
                    _currentPort = value;
                    RaisePropertyChanged("CurrentPort");

                    // Choosing any port enables Connect. The baudrate, address and datasource
                    // setters below enable it only once a port is set, so Connect stays off until
                    // a port has been picked.
                    if (!ConnectIsEnabled)
                        ConnectIsEnabled = true;
                }
            }
        }

        private string _currentBaudrate = string.Empty;
        public ObservableCollection<string> Baudrates { get; set; }
        public string CurrentBaudrate
        {
            get { return _currentBaudrate; }
            set
            {
                if (_currentBaudrate != value)
                {
                    _currentBaudrate = value;
                    RaisePropertyChanged("CurrentBaudrate");

                    if (!ConnectIsEnabled && !string.IsNullOrEmpty(CurrentPort))
                        ConnectIsEnabled = true;
                }
            }
        }

        private string _currentDatasourceAddress = string.Empty;
        public ObservableCollection<string> DatasourceAddresses { get; set; }
        public string CurrentDatasourceAddress
        {
            get { return _currentDatasourceAddress; }
            set
            {
                if (_currentDatasourceAddress != value)
                {
                    _currentDatasourceAddress = value;
                    RaisePropertyChanged("CurrentDatasourceAddress");

                    if (!ConnectIsEnabled && !string.IsNullOrEmpty(CurrentPort))
                        ConnectIsEnabled = true;
                }
            }
        }

        private string _currentDatasource = string.Empty;
        public ObservableCollection<string> Datasources { get; set; }
        public string CurrentDatasource
        {
            get { return _currentDatasource; }
            set
            {
                if (_currentDatasource != value)
                {
                    _currentDatasource = value;
                    RaisePropertyChanged("CurrentDatasource");
                    // Connect is first turned off and then turned back on below only if a port is
                    // already chosen. With no port, a change of datasource therefore leaves
                    // Connect disabled.
                    ConnectIsEnabled = false;

                    if (_currentDatasource == OS3XXCTD)
                        AddressIsVisible = false;
                    else AddressIsVisible = true;

                    if (!ConnectIsEnabled && !string.IsNullOrEmpty(CurrentPort))
                        ConnectIsEnabled = true;
                }
            }
        }

        /// <summary>
        /// These display strings fill the Datasources list and are compared against
        /// CurrentDatasource to choose the DATASOURCETYPE in ConnectDataSourceCommand, so each
        /// string must stay identical in both places.
        /// </summary>
        public const string OS3XXCTD = "OS3xx CTD";
        public const string OS307OEMT = "OS307 OEM Temp";
        public const string OS307OEMC = "OS307 OEM Cond";
        public const string OS307OEMTP = "OS307 OEM Temp Press";

        private bool _addressIsVisible = true;
        public bool AddressIsVisible
        {
            get { return _addressIsVisible; }
            set
            {
                if (_addressIsVisible != value)
                {
                    _addressIsVisible = value;
                    RaisePropertyChanged("AddressIsVisible");
                }
            }
        }

        private bool _datasourceIsEnabled = true;
        public bool DatasourceIsEnabled
        {
            get { return _datasourceIsEnabled; }
            set
            {
                if (_datasourceIsEnabled != value)
                {
                    _datasourceIsEnabled = value;
                    RaisePropertyChanged("DatasourceIsEnabled");
                }
            }
        }

        #endregion Parameter Fields

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewModelMain()
        {
            // UI dispatcher to be used on the non UI thread
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Runs on the constructing thread, which must be the UI thread, because Initialize
            // reads Application.Current.MainWindow and changes its grid.
            Initialize();
        }

        ~ViewModelMain()
        {
        }

        #endregion

        #region Commands event handlers

        /// <summary>
        /// Build COM Port collection
        /// </summary>
        private void BuildCOMPortCollection(object param)
        {
            // flag the currently available ports
            List<string> currentAvailablePorts = new List<string>();
            // Each port the OS reports is opened and closed right away as a test; a port that
            // throws, for example one another program holds, is skipped, so only ports that open
            // now stay in the list.
            foreach (string portName in System.IO.Ports.SerialPort.GetPortNames())
            {
                // A new SerialPort is made per name; after the test it is closed but not disposed.
                SerialPort port = new SerialPort(portName);
                try
                {
                    port.Open();
                    port.Close();

                    currentAvailablePorts.Add(portName);

                    // New ports are appended, and ports already listed keep their place, so the
                    // current selection in the bound list is not disturbed.
                    if (!AvailableCOMPorts.Contains(portName))
                        AvailableCOMPorts.Add(portName);
                }
                catch { /* port not available to open verification */ }
            }

            // add/remove the new/old ports
            List<string> removingPorts = new List<string>();
            // Stale ports are first gathered into a separate list, because removing from
            // AvailableCOMPorts while enumerating it would make the foreach throw
            // InvalidOperationException.
            foreach (string port in AvailableCOMPorts)
            {
                if (!currentAvailablePorts.Contains(port))
                    removingPorts.Add(port);
            }

            if (removingPorts.Count > 0)
            {
                foreach (string port in removingPorts)
                    AvailableCOMPorts.Remove(port);
            }
        }

        /// <summary>
        /// Connect/Disconnect menu event handler
        /// </summary>
        private void ConnectDataSourceCommand(object parameter)
        {
            try
            {
                // Acts as a toggle: in CONNECTED or REALTIMEWORKING it disconnects, in
                // DISCONNECTED or UNDEFINED it connects. In CONNECTING or DISCONNECTING it does
                // nothing, so a second click while a request is pending is ignored.
                if (ConnectStatus == DATASOURCESTATUS.CONNECTED || ConnectStatus == DATASOURCESTATUS.REALTIMEWORKING)
                    Disconnect();
                else if (ConnectStatus == DATASOURCESTATUS.DISCONNECTED || ConnectStatus == DATASOURCESTATUS.UNDEFINED)
                {
                    // The port and baudrate are checked for emptiness only; a baudrate that is not
                    // numeric makes Convert.ToInt32 throw, which the outer catch handles.
                    if (!string.IsNullOrEmpty(_currentPort) && !string.IsNullOrEmpty(_currentBaudrate))
                    {
                        DataSourceBase dataSource;

                        // The OS3xx type uses DataSourceObject, and every other choice uses
                        // OS307DataSourceObject with a type mapped from the display string.
                        if (CurrentDatasource == OS3XXCTD)
                        {
                            dataSource = new DataSourceObject(DATASOURCETYPE.OS3XXCTD);
                        }
                        else
                        {
                            // A display string that matches none of the three OS307 constants
                            // leaves the type as UNDEFINED, and it is still passed to the
                            // constructor.
                            DATASOURCETYPE DataSourceType = DATASOURCETYPE.UNDEFINED;

                            if (CurrentDatasource == OS307OEMT)
                                DataSourceType = DATASOURCETYPE.OS307OEMTEMP;
                            else if (CurrentDatasource == OS307OEMC)
                                DataSourceType = DATASOURCETYPE.OS307OEMCOND;
                            else if (CurrentDatasource == OS307OEMTP)
                                DataSourceType = DATASOURCETYPE.OS307OEMTEMPPRESS;

                            // The address is copied even for the OS3xx type, where the setter
                            // hides the address field, so the last chosen address is passed along.
                            dataSource = new OS307DataSourceObject(DataSourceType);
                        }

                        dataSource.DataSourceAddress = _currentDatasourceAddress;

                        dataSource.DataSourceName = _currentDatasource;
                        dataSource.DataSourceDescription = _currentDatasource;

                        // Serial framing is fixed at 8 data bits, no parity, one stop bit and no
                        // handshaking; only the port name and baudrate come from the UI. With
                        // "9600" selected the port opens at 9600 baud, 8N1.
                        dataSource.DataSourceSerialPort = new System.IO.Ports.SerialPort(_currentPort,
                            Convert.ToInt32(_currentBaudrate), System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                        dataSource.DataSourceSerialPort.Handshake = System.IO.Ports.Handshake.None;
                        // DTR and RTS are both raised. Handshake is None, so these lines are set
                        // by the code and not by flow control.
                        dataSource.DataSourceSerialPort.DtrEnable = true;
                        dataSource.DataSourceSerialPort.RtsEnable = true;

                        _dataSource = dataSource;

                        // The new source is kept in _dataSource before Connect is called. Connect
                        // does nothing unless the service subscription succeeded.
                        Connect(_dataSource);
                    }
                    else
                    {
                        string Message = "A serial port and a baudrate must be selected!";
                        string Caption = "OceanSevenCalibration";
                        MessageBoxButton Buttons = MessageBoxButton.OK;
                        MessageBoxImage Icon = MessageBoxImage.Warning;
                        MessageBox.Show(Message, Caption, Buttons, Icon);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception, such as a bad baudrate or a failing serial setup, triggers
                // Disconnect and is logged. Disconnect acts only while subscribed, so the status
                // may stay as it was.
                Disconnect();
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error,
                  "[ConnectMenuItem_Click] - Exception", exc);
            }
        }

        /// <summary>
        /// Acquire data event handler
        /// </summary>
        private void AcquireDataCommand(object parameter)
        {
            AcquiredMeasure am;

            // The ten Measure values are read under the same lock the data handler holds while
            // publishing a new average, so a row cannot mix values from two blocks.
            lock(thisLock)
            {
                // The timestamp uses the invariant culture, so the saved date format does not
                // change with the machine's regional settings.
                am = new AcquiredMeasure(DateTime.Now.ToString(CultureInfo.InvariantCulture),
                    Pressure.EngineeringValue, Pressure.RawValue, Temperature.EngineeringValue,
                    Temperature.RawValue, Conductivity.EngineeringValue, Conductivity.RawValue,
                    TemperatureDouble.EngineeringValue, TemperatureDouble.RawValue,
                    ConductivityDouble.EngineeringValue, ConductivityDouble.RawValue);
            }

            // Acquire is turned off after each row. The data handler turns it back on only when
            // the next block average is published, so each row holds a distinct average.
            AcquiredMeasures.Add(am);
            AcquireIsEnabled = false;

            if (!SaveIsEnabled)
                SaveIsEnabled = true;
        }

        /// <summary>
        /// Delete event handler
        /// </summary>
        private void DeleteMeasureCommand(object parameter)
        {
            // The selection is read once into a local, so the removal uses that row even if the
            // selection changes during the call.
            AcquiredMeasure am = SelectedMeasure;
            if (am != null)
                AcquiredMeasures.Remove(am);
        }

        /// <summary>
        /// Save data event handler
        /// </summary>
        private void SaveMeasuresCommand(object parameter)
        {
            try
            {
                // The default name is "CalibrationFile" with a .txt filter; if the dialog is
                // cancelled, result is false or null and nothing is written.
                SaveFileDialog dlg = new SaveFileDialog();

                dlg.FileName = "CalibrationFile";
                dlg.DefaultExt = ".txt";
                dlg.Filter = "Calibration Files (.txt)|*.txt";

                bool? result = dlg.ShowDialog();

                if (result == true)
                {
                    // Calibration file name
                    string fileName = dlg.FileName;

                    // The layout depends on both extra-sensor flags: only when both are set are
                    // the four extra columns written. With one or none set, the seven-column
                    // layout is used.
                    if (!string.IsNullOrEmpty(fileName) && !(CondDoubleIsEnabled && TempDoubleIsEnabled))
                    {
                        // The second argument false makes the StreamWriter overwrite any existing
                        // file of that name instead of appending.
                        StreamWriter outputFile = new StreamWriter(fileName, false);

                        outputFile.WriteLine(ProbeName);
                        // The first line is the probe name, then a header where every field is
                        // right-aligned in 20 characters, matching the data rows below.
                        outputFile.WriteLine("{0,20}{1,20}{2,20}{3,20}{4,20}{5,20}{6,20}", "Date Time",
                            "Pressure", "PressureRaw", "Temperature", "TemperatureRaw", "Conductivity", "ConductivityRaw");

                        foreach (AcquiredMeasure measure in AcquiredMeasures)
                        {
                            // Engineering values get five decimals and raw values four, both with
                            // the invariant culture, so a value of 12.3 is written as "12.30000"
                            // and a raw 4567.8 as "4567.8000", with '.' as the separator on every
                            // machine.
                            outputFile.WriteLine(string.Format("{0,20}{1,20}{2,20}{3,20}{4,20}{5,20}{6,20}", measure.MeasureDateTime,
                                measure.Pressure.ToString("0.00000", CultureInfo.InvariantCulture), measure.PressureRaw.ToString("0.0000", CultureInfo.InvariantCulture),
                                measure.Temperature.ToString("0.00000", CultureInfo.InvariantCulture), measure.TemperatureRaw.ToString("0.0000", CultureInfo.InvariantCulture),
                                measure.Conductivity.ToString("0.00000", CultureInfo.InvariantCulture), measure.ConductivityRaw.ToString("0.0000", CultureInfo.InvariantCulture)));
                        }

                        outputFile.WriteLine();
                        outputFile.Flush();
                        outputFile.Close();
                    }
                    else if (!string.IsNullOrEmpty(fileName) && CondDoubleIsEnabled && TempDoubleIsEnabled)
                    {
                        // Eleven-column layout: the seven base columns followed by the second
                        // temperature and second conductivity, each as an engineering and a raw
                        // value.
                        StreamWriter outputFile = new StreamWriter(fileName, false);

                        outputFile.WriteLine(ProbeName);
                        outputFile.WriteLine("{0,20}{1,20}{2,20}{3,20}{4,20}{5,20}{6,20}{7,20}{8,20}{9,20}{10,20}", "Date Time", 
                            "Pressure", "PressureRaw", "Temperature", "TemperatureRaw", "Conductivity", "ConductivityRaw",
                            "Temperature #2", "TemperatureRaw #2", "Conductivity #2", "ConductivityRaw #2");

                        foreach (AcquiredMeasure measure in AcquiredMeasures)
                        {
                            outputFile.WriteLine(string.Format("{0,20}{1,20}{2,20}{3,20}{4,20}{5,20}{6,20}{7,20}{8,20}{9,20}{10,20}", measure.MeasureDateTime,
                                measure.Pressure.ToString("0.00000", CultureInfo.InvariantCulture), measure.PressureRaw.ToString("0.0000", CultureInfo.InvariantCulture),
                                measure.Temperature.ToString("0.00000", CultureInfo.InvariantCulture), measure.TemperatureRaw.ToString("0.0000", CultureInfo.InvariantCulture),
                                measure.Conductivity.ToString("0.00000", CultureInfo.InvariantCulture), measure.ConductivityRaw.ToString("0.0000", CultureInfo.InvariantCulture),
                                measure.TemperatureDouble.ToString("0.00000", CultureInfo.InvariantCulture), measure.TemperatureDoubleRaw.ToString("0.0000", CultureInfo.InvariantCulture),
                                measure.ConductivityDouble.ToString("0.00000", CultureInfo.InvariantCulture), measure.ConductivityDoubleRaw.ToString("0.0000", CultureInfo.InvariantCulture)));
                        }

                        outputFile.WriteLine();
                        outputFile.Flush();
                        outputFile.Close();
                    }
                }
            }
            catch (Exception exc)
            {
                // Log
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error,
                  "[SaveMeasuresCommand] - Exception ", exc); 
                // File errors, such as a locked file or a denied path, are logged and shown to the
                // user; any rows already written remain in the partial file.
                MessageBox.Show("The calibration file could not be saved: " + exc.Message, "OceanSevenCalibration",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Show the Channel ID of the DoubleSensors
        /// </summary>
        private void SetGridForDoubleSensors(object parameter)
        {
            // Columns are added only when both extra sensors are present, and removed only when
            // both are absent. With exactly one present, the grid keeps its current state.
            if (TempDoubleIsEnabled && CondDoubleIsEnabled && !GridWasModified)
            {
                // The changes are posted to the application dispatcher at Render priority and run
                // later, in posting order, while GridWasModified is set at once so a repeated call
                // does not post them twice.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(
                    () => GridColumns.Columns.Add(DoubleTempColumn)));

                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(
                    () => GridColumns.Columns.Add(DoubleCondColumn)));


                GridWasModified = true;
            }
            else if (!TempDoubleIsEnabled && !CondDoubleIsEnabled && GridWasModified)
            {

                // The extra columns are removed by index: index 5 first, then index 4, so the
                // second removal is not shifted by the first.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(
                   () => GridColumns.Columns.RemoveAt(5)));

                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(
                    () => GridColumns.Columns.RemoveAt(4)));

                GridWasModified = false;
             }
        }

        /// <summary>
        /// Browse help menu event handler
        /// </summary>
        private void HelpDialogCommand(object parameter)
        {
            // The version text comes from the executing assembly's metadata. The dialog states the
            // requirement that numbers use '.' as the decimal separator.
            string Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            MessageBox.Show("- OceanSevenCalibration requires that .NET Framework 4.0 Client Profile is installed.\n" +
                            "- OceanSevenCalibration requires that the International settings for numbers are configured " +
                            "according to US/UK notation: '.' as decimal separator.\n" +
                            "\nVersion " + Version + " February/2019" +
                            "\nJALDABEX Srl - Example Street 1" +
                            "\n00000 Sample City - ITALY" +
                            "\nPhone:    (+39) 000000000" +
                            "\nFax:      (+39) 000000001" +
                            "\nEmail:    info@company.example" +
                            "\nWeb Site: www.company.example",
                            "MANDATORY WINDOWS SETTINGS",
                        MessageBoxButton.OK);
        }
        
        #endregion

        # region Service Connection/Data

        /// <summary>
        /// Subscription to DataService
        /// </summary>
        /// <param name="dataServiceNotify"></param>
        internal void Subscribe(IDataServiceNotify dataServiceNotify)
        {
            // The subscription uses the _dataServiceNotify field, and the result arrives later
            // through _dataServiceNotify_OnSubscribeEvent.
            if (_dataService != null)
            {
                _dataService.Subscribe(_dataServiceNotify);
            }
        }
        /// <summary>
        /// Records whether the subscription worked in isSubscribed, which every Connect, Disconnect
        /// and Unsubscribe call checks; on failure those calls do nothing and the error is logged.
        /// </summary>
        private void _dataServiceNotify_OnSubscribeEvent(ERROR error)
        {
            if (error != ERROR.NO_ERROR)
            {
                isSubscribed = false;

                // Log
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error,
                    "[OnSubscribe] - Error: " + error.ToString(), null);
            }
            else
            {
                isSubscribed = true;
            }

            // Both outcomes leave the status UNDEFINED, which ConnectDataSourceCommand treats as
            // ready to connect.
            ConnectStatus = DATASOURCESTATUS.UNDEFINED;
            ApplicationStatus = "Status: undefined!";
        }

        /// <summary>
        /// Unsubscribe from DataService
        /// </summary>
        internal void Unsubscribe()
        {
            // Skipped when the service was never subscribed or Dispose has cleared it; the
            // handlers are detached later, in _dataServiceNotify_OnUnsubscribeEvent.
            if (isSubscribed && _dataService != null)
            {
                _dataService.Unsubscribe();
            }
        }
        /// <summary>
        /// Detaches all five handlers attached in Initialize, so after unsubscribing no further
        /// service event reaches this view model.
        /// </summary>
        private void _dataServiceNotify_OnUnsubscribeEvent()
        {
            _dataServiceNotify.OnSubscribeEvent -= new DataServiceNotify.OnSubscribeEventHandler(_dataServiceNotify_OnSubscribeEvent);
            _dataServiceNotify.OnUnsubscribeEvent -= new DataServiceNotify.OnUnsubscribeEventHandler(_dataServiceNotify_OnUnsubscribeEvent);

            _dataServiceNotify.OnConnectEvent -= new DataServiceNotify.OnConnectEventHandler(_dataServiceNotify_OnConnectEvent);
            _dataServiceNotify.OnDisconnectEvent -= new DataServiceNotify.OnDisconnectEventHandler(_dataServiceNotify_OnDisconnectEvent);
            _dataServiceNotify.OnChangeOfSourceDataEvent -= new DataServiceNotify.OnChangeOfSourceDataHandler(_dataServiceNotify_OnChangeOfSourceDataEvent);

            ConnectStatus = DATASOURCESTATUS.UNDEFINED;
            ApplicationStatus = "Status: undefined!";

            isSubscribed = false;
        }

        /// <summary>
        /// Connect to DataSource
        /// </summary>
        /// <param name="dataSource"></param>
        internal void Connect(DataSourceBase dataSource)
        {
            // Before asking the service to connect, every value of the previous session is
            // cleared: rows, displayed measures, running averages and the sample counter. This
            // keeps old data out of the first block and the first saved file.
            if (isSubscribed && _dataService != null)
            {
                // Update status
                ConnectStatus = DATASOURCESTATUS.CONNECTING;
                ApplicationStatus = "Status: connecting...";

                ProbeName = string.Empty;

                DatasourceIsEnabled = false;
                SaveIsEnabled = false;
                // Clearing the rows on every connect means unsaved rows from the previous session
                // are lost; Save was already turned off on the line above.
                AcquiredMeasures.Clear();

                Pressure.EngineeringValue = 0;
                Pressure.RawValue = 0;

                Temperature.EngineeringValue = 0;
                Temperature.RawValue = 0;

                Conductivity.EngineeringValue = 0;
                Conductivity.RawValue = 0;

                TemperatureDouble.EngineeringValue = 0;
                TemperatureDouble.RawValue = 0;

                ConductivityDouble.EngineeringValue = 0;
                ConductivityDouble.RawValue = 0;

                // reset average data
                _pressureAverage = 0;
                _pressureRawAverage = 0;
                _temperatureAverage = 0;
                _temperatureRawAverage = 0;
                _conductivityAverage = 0;
                _conductivityRawAverage = 0;
                _temperatureDoubleAverage = 0;
                _temperatureDoubleRawAverage = 0;
                _conductivityDoubleAverage = 0;
                _conductivityDoubleRawAverage = 0;

                DatasetCount = 0;

                // The call only starts the connection; the result comes back through
                // _dataServiceNotify_OnConnectEvent, which sets CONNECTED or returns to UNDEFINED.
                _dataService.Connect(dataSource);
            }
        }
        /// <summary>
        /// On failure it reverts to UNDEFINED and re-enables the datasource choice. On success it
        /// shows the source name and sets the extra-sensor flags from the codes in the source's
        /// ParaListSS.
        /// </summary>
        private void _dataServiceNotify_OnConnectEvent(DataSourceBase dataSource, ERROR error)
        {
            // is there an error?
            if (error != ERROR.NO_ERROR)
            {
                // Log
                OceanSevenCalibration.Logger.Log.LogRoutine(EventLogEntryType.Error,
                    "[OnConnect] - Error: " + error.ToString(), null);

                // Update status
                ConnectStatus = DATASOURCESTATUS.UNDEFINED;
                ApplicationStatus = "Status: undefined!";

                DatasourceIsEnabled = true;
            }
            else
            {
                // Update status
                ConnectStatus = DATASOURCESTATUS.CONNECTED;
                ApplicationStatus = "Status: connected";
                ProbeName = dataSource.DataSourceName;

                // Enable Double Sensors if present
                if (dataSource.DataSourceInfo.ParaListSS.Contains<string>("082"))
                {
                    // The flag is set only when "082" is present in ParaListSS; it decides both
                    // the grid columns and the save layout.
                    TempDoubleIsEnabled = true;
                }
                else
                {
                    TempDoubleIsEnabled = false;
                }
                // The flag is set only when "083" is present in ParaListSS; the save layout and
                // the extra columns need both this and the temperature flag.
                if (dataSource.DataSourceInfo.ParaListSS.Contains<string>("083"))
                {
                    CondDoubleIsEnabled = true;
                }
                else
                {
                    CondDoubleIsEnabled = false;
                }

                // Called after both flags are set, because SetGridForDoubleSensors decides from
                // their current values.
                SetGridForDoubleSensors("");
            }
        }

        /// <summary>
        /// Disconnect from DataSource
        /// </summary>
        internal void Disconnect()
        {
            // The status moves to DISCONNECTING at once, and the final DISCONNECTED state is set
            // by _dataServiceNotify_OnDisconnectEvent when the service reports back.
            if (isSubscribed && _dataService != null)
            {
                // Update status
                ConnectStatus = DATASOURCESTATUS.DISCONNECTING;
                ApplicationStatus = "Status: disconnecting...";

                _dataService.Disconnect();
            }
        }
        /// <summary>
        /// Acquire is turned off so no row can be recorded from the last averages after the link is
        /// gone; the displayed values themselves are kept.
        /// </summary>
        private void _dataServiceNotify_OnDisconnectEvent(DataSourceBase dataSource)
        {
            // Update status
            ConnectStatus = DATASOURCESTATUS.DISCONNECTED;
            ApplicationStatus = "Status: disconnected";

            DatasourceIsEnabled = true;
            AcquireIsEnabled = false;
        }

        /// <summary>
        /// Data retrieved
        /// </summary>
        /// <param name="sourceData"></param>
        private void _dataServiceNotify_OnChangeOfSourceDataEvent(DataSourceBase dataSource, object sourceData, ERROR error)
        {
            // The service event is posted to the dispatcher captured in the constructor so that
            // all bound properties and averages change on the UI thread; the handler returns at
            // once without waiting.
            _dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                // Update status
                if (ConnectStatus != DATASOURCESTATUS.REALTIMEWORKING)
                {
                    // The status changes only on the first data event after connecting, so later
                    // events do not raise PropertyChanged again.
                    ConnectStatus = DATASOURCESTATUS.REALTIMEWORKING;
                    ApplicationStatus = "Status: getting data...";
                }
                
                // get data
                FieldData fieldData = sourceData as FieldData;
                // Any payload that is not FieldData is ignored and leaves the counter unchanged.
                // Samples are then gathered into a running mean: while DatasetCount is below
                // SamplesToAverage (100), each value updates its mean as (mean * count + value) /
                // (count + 1). For example, with a mean of 10 after 2 samples and a new value of
                // 13, the result is (20 + 13) / 3 = 11.
                if (fieldData != null)
                {
                    // cumulate up to sample required
                    if (_datasetCount < SamplesToAverage)
                    {
                        // add data!
                        int numberOfSamples = (int)_datasetCount + 1;

                        // A NaN value leaves its mean unchanged, yet DatasetCount still goes up.
                        // The held mean therefore counts for that sample's slot in later updates,
                        // and each channel is checked on its own.
                        if (!double.IsNaN(fieldData.Pressure))
                            _pressureAverage = (_pressureAverage * _datasetCount + fieldData.Pressure) / numberOfSamples;
                        if (!double.IsNaN(fieldData.PressureRaw))
                            _pressureRawAverage = (_pressureRawAverage * _datasetCount + fieldData.PressureRaw) / numberOfSamples;
                        if (!double.IsNaN(fieldData.Temperature))
                            _temperatureAverage = (_temperatureAverage * _datasetCount + fieldData.Temperature) / numberOfSamples;
                        if (!double.IsNaN(fieldData.TemperatureRaw))
                            _temperatureRawAverage = (_temperatureRawAverage * _datasetCount + fieldData.TemperatureRaw) / numberOfSamples;
                        if (!double.IsNaN(fieldData.TemperatureDouble))
                            _temperatureDoubleAverage = (_temperatureDoubleAverage * _datasetCount + fieldData.TemperatureDouble) / numberOfSamples;
                        if (!double.IsNaN(fieldData.TemperatureDoubleRaw))
                            _temperatureDoubleRawAverage = (_temperatureDoubleRawAverage * _datasetCount + fieldData.TemperatureDoubleRaw) / numberOfSamples;
                        if (!double.IsNaN(fieldData.Conductivity))
                            _conductivityAverage = (_conductivityAverage * _datasetCount + fieldData.Conductivity) / numberOfSamples;
                        if (!double.IsNaN(fieldData.ConductivityRaw))
                            _conductivityRawAverage = (_conductivityRawAverage * _datasetCount + fieldData.ConductivityRaw) / numberOfSamples;
                        if (!double.IsNaN(fieldData.ConductivityDouble))
                            _conductivityDoubleAverage = (_conductivityDoubleAverage * _datasetCount + fieldData.ConductivityDouble) / numberOfSamples;
                        if (!double.IsNaN(fieldData.ConductivityDoubleRaw))
                            _conductivityDoubleRawAverage = (_conductivityDoubleRawAverage * _datasetCount + fieldData.ConductivityDoubleRaw) / numberOfSamples;

                        // Once the count reaches SamplesToAverage, the next event goes to the else
                        // branch. That event publishes the block and resets the count, and its own
                        // values are not averaged into any block.
                        DatasetCount++;
                    }
                    else // put data in the calibration bench
                    {
                        // Under the lock shared with AcquireDataCommand, the finished means are
                        // copied into the displayed Measure objects, and the counter restarts at
                        // zero for the next block.
                        lock(thisLock)
                        {
                            // data ready! display it!
                            DatasetCount = 0;

                            Pressure.EngineeringValue = _pressureAverage;
                            Pressure.RawValue = _pressureRawAverage;
                            Temperature.EngineeringValue = _temperatureAverage;
                            Temperature.RawValue = _temperatureRawAverage;
                            Conductivity.EngineeringValue = _conductivityAverage;
                            Conductivity.RawValue = _conductivityRawAverage;
                            TemperatureDouble.EngineeringValue = _temperatureDoubleAverage;
                            TemperatureDouble.RawValue = _temperatureDoubleRawAverage;
                            ConductivityDouble.EngineeringValue = _conductivityDoubleAverage;
                            ConductivityDouble.RawValue = _conductivityDoubleRawAverage;
                        }

                        // The means are cleared outside the lock. They are only used by this
                        // handler, which runs on the dispatcher thread.
                        _pressureAverage = 0;
                        _pressureRawAverage = 0;
                        _temperatureAverage = 0;
                        _temperatureRawAverage = 0;
                        _conductivityAverage = 0;
                        _conductivityRawAverage = 0;
                        _temperatureDoubleAverage = 0;
                        _temperatureDoubleRawAverage = 0;
                        _conductivityDoubleAverage = 0;
                        _conductivityDoubleRawAverage = 0;

                        // Acquire is turned on again once a new average is on display, after
                        // AcquireDataCommand turned it off for the previous row.
                        if (!AcquireIsEnabled)
                            AcquireIsEnabled = true;
                    }
                }
            }), new object[] { });
        }

        #endregion

        #region Controls helpers

        /// <summary>
        /// Initializer
        /// </summary>
        private void Initialize()
        {
            // Fill data
            AcquiredMeasures = new ObservableCollection<AcquiredMeasure>();

            // The COM port list starts empty and is filled by BuildCOMPortCollection, which is
            // bound to the mouse-down command.
            AvailableCOMPorts = new ObservableCollection<string>();
            // The baudrates are kept as strings, and ConnectDataSourceCommand converts the
            // selected one with Convert.ToInt32.
            Baudrates = new ObservableCollection<string>() { "300", "600", "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" };
            // The order of this list sets the order in the datasource selector; every entry must
            // match one of the constants checked in ConnectDataSourceCommand.
            Datasources = new ObservableCollection<string>() { OS3XXCTD, OS307OEMT, OS307OEMC, OS307OEMTP };
            // Addresses 1 to 9 are offered as strings and passed unchanged to DataSourceAddress.
            DatasourceAddresses = new ObservableCollection<string>() { @"1", @"2", @"3", @"4", @"5", @"6", @"7", @"8", @"9" };

            // Commands
            ConnectCommand = new RelayCommand(ConnectDataSourceCommand);
            // Each command has its handler attached before the view uses it.
            AcquireCommand = new RelayCommand(AcquireDataCommand);
            DeleteCommand = new RelayCommand(DeleteMeasureCommand);
            SaveCommand = new RelayCommand(SaveMeasuresCommand);
            PreviewMouseLeftButtonDownCommand = new RelayCommand(BuildCOMPortCollection);
            HelpCommand = new RelayCommand(HelpDialogCommand);

            // Physical values
            Pressure = new Measure(0, 0);
            // All five measures start at zero, so AcquireDataCommand can read them even before the
            // first block is published.
            Temperature = new Measure(0, 0);
            Conductivity = new Measure(0, 0);
            TemperatureDouble = new Measure(0, 0);
            ConductivityDouble = new Measure(0, 0);

            // Calibration (Average of samples) parameters
            SamplesToAverage = 100;

            // Init
            CurrentDatasource = OS3XXCTD;
            // These defaults go through the property setters. With no port chosen yet, Connect
            // stays disabled, and the OS3xx default hides the address field.
            CurrentBaudrate = "9600";
            CurrentDatasourceAddress = "1";

            // Connect to data service
            _dataService = new DataService.DataService();

            // Register for data from the service
            _dataServiceNotify = new DataServiceNotify();
            // All handlers are attached before Subscribe is called, so the subscription result is
            // not missed even if the service reports it during the call.
            _dataServiceNotify.OnSubscribeEvent += new DataServiceNotify.OnSubscribeEventHandler(_dataServiceNotify_OnSubscribeEvent);
            _dataServiceNotify.OnUnsubscribeEvent += new DataServiceNotify.OnUnsubscribeEventHandler(_dataServiceNotify_OnUnsubscribeEvent);

            // The connect, disconnect and data handlers live for the whole subscription and are
            // removed together in _dataServiceNotify_OnUnsubscribeEvent.
            _dataServiceNotify.OnConnectEvent += new DataServiceNotify.OnConnectEventHandler(_dataServiceNotify_OnConnectEvent);
            _dataServiceNotify.OnDisconnectEvent += new DataServiceNotify.OnDisconnectEventHandler(_dataServiceNotify_OnDisconnectEvent);
            _dataServiceNotify.OnChangeOfSourceDataEvent += new DataServiceNotify.OnChangeOfSourceDataHandler(_dataServiceNotify_OnChangeOfSourceDataEvent);

            // Subscribe
            Subscribe(_dataServiceNotify);

            // Get the column grid object and manipulate to enable/disable
            GridColumns = Application.Current.MainWindow.FindName("List") as GridView;
            // temp
            DoubleTempColumn = GridColumns.Columns[4];
            // cond
            DoubleCondColumn = GridColumns.Columns[5];
            // save then remove
            GridColumns.Columns.RemoveAt(5);
            // Both extra columns are saved first and then taken out, index 5 before index 4, so
            // the grid starts with the base columns only. The main window must already exist and
            // contain a GridView named "List" with at least six columns, or this code throws.
            GridColumns.Columns.RemoveAt(4);
        }

        /// <summary>
        /// Dispose object
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes directly and resets the flag right away, without waiting for the
            // service's unsubscribe event.
            if (isSubscribed && _dataService != null)
            {
                _dataService.Unsubscribe();
                isSubscribed = false;
                // Once the service is cleared, every later Connect, Disconnect, Subscribe or
                // Unsubscribe call does nothing, because each one checks _dataService for null.
                _dataService = null;
            }
        }

        #endregion
    }
}
