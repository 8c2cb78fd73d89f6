using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Keeps the media files of the presentations on this machine.
    /// </summary>
    [InheritedExport]
    public interface IMediaStore
    {
    }
}
