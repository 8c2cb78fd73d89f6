// Stand-in for the online service's file downloads (IBinaryDownloaderService): the files are in its folder.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace OnlineService
{
    /// <summary>
    /// A URL names a file in the stand-in's folder (see OnlineServiceFolder.PathOf).
    /// </summary>
    public class BinaryDownloaderService : IBinaryDownloaderService
    {
        private readonly string root;

        public BinaryDownloaderService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<byte[]> DownloadBytesAsync(string url)
        {
            string path = OnlineServiceFolder.PathOf(this.root, url);

            return Task.FromResult(File.Exists(path) ? File.ReadAllBytes(path) : null);
        }

        public async Task<ServiceRequestResult<string>> DownloadMediaAsync(string url, string filePath, CancellationToken cancellationToken = default(CancellationToken), Action<DownloadProgress> progressCallback = null, bool overwrite = true)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (overwrite || !File.Exists(filePath))
            {
                byte[] content = await DownloadBytesAsync(url);
                if (content == null)
                {
                    return new ServiceRequestResult<string>();
                }

                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllBytes(filePath, content);
            }

            // Progress is reported only once, at 100, even when an existing file was kept.
            progressCallback?.Invoke(new DownloadProgress(100, new FileInfo(filePath).Length));
            return new ServiceRequestResult<string> { Content = filePath, ContentAsString = filePath };
        }
    }
}
