/*
 * A MEF-exported updater that downloads missing styles asynchronously, with an optional
 * cancellation token.
 */
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

namespace JalleRio.Windows.Desktop.Interfaces
{
    [InheritedExport]
    public interface IStyleUpdater
    {
        Task DownloadMissingStylesAsync();

        Task DownloadMissingStylesAsync(CancellationToken cancellationToken);
    }
}
