using System;
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Logging.Models.Enums;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Common.Logging.Interfaces
{
    /// <summary>
    /// Writes structured (analytics) log entries made of an action, an object and a trigger plus extra fields.
    /// </summary>
    [InheritedExport]
    public interface IStructuredLogging
    {
        IStructuredLogEntry Create(ActionLogFieldValues action, ObjectLogFieldValues @object, TriggerLogFieldValues trigger);

        void LogException(Exception exception);

        void LogUserClicksOnContextMenu(LorvinoFeatureName featureName, LorvinoDescriptor lorvinoDescriptor);
    }
}
