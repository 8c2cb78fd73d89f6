using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Desktop.Utils.Logging
{
    /// <summary>
    /// The program's handler of the editor page's logger: writes the entries of the page's messages to the
    /// structured log.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LegacyLoggingManager : ILegacyLoggingManager, IHsLoggerHandler
    {
        public void Log(IStructuredLogEntry logEntry)
        {
            logEntry.Log();
        }
    }
}
