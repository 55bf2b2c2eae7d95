/*
 * Writes messages either to the Windows event log or to a text file, chosen by the static BLogType
 * flag. Before writing, every LogRoutine call looks for LoggingStatus.Config beside the
 * executable, and then at a path built by GetApplicationPath. It reads the file's LoggingEnabled
 * element. If the file is missing, or the element holds anything but 1, nothing is logged. File
 * logging appends one block per message to LogFilePath, or to LogFile.txt in the application
 * folder when no path is set. Errors are never thrown to the caller; they come back as a false
 * return.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;

namespace OceanSevenCalibration.Logger
{
    /// <summary>
    /// This class is used to log messages.Depending upon the settings defined in the configuration file the log is made in
    /// either the log file or in the Event Viewer of the system.
    /// </summary>
    public class Log
    {
        #region - Variables -
        /// <summary>
        /// An empty culture name gives the invariant culture, used by the ToString calls below.
        /// </summary>
        private static CultureInfo InvC = new CultureInfo("");

        /// <summary>
        /// false selects the text file and true the event log; App sets it from the /EventViewer
        /// switch.
        /// </summary>
        static bool _bLogType = false;

        /// <summary>
        /// Type of logging Mode
        /// </summary>
        public static bool BLogType
        {
            get { return _bLogType; }
            set { _bLogType = value; }
        }

        /// <summary>
        /// Empty means the default LogFile.txt found by GetLogFilePath; a non-empty path has its
        /// folder and file created on first write if missing.
        /// </summary>
        protected static string strLogFilePath = string.Empty;

        /// <summary>
        /// Gets/Sets File Path of Log
        /// </summary>
        public static string LogFilePath
        {
            get { return strLogFilePath; }
            set { strLogFilePath = value; }
        }

        static StreamWriter sw = null;
        #endregion

        #region - Routine -
        /// <summary>
        /// This method helps to log a message made by the application to the log file.
        /// </summary>
        /// <param name="entryType">Indicates that this is an information type message</param>
        /// <param name="entryMessage">The message text that needs to be logged</param>
        /// <param name="objException">The exception that is associated with the method, from where this is being called</param>
        /// <returns>true, if this method succeeds</returns>
        public static bool LogRoutine(EventLogEntryType entryType, string entryMessage, Exception objException = null)
        {
            // The mode is read once on entry, so a change to BLogType during a call only affects
            // later calls.
            bool bStatus = _bLogType;

            try
            {
                bool bEnabled = false;

                //To check whether logging is enabled or not
                bEnabled = CheckLoggingEnabled();

                // Disabled logging returns true, so callers cannot tell a skipped message from a
                // written one.
                if (!bEnabled)
                    return true;

                if (bStatus)//If the settings specify event viewer as the mode of logging then log to Event Viewer
                {
                    string strEventLogSource = "OceanSevenCalibration";

                    // SourceExists and CreateEventSource can throw when the process lacks rights
                    // to the event log; that exception is caught below, and the method returns
                    // false.
                    if (!EventLog.SourceExists(strEventLogSource))
                        EventLog.CreateEventSource(strEventLogSource, "Application");

                    EventLog objEventLog = new EventLog();
                    objEventLog.Source = strEventLogSource;

                    string strEventMessage = "Message: " + entryMessage;

                    // Source and TargetSite may be null, so each falls back to an empty string;
                    // the stack trace is written only in file mode.
                    if (objException != null)
                    {
                        strEventMessage += "\r\nSource: " + ((objException.Source != null) ? objException.Source.ToString(InvC) : "") + "\r\nMethod: "
                                    + ((objException.TargetSite != null) ? objException.TargetSite.Name.ToString(InvC) : "")
                                    + "\r\nInformation: " + objException.Message;
                    }

                    objEventLog.WriteEntry(strEventMessage, entryType);
                }
                else//Log the message to the log file
                {
                    if (!CustomLogRoutine(entryType, entryMessage, objException))
                        return false;
                }

                return true;
            }
            catch (Exception)
            {               
            }

            return false;
        }

        #region - Check Logging Enabled -
        private static bool CheckLoggingEnabled()
        {
            string strLoggingConfigPath = string.Empty;

            strLoggingConfigPath = GetLoggingStatusConfigFileName();

            // No config file in either location means logging is off.
            if (strLoggingConfigPath.Equals(string.Empty))
                return false;

            bool bValue = GetValueFromXml(strLoggingConfigPath);

            return bValue;
        }
        #endregion


        #region - GetLoggingStatusConfigFileName -
        /// <summary>
        /// Get the Logging configuration Status file Name
        /// </summary>
        /// <returns>filename along with path 
        /// Empty string if the file doesnot exist</returns>
        private static string GetLoggingStatusConfigFileName()
        {
            string strConfigFileName = System.AppDomain.CurrentDomain.BaseDirectory + "LoggingStatus.Config";

            if (System.IO.File.Exists(strConfigFileName))
                return strConfigFileName;

            //For WebApps
            strConfigFileName = GetApplicationPath() + "LoggingStatus.Config";

            if (System.IO.File.Exists(strConfigFileName))
                return strConfigFileName;

            return string.Empty;
        }
        #endregion

        #region - GetValueFromXml -

        /// <summary>
        /// This function is used to check whether the Logging is enabled or not
        /// </summary>
        /// <returns>true if Logging is enabled</returns>
        private static bool GetValueFromXml(string strXmlPath)
        {
            const string strTagName = "LoggingEnabled";

            try
            {
                System.IO.FileStream objFileStream = new System.IO.FileStream(strXmlPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                XmlDocument xMLDoc = new XmlDocument();
                // A null resolver stops the loader from fetching external DTDs or entities
                // referenced by the file.
                xMLDoc.XmlResolver = null;
                using (objFileStream) xMLDoc.Load(objFileStream);
                XmlNodeList nodeList = xMLDoc.GetElementsByTagName(strTagName);
                // Only the first LoggingEnabled element anywhere in the document counts; if there
                // is none, Item(0) returns null, the dereference throws, and the catch returns
                // false.
                string strValue = nodeList.Item(0).InnerText.ToString(InvC);

                // Only the exact text 1 enables logging; values such as " 1", true or 2 all give
                // false.
                if (strValue.Equals("0"))
                    return false;
                else if (strValue.Equals("1"))
                    return true;

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region - CustomLogRoutine -

        /// <summary>
        /// This is the function that actually writes to the log file
        /// </summary>
        /// <param name="entryType">The type of entry that is to be sent</param>
        /// <param name="entryMessage">Information that is to be logged</param>
        /// <param name="objException">The exception object that is to be logged</param>
        /// <returns>True if the custom routine was executed correctly</returns>
        private static bool CustomLogRoutine(EventLogEntryType entryType, string entryMessage, Exception objException)
        {
            string strLogPath = string.Empty;

            // If GetLogFilePath fails it returns an empty string; the StreamWriter constructor
            // then throws inside WriteLog, which returns false.
            if (strLogFilePath.Equals(string.Empty))
            {
                strLogPath = GetLogFilePath();
            }
            else
            {
                if (!System.IO.File.Exists(strLogFilePath))
                {
                    if (!CheckDirectory(strLogFilePath))
                        return false;

                    // Opening with OpenOrCreate and closing at once leaves an empty file in place
                    // before the first append.
                    System.IO.FileStream objfStrmLog = new System.IO.FileStream(strLogFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
                    objfStrmLog.Close();
                }

                strLogPath = strLogFilePath;
            }

            bool bStatus = true;

            if (!WriteLog(strLogPath, entryType, entryMessage, objException))
            {
                bStatus = false;
            }

            return bStatus;
        }

        #endregion

        #region - Write Log -
        //Writer
  
        /// <summary>
        /// Writes the data to a text file.
        /// </summary>
        /// <param name="strPathName">Path of the file</param>
        private static bool WriteLog(string strPathName, EventLogEntryType entryType, string entryMessage, Exception objException)
        {
            bool bStatus = false;
            StreamWriter objStreamWriter = null;

            try
            {
                // The true argument appends, so the file grows across runs; a new writer is opened
                // and closed for every message.
                sw = objStreamWriter = new StreamWriter(strPathName, true);

                // Each entry is a block. It starts with the message. When an exception is given,
                // the source, the method, the entry type with the exception message, and the stack
                // trace follow. Then come the date, time, host name and a separator line.
                sw.WriteLine("Message\t\t: " + entryMessage);

                if (objException != null)
                {
                    sw.WriteLine("Source\t\t: " + ((objException.Source != null) ? objException.Source.ToString(InvC).Trim() : ""));
                    sw.WriteLine("Method\t\t: " + ((objException.TargetSite != null) ? objException.TargetSite.Name.ToString(InvC) : ""));
                    sw.WriteLine(entryType.ToString().Trim() + ": " + objException.Message.ToString(InvC).Trim());
                    sw.WriteLine("Stack Trace\t: " + ((objException.StackTrace != null) ? objException.StackTrace.ToString(InvC).Trim() : ""));
                }

                // Date and time use the current culture's short date and long time formats.
                sw.WriteLine("Date\t\t: " + DateTime.Now.ToShortDateString());
                sw.WriteLine("Time\t\t: " + DateTime.Now.ToLongTimeString());
                sw.WriteLine("Computer\t: " + Dns.GetHostName().ToString(InvC));
                sw.WriteLine("^^-------------------------------------------------------------------^^");

                sw.Flush();
                sw.Close();

                bStatus = true;
            }
            catch (Exception)
            {
                if (objStreamWriter != null)
                    objStreamWriter.Dispose();
                bStatus = false;
            }

            return bStatus;
        }

        #endregion

        #region - GetLogFilePath -

        /// <summary>
        /// gets the log file from the physical location under the application exe folder
        /// or the user has to set the log file path using a property
        /// </summary>
        private static string GetLogFilePath()
        {
            try
            {
                // A null RelativeSearchPath is treated as empty by string concatenation, leaving
                // just BaseDirectory.
                string strPath = System.AppDomain.CurrentDomain.BaseDirectory + System.AppDomain.CurrentDomain.RelativeSearchPath;
                string strLogFileName = strPath + "//LogFile.txt";

                if (System.IO.File.Exists(strLogFileName))
                    return strLogFileName;

                if (!CheckDirectory(strLogFileName))
                    return string.Empty;

                System.IO.FileStream objfStrmLog = new System.IO.FileStream(strLogFileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
                objfStrmLog.Close();

                return strLogFileName;
            }
            catch (Exception)
            {

            }
            return string.Empty;
        }

        #endregion

        #region - CheckDirectory -

        private static bool CheckDirectory(string strLogPath)
        {
            try
            {
                string strPath = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(strLogPath.Trim()));

                //If Directory dose not exist create the directory
                if (!System.IO.Directory.Exists(strPath))
                    System.IO.Directory.CreateDirectory(strPath);

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        #endregion

        #region - GetApplicationPath -

        private static string GetApplicationPath()
        {
            try
            {
                int x;
                int y;

                string strPath = System.AppDomain.CurrentDomain.BaseDirectory.ToString(InvC);
                // For BaseDirectory C:\App\bin\Debug\ the first cut drops the trailing backslash,
                // giving C:\App\bin\Debug. The second cut gives C:\App\bin. Removing bin then
                // leaves C:\App\, so the config is looked for as C:\App\LoggingStatus.Config.
                x = strPath.LastIndexOf("\\");

                string tmpPath = string.Empty;
                // If a cut finds no backslash after index 0, the partial path stays empty and the
                // result is empty, so the caller's second lookup is just the relative name
                // LoggingStatus.Config.
                if (x > 0)
                    tmpPath = strPath.Substring(0, x);

                y = tmpPath.LastIndexOf("\\");

                string tmpPath2 = string.Empty;
                if (y > 0)
                    tmpPath2 = tmpPath.Substring(0, y);

                string strFinalPath = tmpPath2.EndsWith("\\bin") ? tmpPath2.Substring(0, tmpPath2.Length - 3) : tmpPath2;

                return strFinalPath;
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        #endregion
        #endregion
    }
}
