/*
 * Starts structured log entries with the action, object and trigger fields. It also writes two
 * kinds of entry directly: an exception report at error level and a context-menu click on a
 * presentation. Every entry it makes writes through the one logging manager injected here.
 */
using System;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.Enums;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Desktop.Utils.Logging
{
    /// <summary>
    /// Writes structured log entries, one JSON object a line, to the log file the logging manager keeps.
    /// </summary>
    public class StructuredLogging : IStructuredLogging
    {
        private readonly LoggingManager loggingManager;

        public StructuredLogging(ILoggingManager loggingManager)
        {
            // The cast lets entries be handed the concrete LoggingManager; any other
            // ILoggingManager implementation throws here.
            this.loggingManager = (LoggingManager)loggingManager;
        }

        public IStructuredLogEntry Create(ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger)
        {
            return new StructuredLogEntry(this.loggingManager)
                .WithField("action", action.ToString())
                .WithField("object", @object.ToString())
                .WithField("trigger", trigger.ToString());
        }

        public void LogException(Exception exception)
        {
            // A null exception still writes an error entry, with null exception and message
            // fields. Otherwise the message holds the full ToString, stack trace included.
            new StructuredLogEntry(this.loggingManager)
                .WithField("exception", exception?.GetType().FullName)
                .WithErrorMessage(exception?.ToString())
                .LogError();
        }

        public void LogUserClicksOnContextMenu(LorvinoFeatureName featureName, LorvinoDescriptor lorvinoDescriptor)
        {
            // The trigger here is Click, unlike the User trigger the export and login helpers use.
            Create(ActionLogFieldValues.Click, ObjectLogFieldValues.Lorvino, TriggerLogFieldValues.Click)
                .WithField("context_menu_item", featureName)
                .WithLorvinoIds(lorvinoDescriptor)
                .Log();
        }
    }
}
