using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Downloads files from the network.
    /// </summary>
    [InheritedExport]
    public interface IBinaryDownloaderService
    {
        /// <summary>
        /// The content at the URL; null when the download fails.
        /// </summary>
        Task<byte[]> DownloadBytesAsync(string url);
    }
}
