using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Logging.Models.LogFields;

namespace JalleRio.Windows.Common.Logging.Interfaces
{
    /// <summary>
    /// Makes the log entries that are not built field by field by their callers.
    /// </summary>
    [InheritedExport]
    public interface ILogObjectFactory
    {
        /// <summary>
        /// An entry carrying a batch of the editor page's messages, as JSON compressed with zlib in base64.
        /// </summary>
        IStructuredLogEntry CreateLegacyLogEntry(LegacySourceFieldValues source, string data);
    }
}
