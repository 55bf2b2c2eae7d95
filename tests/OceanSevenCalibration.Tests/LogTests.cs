/*
 * Points Log at a fresh temp file, then logs an error with a thrown exception followed by an
 * information line. It checks the message, the exception text, the stack-trace label and their
 * order in the file, then opens the logging config with no sharing to show that no call left it
 * open. The finally block clears LogFilePath and deletes the file even when an assertion fails.
 */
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
            // LoggingStatus.Config beside the test assembly enables logging.
            string path = Path.Combine(Path.GetTempPath(), "OceanSevenCalibrationLog-" + Guid.NewGuid() + ".txt");
            Log.LogFilePath = path;
            Exception thrown;
            // Throwing and catching gives the exception a stack trace, which an exception that is
            // only constructed lacks.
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
                // The second message must come after the first call's exception text, so the
                // second call appended to the file instead of rewriting it.
                Assert.True(text.IndexOf("[Test] - second", StringComparison.Ordinal) > text.IndexOf("port lost", StringComparison.Ordinal));

                // Each call closes the config file it read: nothing else holds it now.
                using (new FileStream(Path.Combine(AppContext.BaseDirectory, "LoggingStatus.Config"), FileMode.Open, FileAccess.Read, FileShare.None)) { }
            }
            finally
            {
                // LogFilePath is set on the type itself, so it is cleared for whatever runs after
                // this test.
                Log.LogFilePath = string.Empty;
                File.Delete(path);
            }
        }
    }
}
