using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// Handles the log messages the editor page sends.
    /// </summary>
    [InheritedExport]
    public interface IHsLoggerHandler
    {
    }
}
