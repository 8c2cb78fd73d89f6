using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Downloads the online version of a presentation.
    /// </summary>
    [InheritedExport]
    public interface IDownloadCommand : ISyncCommand
    {
    }
}
