/*
 * Builds entries for messages from legacy sources, tagged with the source and the raw data. The
 * entries write through the shared logging manager when the caller logs them.
 */
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Desktop.Utils.Logging
{
    /// <summary>
    /// Makes structured log entries for the log file the logging manager keeps.
    /// </summary>
    public class LogObjectFactory : ILogObjectFactory
    {
        private readonly LoggingManager loggingManager;

        public LogObjectFactory(ILoggingManager loggingManager)
        {
            // The cast means only LoggingManager can be injected, since StructuredLogEntry needs
            // that concrete class to write its line.
            this.loggingManager = (LoggingManager)loggingManager;
        }

        public IStructuredLogEntry CreateLegacyLogEntry(LegacySourceFieldValues source, string data)
        {
            return new StructuredLogEntry(this.loggingManager)
                .WithField("legacy_source", source)
                .WithField("data", data);
        }
    }
}
