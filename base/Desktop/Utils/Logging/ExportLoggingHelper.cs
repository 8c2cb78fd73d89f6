/*
 * Turns the start, success and failure of an export into structured log entries. One private
 * helper builds each entry with the same action, object and trigger fields, the process name, the
 * export type and the presentation's ids, and the entry is then logged. Success and failure are
 * both logged as a completed action and told apart by their status. A failure also carries its
 * error message.
 */
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Desktop.Utils.Logging
{
    /// <summary>
    /// Logs each step of an export as an entry of the "export" process, with the kind of file and the presentation.
    /// </summary>
    public class ExportLoggingHelper : IExportLoggingHelper
    {
        private readonly IStructuredLogging structuredLogging;

        public ExportLoggingHelper(IStructuredLogging structuredLogging)
        {
            this.structuredLogging = structuredLogging;
        }

        public void LogExportProcessStarted(ExportType exportType, LorvinoDescriptor lorvinoDescriptor)
        {
            // The start is logged without a status, at info level.
            Create(ActionLogFieldValues.Initiated, exportType, lorvinoDescriptor).Log();
        }

        public void LogExportProcessSucceeded(ExportType exportType, LorvinoDescriptor lorvinoDescriptor)
        {
            Create(ActionLogFieldValues.Completed, exportType, lorvinoDescriptor).LogWithStatus(StatusLogFieldValues.Success);
        }

        public void LogExportProcessFailed(ExportType exportType, LorvinoDescriptor lorvinoDescriptor, string errorMessage)
        {
            // The Fail status makes the entry be written at error level.
            Create(ActionLogFieldValues.Completed, exportType, lorvinoDescriptor).WithErrorMessage(errorMessage).LogWithStatus(StatusLogFieldValues.Fail);
        }

        /// <summary>
        /// The trigger is always User and the object always Lorvino. A null descriptor leaves oid
        /// and lid null rather than throwing.
        /// </summary>
        private IStructuredLogEntry Create(ActionLogFieldValues action, ExportType exportType, LorvinoDescriptor lorvinoDescriptor)
        {
            return this.structuredLogging.Create(action, ObjectLogFieldValues.Lorvino, TriggerLogFieldValues.User)
                                         .WithField("process", "export")
                                         .WithField("export_type", exportType)
                                         .WithLorvinoIds(lorvinoDescriptor);
        }
    }
}
