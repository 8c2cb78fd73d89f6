using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// Writes the structured log entries of exporting a presentation to a file.
    /// </summary>
    [InheritedExport]
    public interface IExportLoggingHelper
    {
        void LogExportProcessStarted(ExportType exportType, LorvinoDescriptor lorvinoDescriptor);

        void LogExportProcessSucceeded(ExportType exportType, LorvinoDescriptor lorvinoDescriptor);

        void LogExportProcessFailed(ExportType exportType, LorvinoDescriptor lorvinoDescriptor, string errorMessage);
    }
}
