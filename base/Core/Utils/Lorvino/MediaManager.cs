using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Media entities of the URLs a product unifies: the file of a media is named by the hash of its unified
    /// URL with the URL's extension, so every copy of one media shares one file. Online media are downloaded
    /// into the presentation's store.
    /// </summary>
    public abstract class MediaManager : IMediaManager
    {
        private readonly IMediaStore mediaStore;
        private readonly IHashProvider hashProvider;
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly IConnectionHealthChecker connectionHealthChecker;

        protected MediaManager(IMediaStore mediaStore, IHashProvider hashProvider, IBinaryDownloaderService binaryDownloaderService, IConnectionHealthChecker connectionHealthChecker)
        {
            this.mediaStore = mediaStore;
            this.hashProvider = hashProvider;
            this.binaryDownloaderService = binaryDownloaderService;
            this.connectionHealthChecker = connectionHealthChecker;
        }

        /// <summary>
        /// The part of the URL that is the same in every copy of the media; null when the URL is not media.
        /// </summary>
        public abstract string CreateUnifiedMediaUrl(string url);

        public abstract bool IsLocalUrl(string url);

        /// <summary>
        /// Null when the URL is not media.
        /// </summary>
        public MediaEntity CreateMediaEntity(string url)
        {
            string unifiedUrl = this.CreateUnifiedMediaUrl(url);
            if (unifiedUrl == null)
            {
                return null;
            }

            return new MediaEntity
            {
                Url = url,
                UnifiedUrl = unifiedUrl,
                FileName = this.hashProvider.CalculateHash(unifiedUrl) + Path.GetExtension(unifiedUrl)
            };
        }

        public async Task DownloadMediaIfNotExistingAsync(Lid lid, MediaEntity mediaEntity)
        {
            if (!this.mediaStore.GetMediaFileNames(lid).Contains(mediaEntity.FileName))
            {
                await this.DownloadMediaAsync(lid, mediaEntity);
            }
        }

        /// <summary>
        /// Fails offline, for local media and when the download fails.
        /// </summary>
        public async Task<MediaDownloadResult> DownloadMediaAsync(Lid lid, MediaEntity mediaEntity)
        {
            var result = new MediaDownloadResult();
            if (!this.connectionHealthChecker.IsOnline || this.IsLocalUrl(mediaEntity.Url))
            {
                return result;
            }

            byte[] content = await this.binaryDownloaderService.DownloadBytesAsync(mediaEntity.Url);
            if (content != null)
            {
                result.Content = await this.mediaStore.AddLocalMediaBytes(lid, content, mediaEntity);
            }

            return result;
        }

        public async Task<DownloadMissingMediaResult> DownloadMissingOnlineMediaAsync(Lid lid, MediaEntity mediaEntity)
        {
            if (this.mediaStore.GetMediaFileNames(lid).Contains(mediaEntity.FileName))
            {
                return DownloadMissingMediaResult.AlreadyAvailable;
            }

            var result = await this.DownloadMediaAsync(lid, mediaEntity);
            return result.Content == null ? DownloadMissingMediaResult.Failed : DownloadMissingMediaResult.Downloaded;
        }
    }
}
