/*
 * Formats plain text lines as UTC timestamp, level and message, then appends them through the
 * logging manager, which drops any line it cannot write.
 */
using System;
using System.Globalization;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Desktop.Utils.Logging
{
    /// <summary>
    /// Writes plain messages to the log file the logging manager keeps.
    /// </summary>
    public class Logger : ILogger
    {
        private readonly LoggingManager loggingManager;

        public Logger(ILoggingManager loggingManager)
        {
            this.loggingManager = (LoggingManager)loggingManager;
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Error(string message, Exception exception)
        {
            // A null exception adds nothing. Otherwise the exception's ToString, stack trace
            // included, follows after a space.
            Write("ERROR", message + (exception == null ? string.Empty : " " + exception));
        }

        private void Write(string level, string message)
        {
            // The "o" format gives the round-trip ISO 8601 form, so the timestamp does not depend
            // on the user's culture.
            this.loggingManager.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:o} {1} {2}", DateTime.UtcNow, level, message));
        }
    }
}
