/*
 * A MEF-exported processor for legacy logs. GetLogEntries turns base64 log data into entries, and
 * ProcessLog handles those entries for a source and an Oid.
 */
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.Interfaces
{
    [InheritedExport]
    public interface ILegacyLogProcessor
    {
        void ProcessLog(LegacySourceFieldValues source, Oid oid, LegacyLogMessageData[] logMessages);

        LegacyLogMessageData[] GetLogEntries(string logDataBase64);
    }
}
