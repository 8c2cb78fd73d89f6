/*
 * A MEF-exported, disposable resource handler for legacy flash logs, tagged with a process id.
 */
using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    [InheritedExport]
    public interface IFlashLegacyLogHandler : IResourceHandler, IDisposable
    {
        string ProcessId { get; set; }
    }
}
