using System;
using System.ComponentModel.Composition;
using System.IO;
using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Desktop.Utils.Logging
{
    /// <summary>
    /// Keeps the program's log file: one file per log category in the user's local application data.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LoggingManager : ILoggingManager
    {
        private const string DefaultCategory = "desktop";

        private readonly object writeLock = new object();

        public LoggingManager()
        {
            Initialize(DefaultCategory);
        }

        public string LogFilePath { get; private set; }

        public void Initialize(string logCategory)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JalleRio", "Logs");
            LogFilePath = Path.Combine(folder, (string.IsNullOrEmpty(logCategory) ? DefaultCategory : logCategory) + ".log");
        }

        /// <summary>
        /// Appends one line to the log file; a log that cannot be written is dropped rather than failing the caller.
        /// </summary>
        public void WriteLine(string line)
        {
            lock (this.writeLock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                    File.AppendAllText(LogFilePath, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
