using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Logging.Interfaces
{
    /// <summary>
    /// Writes plain text lines to the program's log.
    /// </summary>
    [InheritedExport]
    public interface ILogger
    {
        void Info(string message);

        void Error(string message, Exception exception);
    }
}
