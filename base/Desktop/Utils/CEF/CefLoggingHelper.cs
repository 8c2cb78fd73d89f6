using System;
using System.IO;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The browser engine's log files: one a run, in a folder of the temporary directory, kept for a week.
    /// </summary>
    public static class CefLoggingHelper
    {
        private const string LogFilePattern = "cef_*.log";
        private static readonly TimeSpan LogFileLifetime = TimeSpan.FromDays(7);

        private static string LogFolderPath
        {
            get { return Path.Combine(Path.GetTempPath(), "CefLogs"); }
        }

        public static void DeleteOldLogFiles()
        {
            if (!Directory.Exists(LogFolderPath))
            {
                return;
            }

            DateTime oldest = DateTime.UtcNow - LogFileLifetime;
            foreach (string logFile in Directory.GetFiles(LogFolderPath, LogFilePattern))
            {
                try
                {
                    if (File.GetLastWriteTimeUtc(logFile) < oldest)
                    {
                        File.Delete(logFile);
                    }
                }
                catch (IOException)
                {
                    // Still written by another engine process: left for the next run.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        /// <summary>
        /// Warnings and errors, to a new file named after the start time.
        /// </summary>
        public static CefLogConfig GetLogConfig()
        {
            Directory.CreateDirectory(LogFolderPath);
            string logFileName = LogFilePattern.Replace("*", DateTime.Now.ToString("yyyyMMdd_HHmmss"));

            return new CefLogConfig(CefLogSeverity.Warning, Path.Combine(LogFolderPath, logFileName));
        }
    }
}
