using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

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

        /// <summary>
        /// Saves the media at the URL into the file, telling how far it has got; an existing file is kept
        /// unless overwrite is set. The result holds the file's path when it succeeded.
        /// </summary>
        Task<ServiceRequestResult<string>> DownloadMediaAsync(string url, string filePath, CancellationToken cancellationToken = default(CancellationToken), Action<DownloadProgress> progressCallback = null, bool overwrite = true);
    }
}
