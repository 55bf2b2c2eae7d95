using System;
using System.Diagnostics;
using System.IO;
using OceanSevenCalibration.Logger;
using Xunit;

namespace OceanSevenCalibration.Tests
{
    public class LogTests
    {
        [Fact]
        public void LogRoutineAppendsMessageAndExceptionToTheLogFile()
        {
            // LoggingStatus.Config beside the test assembly enables logging. The logger's folder check
            // looks for backslashes, so on Linux the file must exist first.
            string path = Path.Combine(Path.GetTempPath(), "OceanSevenCalibrationLog-" + Guid.NewGuid() + ".txt");
            File.WriteAllText(path, string.Empty);
            Log.LogFilePath = path;
            Exception thrown;
            try { throw new InvalidOperationException("port lost"); }
            catch (Exception e) { thrown = e; }

            try
            {
                Assert.True(Log.LogRoutine(EventLogEntryType.Error, "[Test] - first", thrown));
                Assert.True(Log.LogRoutine(EventLogEntryType.Information, "[Test] - second"));

                string text = File.ReadAllText(path);
                Assert.Contains("Message\t\t: [Test] - first", text);
                Assert.Contains("Error: port lost", text);
                Assert.Contains("Stack Trace\t: ", text);
                Assert.True(text.IndexOf("[Test] - second", StringComparison.Ordinal) > text.IndexOf("port lost", StringComparison.Ordinal));
            }
            finally
            {
                Log.LogFilePath = string.Empty;
                File.Delete(path);
            }
        }
    }
}
