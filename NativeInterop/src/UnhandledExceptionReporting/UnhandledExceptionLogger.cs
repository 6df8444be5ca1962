/*
 * Records an unhandled exception by logging it through LogToStdOut and appending a timestamped
 * entry to "unhandle.log" in the executing assembly's directory. If building or writing that entry
 * throws, the handler falls back to logging both the write error and the original event. A failure
 * there is caught once more and logged, with its text truncated to a bounded length.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using File = System.IO.File;
using LogLevel = VCLib.Common.Logging.LogLevel;

namespace UnhandledExceptionReporting
{
    public partial class UnhandledExceptionLogger : IHostedService
    {
        private readonly ILogger logger;
        public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                LogToStdOut(e.ToString(), "unhandled", LogLevel.Error);
                string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // AppendText creates the file if absent, and disposing the writer closes it after
                // each entry.
                using (StreamWriter sw = File.AppendText(Path.Combine(assemblyDirectory, "unhandle.log")))
                {
                    sw.WriteLine(DateTime.Now);
                    sw.WriteLine("Exception stack trace: {0}", e);
                    // ExceptionObject is null-checked so a missing exception prints "<NULL>"
                    // instead of throwing.
                    sw.WriteLine("Exception object: {0}", e.ExceptionObject == null ? "<NULL>" : e.ExceptionObject.ToString());
                    sw.WriteLine("IsTerminating: {0}", e.IsTerminating);
                    sw.WriteLine();
                }
            }
            catch(Exception writeError)
            {
                try
                {
                    LogToStdOut(writeError.ToString(), "unhandled", LogLevel.Error);
                    LogToStdOut("UnhandledException:" + e, "unhandled", LogLevel.Error);
                }
                catch(Exception stdOutError)
                {
                    string message = "Starter: " + stdOutError;
                    // Messages longer than (1 << 15) - 2 = 32766 characters are cut to their first
                    // 32766, so a 40000-character message keeps 32766.
                    LogToStdOut("SDW Server: " + message.Substring(0, message.Length > (1 << 15) - 2 ? (1 << 15) - 2 : message.Length), "unhandled", LogLevel.Error);
                }
            }
        }
    }
}
