/*
 * Uploads one local Lorvino as a series of steps, mostly run through the sync utility, which all
 * read and write the command's State. The steps are an optional hash check, notifying editors,
 * reading the XML, checking and uploading media, creating the remote Lorvino when it is missing,
 * uploading the XML, saving the descriptor, then thumbnails and folder placement.
 * State.LorvinoNotExist, set by the hash check, decides both whether editors are notified and
 * whether a remote Lorvino is created. Beyond the base command, .flv media go through a converter,
 * and each uploaded file is copied or re-downloaded into the local media library under its new
 * name.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Extensions;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Media;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.Utils.Sync;
using Lorvino.Desktop.Interfaces.Lorvino;

namespace Lorvino.Desktop.Utils.Sync
{
    /// <summary>
    /// This specialized UploadCommand is needed, to save media files from online prezis into local prezis.
    /// This step is needed, because the online base has no knowledge of local media files.
    /// </summary>
    public class CoreUploadCommand : UploadCommand<UploadCommandState>
    {
        /// <summary>
        /// Percentages reported after the steps, rising in run order: 5, 15, 25, 80, 85, 90, 95.
        /// Conditional steps leave their value unreported.
        /// </summary>
        private const double VersionCheckProgressPercentage = 5;

        private const double NotifyOnlineEditorsAboutTheUploadProgressPercentage = 15;
        /// <summary>
        /// Set only from the constructor argument. When it is true, RunSyncProcessAsync runs no
        /// version check.
        /// </summary>
        public bool ForceUpload { get; }

        private const double CheckOnlineMediaAvailabilityProgressPercentage = 25;
        /// <summary>
        /// These override base-class values, and RunSyncProcessAsync reports the same values after
        /// the matching steps.
        /// </summary>
        public override double OnlineMediaAvailabilityProgressPercentage => CheckOnlineMediaAvailabilityProgressPercentage;

        private const double MediaUploadProgressPercentage = 80;
        public override double LocalMediaUploadProgressPercentage => MediaUploadProgressPercentage;

        private const double CreateRemoteLorvinoProgressPercentage = 85;

        private const double XmlUploadProgressPercentage = 90;

        private const double ThumbnailsUploadProgressPercentage = 95;

        /// <summary>
        /// These fields repeat dependencies that are also passed to the base constructor, so this
        /// class's overrides can use them directly.
        /// </summary>
        private readonly ILorvinoService lorvinoService;
        private readonly ICoreLorvinoStore lorvinoStore;
        private readonly ILorvinoXmlService lorvinoXmlService;
        private readonly ICoreLorvinoXmlProcessor lorvinoXmlProcessor;
        private readonly IMeetingService meetingService;
        private readonly ICompressionLibrary compressionLibrary;
        private readonly ILorvinoSyncUtility syncUtility;
        private readonly IRemoteLorvinoFilter remoteLorvinoFilter;
        private readonly IFlvConverter flvConverter;
        private readonly IFileManager fileManager;
        private readonly IMediaManager mediaManager;
        private readonly IMediaStore mediaStore;
        private readonly IBinaryDownloaderService binaryDownloaderService;

        /// <summary>
        /// The base always receives TriggerLogFieldValues.Userinterface and false, whatever
        /// forceUpload is; forceUpload reaches only ForceUpload.
        /// </summary>
        public CoreUploadCommand(ILorvinoService lorvinoService, ICoreLorvinoStore lorvinoStore, ILorvinoXmlService lorvinoXmlService, IPreviewUploaderService previewUploaderService, IMediaUploaderService mediaUploaderService, ICoreLorvinoXmlProcessor lorvinoXmlProcessor,
            IMediaManager mediaManager, IMediaStore mediaStore, ICompressionLibrary compressionLibrary, IFileManager fileManager, IThumbnailImageCache thumbnailImageCache, IStructuredLogging structuredLogging, IMeetingService meetingService, IFolderStore folderStore, IKeyGenerator keyGenerator, ILorvinoSyncUtility syncUtility,
            IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover, IMediaUploader mediaUploader, IRemoteLorvinoFilter remoteLorvinoFilter, LorvinoDescriptor lorvinoDescriptor, bool forceUpload, IFlvConverter flvConverter,
            IBinaryDownloaderService binaryDownloaderService
        ) :
            base(lorvinoService, lorvinoStore, lorvinoXmlService, previewUploaderService, mediaUploaderService, mediaManager, mediaStore, compressionLibrary, fileManager, thumbnailImageCache, structuredLogging, folderStore, keyGenerator, syncUtility, unneededRemoteLorvinoRemover, mediaUploader, lorvinoDescriptor, TriggerLogFieldValues.Userinterface, false)
        {
            this.lorvinoService = lorvinoService;
            this.lorvinoStore = lorvinoStore;
            this.lorvinoXmlService = lorvinoXmlService;
            this.lorvinoXmlProcessor = lorvinoXmlProcessor;
            this.compressionLibrary = compressionLibrary;
            this.meetingService = meetingService;
            this.syncUtility = syncUtility;
            this.remoteLorvinoFilter = remoteLorvinoFilter;
            this.fileManager = fileManager;
            this.mediaManager = mediaManager;
            this.mediaStore = mediaStore;
            this.binaryDownloaderService = binaryDownloaderService;
            ForceUpload = forceUpload;
            this.flvConverter = flvConverter;
        }

        public override async Task RunSyncProcessAsync()
        {
            // With ForceUpload the hash check is skipped, so LorvinoNotExist keeps its initial
            // value and an online change is overwritten without a HashCheckFailed result.
            if (!ForceUpload)
            {
                // check if we can upload, or need a download
                await syncUtility.RunStepAsync(this, CheckOnlineLorvinoHashAsync, throwIfCancellationRequested: false);
                NotifyProgressIfNotCancelledNorPaused(VersionCheckProgressPercentage);
            }

            // Editors are notified only when the hash check did not mark the Lorvino as missing
            // online.
            if (!State.LorvinoNotExist)
            {
                await syncUtility.RunStepAsync(this, NotifyOnlineEditorsAboutTheUploadAsync, throwIfCancellationRequested: true);
                NotifyProgressIfNotCancelledNorPaused(NotifyOnlineEditorsAboutTheUploadProgressPercentage);
            }

            await syncUtility.RunStepAsync(this, ReadLorvinoXmlAsync, throwIfCancellationRequested: false);

            await syncUtility.RunStepAsync(this, CheckOnlineMediaAvailabilityAsync, throwIfCancellationRequested: false);
            NotifyProgressIfNotCancelledNorPaused(OnlineMediaAvailabilityProgressPercentage);

            // Media goes up before the XML because uploading rewrites media URLs inside
            // State.LorvinoXml, and the XML upload must carry those URLs.
            await UploadMediaFilesAsync();
            NotifyProgressIfNotCancelledNorPaused(LocalMediaUploadProgressPercentage);

            // The remote Lorvino is created after media upload, and only when the hash check found
            // no online copy.
            if (State.LorvinoNotExist)
            {
                await syncUtility.RunStepAsync(this, CreateRemoteLorvinoAsync, throwIfCancellationRequested: false);
                NotifyProgressIfNotCancelledNorPaused(CreateRemoteLorvinoProgressPercentage);
            }

            await syncUtility.RunStepAsync(this, UploadXmlAsync, throwIfCancellationRequested: false);
            await syncUtility.RunStepAsync(this, UpdateLocalLorvinoXmlAsync, throwIfCancellationRequested: false);
            NotifyProgressIfNotCancelledNorPaused(XmlUploadProgressPercentage);

            // The descriptor is saved after the XML steps and before thumbnails, so it records the
            // uploaded version even if a later step is cancelled.
            await UpdateLorvinoDescriptorAsync();

            await syncUtility.RunStepAsync(this, UploadThumbnailsAsync, throwIfCancellationRequested: true);
            NotifyProgressIfNotCancelledNorPaused(ThumbnailsUploadProgressPercentage);

            await syncUtility.RunStepAsync(this, AddToFolderAsync, throwIfCancellationRequested: true);
        }

        /// <summary>
        /// The method has three outcomes. A null service result raises ArgumentNullException. A
        /// missing online Lorvino sets State.LorvinoNotExist and lets the upload go on as a
        /// creation. An existing one passes only if its hash is "UNKNOWN" or equals the
        /// descriptor's UploadedHash.
        /// </summary>
        public virtual async Task CheckOnlineLorvinoHashAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.VersionCheck);

            OnlineLorvinoXmlHashResult onlineHashResult = await lorvinoXmlService.GetOnlineLorvinoXmlHashAsync(State.Oid);
            if (onlineHashResult == null)
                throw new ArgumentNullException(nameof(onlineHashResult), $"onlineHashResult is null for oid={State.Oid}");           
          
            if (!onlineHashResult.LorvinoExists)
            {
                State.LorvinoNotExist = true;
            }
            else
            {
                // A different online hash means the backend XML is not the one this descriptor
                // last uploaded. For example, online "h2" against UploadedHash "h1" fails with
                // HashCheckFailed, while "h1" against "h1" continues.
                if (onlineHashResult.Hash != "UNKNOWN" && onlineHashResult.Hash != LorvinoDescriptor.UploadedHash)
                {
                    throw new SyncProcessException(SyncResult.HashCheckFailed);
                }
            }
        }

        /// <summary>
        /// New remote Lorvinos are always created private, with the schema version the remote
        /// filter supports.
        /// </summary>
        public override UploadCommandRemoteLorvinoCreationArgs GetRemoteLorvinoCreationArgs()
        {
            return new UploadCommandRemoteLorvinoCreationArgs
            {
                SchemaVersion = remoteLorvinoFilter.SupportedSchemaVersion,
                PrivacyLevel = DesktopPrivacyLevel.Private
            };
        }

        /// <summary>
        /// The method returns early in two cases: a pending one-shot skip flag, or co-editing being
        /// enabled. Otherwise it fetches the collaboration policy and passes it to the meeting
        /// service's notification.
        /// </summary>
        public virtual async Task NotifyOnlineEditorsAboutTheUploadAsync()
        {
            if (LorvinoDescriptor.LorvinoState.DoNotNotifyOnlineBrowsersAtNextUpload)
            {
                // The flag is consumed here, so only the next upload skips the notification.
                LorvinoDescriptor.LorvinoState.DoNotNotifyOnlineBrowsersAtNextUpload = false;
                return;
            }

            // With co-editing enabled, the method returns before the log step is set and no policy
            // is requested.
            if (LorvinoDescriptor.LorvinoState.IsCoeditEnabled) return;

            LogCoordinator.SetCurrentStep(SyncStep.NotifyOnlineEditorsAboutTheUpload);

            ServiceRequestResult<CollabPolicy> policyResult = await meetingService.GetCollabPolicy(State.Oid);
            // A null policy aborts the upload with the exception that
            // ThrowsCancelledOrCreateSyncFailedException returns.
            if (policyResult.Content == null)
                throw ThrowsCancelledOrCreateSyncFailedException();

            await meetingService.NotifyOnlineEditorsAboutTheUpload(policyResult.Content);
        }

        /// <summary>
        /// The XML is loaded by local id. Its hash is taken here, from the XML as stored locally,
        /// before media upload rewrites State.LorvinoXml. That same hash is later saved with the
        /// descriptor.
        /// </summary>
        protected override async Task ReadLorvinoXml()
        {
            State.LorvinoXml = await lorvinoStore.GetLorvinoXmlContent(LorvinoDescriptor.Lid);
            State.LorvinoXmlHash = lorvinoXmlProcessor.GetLorvinoXmlHash(State.LorvinoXml);
            State.MediaEntitiesToUpload = lorvinoXmlProcessor.CollectMediaObjects(State.LorvinoXml);
        }

        /// <summary>
        /// The XML is rewritten using UploadedMediaEntities, which is keyed by each entity's local
        /// URL. The work is synchronous and returns an already completed task.
        /// </summary>
        public override Task UpdateMediaPropertiesInLorvinoXmlAfterMediaUpload()
        {
            State.LorvinoXml = lorvinoXmlProcessor.UpdateMediaProperties(State.LorvinoXml, State.UploadedMediaEntities);
            return JalleRio.Windows.Common.Utils.TaskExtensions.CompletedTask;
        }

        public virtual async Task UpdateLorvinoDescriptorAsync()
        {
            // we have to set the values here as the descriptor may differ from the one held in system memory (it will not be updated later)
            LorvinoDescriptor.Oid = State.Oid;
            LorvinoDescriptor.PrivacyLevel = State.PrivacyLevel;
            LorvinoDescriptor.ForceSynchronization = false;
            // The store receives the version recorded in State.UploadedLorvinoVersion and the hash
            // computed when the XML was read.
            await lorvinoStore.SaveLorvinoDescriptorAfterUploadAsync(LorvinoDescriptor, State.UploadedLorvinoVersion, State.LorvinoXmlHash);
        }

        /// <summary>
        /// URL normalization runs only when the base returns false, and the base's value is passed
        /// back unchanged.
        /// </summary>
        public override async Task<bool> UploadMediaFilesAsync()
        {
            bool shouldNormalizeUrls = await base.UploadMediaFilesAsync();

            if (shouldNormalizeUrls == false)
            {
                State.LorvinoXml = lorvinoXmlProcessor.NormalizeUrlsIfNeeded(State.LorvinoXml);
            }

            return shouldNormalizeUrls;
        }

        /// <summary>
        /// The extension check ignores case, so "clip.FLV" also goes to the converter, which is
        /// given a progress observer that ignores its values. Every other file uses the base
        /// upload.
        /// </summary>
        public override async Task<MediaUploadResult> UploadMediaFileAsync(MediaUploadFile uploadFile)
        {
            if (uploadFile.Name.EndsWith(".flv", StringComparison.OrdinalIgnoreCase))
            {
                return await flvConverter.UploadFlvWithConversionAsync(uploadFile, CancellationToken, Observer.Create<double>(_ => { }));
            }

            return await base.UploadMediaFileAsync(uploadFile);
        }

        /// <summary>
        /// The local URL is kept before the entity is changed, because it is the key under which
        /// the updated entity is recorded.
        /// </summary>
        public override async Task UpdateUploadedMediaReferences(UploadMediaEntity mediaEntity, string mediaId, string uploadMediaUrl)
        {
            string localMediaUrl = mediaEntity.Url;

            var uploadedMediaEntity = mediaManager.CreateMediaEntity(uploadMediaUrl);

            mediaEntity.ResourceId = mediaId;
            mediaEntity.Url = uploadedMediaEntity.Url;
            mediaEntity.UnifiedUrl = uploadedMediaEntity.UnifiedUrl;
            // The indexer replaces any earlier entry for the same local URL instead of throwing.
            State.UploadedMediaEntities[localMediaUrl] = mediaEntity;

            // The media uploader copies the local file into uploaded file without changing its file extension.
            // In case of flv files the backend changes the media file type and the file extension too, so the
            // "uploaded" file header is inconsistent with the file extension.
            // In this case the uploaded media is downloaded from the backend with its new file extension.
            string mediaStoragePath = mediaStore.GetMediaLibraryPath(LorvinoDescriptor.Lid);
            string localMediaPath = System.IO.Path.Combine(mediaStoragePath, mediaEntity.FileName);
            string uploadedMediaPath = System.IO.Path.Combine(mediaStoragePath, uploadedMediaEntity.FileName);
            bool copyMediaOperationIsSuccessfull;
            // The comparison is ordinal and case-sensitive. For example, "clip.flv" against
            // "clip.mp4", or even ".JPG" against ".jpg", takes the download branch instead of a
            // local copy.
            if (System.IO.Path.GetExtension(mediaEntity.FileName) != System.IO.Path.GetExtension(uploadedMediaEntity.FileName))
            {
                var downloadResult = await binaryDownloaderService.DownloadMediaAsync(uploadMediaUrl, uploadedMediaPath);
                copyMediaOperationIsSuccessfull = downloadResult.Succeeded();
            }
            else
            {
                // With overwrite set, a file already at the uploaded path is replaced.
                copyMediaOperationIsSuccessfull = fileManager.CopyFile(localMediaPath, uploadedMediaPath, overwrite: true);
            }

            // MediaUploaded observers hear only about files that now exist under the uploaded
            // name. On failure the entity still carries the new resource id and URLs.
            if (copyMediaOperationIsSuccessfull)
            {
                mediaEntity.FileName = uploadedMediaEntity.FileName;    //< Keep local file name if download is failed
                LorvinoDescriptor.LorvinoState.MediaUploaded.OnNext(mediaEntity);
            }
        }
    }
}
