using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Logging.Interfaces
{
    /// <summary>
    /// Writes the entries of the editor page's messages.
    /// </summary>
    [InheritedExport]
    public interface ILegacyLoggingManager
    {
        void Log(IStructuredLogEntry logEntry);
    }
}
