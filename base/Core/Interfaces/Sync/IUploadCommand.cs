using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Uploads the local content of a presentation.
    /// </summary>
    [InheritedExport]
    public interface IUploadCommand : ISyncCommand
    {
    }
}
