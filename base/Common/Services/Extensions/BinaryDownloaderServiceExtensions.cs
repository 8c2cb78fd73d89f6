using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;

namespace JalleRio.Windows.Common.Services.Extensions
{
    /// <summary>
    /// Text downloads over the binary downloader.
    /// </summary>
    public static class BinaryDownloaderServiceExtensions
    {
        /// <summary>
        /// The content at the URL read as UTF-8; null when the download fails.
        /// </summary>
        public static async Task<string> DownloadStringAsync(this IBinaryDownloaderService binaryDownloaderService, string url, CancellationToken cancellationToken)
        {
            byte[] content = await binaryDownloaderService.DownloadBytesAsync(url);
            cancellationToken.ThrowIfCancellationRequested();

            return content == null ? null : Encoding.UTF8.GetString(content);
        }
    }
}
