/*
 * Finds the FLV videos referenced in the XML content, converts each one to MP4 and downloads the
 * result into the media library folder of the descriptor's Lid. It returns a map from each
 * original FLV URL to the new media entity. Videos are handled one at a time, and each is a
 * convert-then-download pair. Progress is nested: the caller's observer gets one slot per video,
 * and each video's slot is split into a conversion half and a download half. The media library
 * path links the steps, because the source FLV is read from it and the MP4 is saved into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using Lorvino.Desktop.Interfaces;

namespace Lorvino.Desktop.Utils.IO
{
    public class CoreFlvConverter : ICoreFlvConverter
    {
        /// <summary>
        /// Host, Guid and extension; the N format writes the Guid as 32 hex digits without hyphens.
        /// </summary>
        private const string LOCAL_MEDIA_URL_FORMAT = "http://{0}/{1:N}{2}";

        private readonly IFlvConverter flvConverter;
        private readonly ICoreLorvinoXmlProcessor lorvinoXmlProcessor;
        private readonly IMediaStore mediaStore;
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly IMediaManager mediaManager;

        public CoreFlvConverter(IFlvConverter flvConverter, ICoreLorvinoXmlProcessor lorvinoXmlProcessor, IMediaStore mediaStore, IBinaryDownloaderService binaryDownloaderService, IMediaManager mediaManager)
        {
            this.flvConverter = flvConverter;
            this.lorvinoXmlProcessor = lorvinoXmlProcessor;
            this.mediaStore = mediaStore;
            this.binaryDownloaderService = binaryDownloaderService;
            this.mediaManager = mediaManager;
        }

        public async Task<Dictionary<string, UploadMediaEntity>> ConvertAllToMp4Async(LorvinoDescriptor lorvinoDescriptor, string lorvinoXmlContent, CancellationToken cancellationToken, IObserver<double> progressObserver)
        {
            var convertedVideos = new Dictionary<string, UploadMediaEntity>();
            // Entries sharing a URL are collapsed to the first, so each video is converted once
            // and the Add below never meets a duplicate key. For example, two references to
            // "a.flv" give one conversion and one map entry.
            var flvVideos = lorvinoXmlProcessor.CollectMediaObjects(lorvinoXmlContent).Where(IsFlv).GroupBy(media => media.Url).Select(sameVideo => sameVideo.First()).ToArray();

            for (var i = 0; i < flvVideos.Length; i++)
            {
                var flvMediaEntity = flvVideos[i];
                // The observer hands NotifyProgress the video index and the total count, so this
                // video reports into its own slot of the overall progress.
                IObserver<double> singleVideoProgressObserver = Observer.Create<double>(progress => progressObserver.NotifyProgress(progress, i, flvVideos.Length));
                // Awaiting here keeps conversions sequential, and the same cancellation token
                // reaches both conversion and download.
                var convertedMediaResult = await ConvertFlvAndDownloadResultAsync(lorvinoDescriptor.Lid, flvMediaEntity, cancellationToken, singleVideoProgressObserver);
                convertedVideos.Add(convertedMediaResult.Key, convertedMediaResult.Value);
            }

            return convertedVideos;
        }

        private async Task<KeyValuePair<string, UploadMediaEntity>> ConvertFlvAndDownloadResultAsync(Lid lid, UploadMediaEntity flvMediaEntity, CancellationToken cancellationToken, IObserver<double> progressObserver)
        {
            // Conversion reports as step 0 of 2 and download as step 1 of 2, so one video's
            // progress spans both phases.
            IObserver<double> flvToMp4ConversionProgressObserver = Observer.Create<double>(progress => progressObserver.NotifyProgress(progress, 0, 2));
            var conversionResultUrl = await ConvertFlvToMp4Async(lid, flvMediaEntity, cancellationToken, flvToMp4ConversionProgressObserver);
            // The entity is built before the download because its FileName decides where the MP4
            // is saved.
            var convertedMedia = CreateMediaEntity(flvMediaEntity, conversionResultUrl);
            IObserver<double> mediaDownloadProgressObserver = Observer.Create<double>(progress => progressObserver.NotifyProgress(progress, 1, 2));
            await DownloadMedia(lid, convertedMedia, conversionResultUrl, cancellationToken, mediaDownloadProgressObserver);
            // The key is the original FLV URL, so callers can find the replacement for each source
            // reference.
            return new KeyValuePair<string, UploadMediaEntity>(flvMediaEntity.Url, convertedMedia);
        }

        private async Task DownloadMedia(Lid lid, UploadMediaEntity convertedMedia, string conversionResultUrl, CancellationToken cancellationToken, IObserver<double> progressObserver)
        {
            // ProgressValue is divided by 100 before it is forwarded to the download-phase
            // observer.
            Action<DownloadProgress> downloadProgressCallback = progress => { progressObserver.OnNext(progress.ProgressValue / 100); };

            // The MP4 goes into the same library folder the FLV was read from, under the converted
            // entity's file name.
            string saveFilePath = Path.Combine(mediaStore.GetMediaLibraryPath(lid), convertedMedia.FileName);
            await binaryDownloaderService.DownloadMediaAsync(conversionResultUrl, saveFilePath, cancellationToken, downloadProgressCallback, false);
        }

        private UploadMediaEntity CreateMediaEntity(UploadMediaEntity originalMediaEntity, string conversionResultUrl)
        {
            var convertedMediaUrl =
                mediaManager.IsLocalUrl(originalMediaEntity.Url)
                    ? string.Format(LOCAL_MEDIA_URL_FORMAT, "local.assets.example", Guid.NewGuid(), ".mp4")
                    : conversionResultUrl;
            var convertedMedia = mediaManager.CreateMediaEntity(convertedMediaUrl).ToUploadMediaEntity();
            // Copying ResourceId lets the converted entity stand in for the original resource.
            convertedMedia.ResourceId = originalMediaEntity.ResourceId;
            return convertedMedia;
        }

        private async Task<string> ConvertFlvToMp4Async(Lid lid, UploadMediaEntity flvMediaEntity, CancellationToken cancellationToken, IObserver<double> progressObserver)
        {
            // The converter works on the local copy of the FLV in the Lid's media library, not on
            // its URL.
            var flvMediaContentPath = Path.Combine(mediaStore.GetMediaLibraryPath(lid), flvMediaEntity.FileName);
            return await flvConverter.ConvertToMp4Async(flvMediaContentPath, cancellationToken, progressObserver);
        }

        private bool IsFlv(MediaEntity mediaEntity)
        {
            // The suffix test ignores case, so ".FLV" matches. A URL with anything after ".flv",
            // such as a query string, does not.
            return mediaEntity.Url.EndsWith(".flv", StringComparison.OrdinalIgnoreCase);
        }
    }
}
