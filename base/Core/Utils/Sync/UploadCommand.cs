using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Media;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Uploads a presentation: its media the server lacks, its content XML and preview, creating the online
    /// copy when there is none. The product's command puts the steps in order and reads the XML.
    /// </summary>
    public abstract class UploadCommand<TState> : SyncCommand<TState>, IUploadCommand where TState : UploadCommandState, new()
    {
        private readonly ILorvinoService lorvinoService;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IPreviewUploaderService previewUploaderService;
        private readonly IMediaManager mediaManager;
        private readonly IMediaStore mediaStore;
        private readonly IFileManager fileManager;
        private readonly IThumbnailImageCache thumbnailImageCache;
        private readonly ILorvinoSyncUtility syncUtility;
        private readonly IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover;
        private readonly IMediaUploader mediaUploader;

        /// <summary>
        /// The XML service, media upload service, compression, folder store, key generator and the force flag
        /// are taken for the products' commands; the framework's steps need none of them.
        /// </summary>
        protected UploadCommand(ILorvinoService lorvinoService, ILorvinoStore lorvinoStore, ILorvinoXmlService lorvinoXmlService, IPreviewUploaderService previewUploaderService,
            IMediaUploaderService mediaUploaderService, IMediaManager mediaManager, IMediaStore mediaStore, ICompressionLibrary compressionLibrary, IFileManager fileManager,
            IThumbnailImageCache thumbnailImageCache, IStructuredLogging structuredLogging, IFolderStore folderStore, IKeyGenerator keyGenerator, ILorvinoSyncUtility syncUtility,
            IUnneededRemoteLorvinoRemover unneededRemoteLorvinoRemover, IMediaUploader mediaUploader, LorvinoDescriptor lorvinoDescriptor, TriggerLogFieldValues trigger, bool forceUpload)
            : base(structuredLogging, lorvinoDescriptor, ActionLogFieldValues.UploadStarted, trigger)
        {
            this.lorvinoService = lorvinoService;
            this.lorvinoStore = lorvinoStore;
            this.previewUploaderService = previewUploaderService;
            this.mediaManager = mediaManager;
            this.mediaStore = mediaStore;
            this.fileManager = fileManager;
            this.thumbnailImageCache = thumbnailImageCache;
            this.syncUtility = syncUtility;
            this.unneededRemoteLorvinoRemover = unneededRemoteLorvinoRemover;
            this.mediaUploader = mediaUploader;
            State.Oid = lorvinoDescriptor.Oid;
            State.PrivacyLevel = lorvinoDescriptor.PrivacyLevel;
            State.LorvinoNotExist = lorvinoDescriptor.IsCurrentlyLocal();
        }

        /// <summary>
        /// The progress reached when the media check is done, where the media upload starts.
        /// </summary>
        public abstract double OnlineMediaAvailabilityProgressPercentage { get; }

        public abstract double LocalMediaUploadProgressPercentage { get; }

        public Task ReadLorvinoXmlAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.ReadXml);
            return ReadLorvinoXml();
        }

        /// <summary>
        /// Fills State with the local content XML, its hash and its media.
        /// </summary>
        protected abstract Task ReadLorvinoXml();

        public abstract UploadCommandRemoteLorvinoCreationArgs GetRemoteLorvinoCreationArgs();

        /// <summary>
        /// Points the media of State's XML to their uploaded copies.
        /// </summary>
        public abstract Task UpdateMediaPropertiesInLorvinoXmlAfterMediaUpload();

        /// <summary>
        /// Records the uploaded copy of the media in State.UploadedMediaEntities, by its local URL.
        /// </summary>
        public abstract Task UpdateUploadedMediaReferences(UploadMediaEntity mediaEntity, string mediaId, string uploadMediaUrl);

        /// <summary>
        /// Only the media kept on this machine are missing online; each is uploaded once.
        /// </summary>
        public Task CheckOnlineMediaAvailabilityAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.MediaCheck);
            State.MediaEntitiesToUpload = (State.MediaEntitiesToUpload ?? new UploadMediaEntity[0])
                .Where(mediaEntity => mediaEntity.FileName != null && this.mediaManager.IsLocalUrl(mediaEntity.Url))
                .GroupBy(mediaEntity => mediaEntity.Url)
                .Select(sameMedia => sameMedia.First())
                .ToArray();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Uploads the missing media whose file is in the media library; false when none was uploaded, so
        /// the XML was left as it was.
        /// </summary>
        public virtual async Task<bool> UploadMediaFilesAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.MediaUpload);
            string mediaLibraryPath = this.mediaStore.GetMediaLibraryPath(LorvinoDescriptor.Lid);
            UploadMediaEntity[] mediaEntities = State.MediaEntitiesToUpload;
            for (int i = 0; i < mediaEntities.Length; i++)
            {
                string path = Path.Combine(mediaLibraryPath, mediaEntities[i].FileName);
                if (this.fileManager.FileExists(path))
                {
                    var uploadFile = new MediaUploadFile
                    {
                        Name = mediaEntities[i].FileName,
                        Path = path,
                        Size = this.fileManager.GetFileSize(path),
                        IsLogo = mediaEntities[i].MediaType == MediaType.Logo
                    };
                    MediaUploadResult result = await UploadMediaFileAsync(uploadFile);
                    if (result == null || !result.IsSucceeded)
                    {
                        throw ThrowsCancelledOrCreateSyncFailedException();
                    }

                    await UpdateUploadedMediaReferences(mediaEntities[i], result.MediaId, result.MediaUrl);
                }

                NotifyProgressIfNotCancelledNorPaused(OnlineMediaAvailabilityProgressPercentage
                    + (LocalMediaUploadProgressPercentage - OnlineMediaAvailabilityProgressPercentage) * (i + 1) / mediaEntities.Length);
            }

            if (State.UploadedMediaEntities.Count == 0)
            {
                return false;
            }

            await UpdateMediaPropertiesInLorvinoXmlAfterMediaUpload();
            return true;
        }

        /// <summary>
        /// The uploaded media; null when the upload failed.
        /// </summary>
        public virtual async Task<MediaUploadResult> UploadMediaFileAsync(MediaUploadFile uploadFile)
        {
            var result = await this.mediaUploader.UploadMediaAsync(uploadFile, CancellationToken);
            return result?.Content;
        }

        public async Task CreateRemoteLorvinoAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.RemoteCreation);
            UploadCommandRemoteLorvinoCreationArgs args = GetRemoteLorvinoCreationArgs();
            var result = await this.lorvinoService.CreateRemoteLorvinoAsync(LorvinoDescriptor.Title, args.SchemaVersion, args.PrivacyLevel);
            if (!result.IsValidResult())
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            State.Oid = result.Content.Oid;
            State.PrivacyLevel = args.PrivacyLevel;
            State.LorvinoNotExist = false;
        }

        public async Task UploadXmlAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.XmlUpload);
            var result = await this.syncUtility.UploadXmlAsync(State.LorvinoXml, State.Oid, State.LorvinoXmlHash, CancellationToken);
            if (!result.IsValidResult())
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            State.UploadedLorvinoVersion = result.Content.Version;
        }

        /// <summary>
        /// Keeps the uploaded XML, with its media pointing online, as the local content.
        /// </summary>
        public async Task UpdateLocalLorvinoXmlAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.LocalXmlUpdate);
            if (!await this.lorvinoStore.SaveLorvinoXmlAsync(LorvinoDescriptor.Lid, State.LorvinoXml))
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }
        }

        public async Task UploadThumbnailsAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.ThumbnailUpload);
            Uri thumbnail = this.thumbnailImageCache.GetLatestCachedPreviewThumbnail(LorvinoDescriptor.Lid);
            if (thumbnail != null && this.fileManager.FileExists(thumbnail.LocalPath))
            {
                await this.previewUploaderService.UploadAsync(State.Oid, this.fileManager.ReadAllBytes(thumbnail.LocalPath), CancellationToken);
            }
        }

        public async Task AddToFolderAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.FolderUpdate);
            if (LorvinoDescriptor.Fid != null)
            {
                await this.lorvinoService.MoveToFolderAsync(State.Oid, LorvinoDescriptor.Fid);
            }
        }

        /// <summary>
        /// An online copy made by this upload that the descriptor never got is deleted later.
        /// </summary>
        protected override void OnSyncFailed()
        {
            if (State.Oid.IsValid() && !LorvinoDescriptor.Oid.IsValid())
            {
                this.unneededRemoteLorvinoRemover.Add(State.Oid);
            }
        }
    }
}
