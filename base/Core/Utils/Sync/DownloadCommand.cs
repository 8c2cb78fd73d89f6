/*
 * Runs the download steps of a sync for one descriptor, keeping results in State and setting the
 * log step before each phase. The XML is fetched by the descriptor's Oid and parsed to find its
 * media. Each online media is fetched into the Lid's library unless a file of its name is already
 * there. Only then is the XML saved and UpdateLorvinoDescriptorAsync called. A failed XML fetch or
 * save throws; media results are not checked.
 */
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models.Pdom;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// Downloads the online version of a presentation: its content XML with the revision, then the media it
    /// shows, then the local content and descriptor are replaced. Progress goes up to 90.
    /// </summary>
    public abstract class DownloadCommand : SyncCommand<DownloadCommandState>, IDownloadCommand
    {
        /// <summary>
        /// These are progress marks: 10 after the XML arrives, 80 after the last media, and 90
        /// after the descriptor update.
        /// </summary>
        private const double XmlDownloadProgressPercentage = 10;
        private const double MediaDownloadProgressPercentage = 80;
        private const double DescriptorUpdateProgressPercentage = 90;

        private readonly ILorvinoXmlService lorvinoXmlService;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IPdomServiceProvider pdomServiceProvider;
        private readonly IMediaManager mediaManager;

        /// <summary>
        /// The key generator, sync utility and file manager are taken for the products' commands.
        /// </summary>
        protected DownloadCommand(ILorvinoXmlService lorvinoXmlService, ILorvinoStore lorvinoStore, IPdomServiceProvider pdomServiceProvider, IMediaManager mediaManager,
            IStructuredLogging structuredLogging, IKeyGenerator keyGenerator, ILorvinoSyncUtility syncUtility, IFileManager fileManager, LorvinoDescriptor lorvinoDescriptor)
            : base(structuredLogging, lorvinoDescriptor, ActionLogFieldValues.DownloadStarted, TriggerLogFieldValues.System)
        {
            this.lorvinoXmlService = lorvinoXmlService;
            this.lorvinoStore = lorvinoStore;
            this.pdomServiceProvider = pdomServiceProvider;
            this.mediaManager = mediaManager;
        }

        public override async Task RunSyncProcessAsync()
        {
            LogCoordinator.SetCurrentStep(SyncStep.XmlDownload);
            var xmlResult = await this.lorvinoXmlService.GetLorvinoXmlAsync(LorvinoDescriptor.Oid);
            if (!xmlResult.IsValidResult())
            {
                // The exception is thrown before State is set, so no later step runs.
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            State.LorvinoXml = xmlResult.Content;
            NotifyProgressIfNotCancelledNorPaused(XmlDownloadProgressPercentage);

            LogCoordinator.SetCurrentStep(SyncStep.MediaDownload);
            Pdom pdom = await this.pdomServiceProvider.ConvertAndParseXmlAsync(State.LorvinoXml.Xml);
            // A null parse gives no media. Null entities (URLs that are not media) and local URLs
            // are dropped, so only online media count toward progress.
            State.MediaEntities = (pdom == null ? Enumerable.Empty<MediaAsset>() : pdom.MediaAssets)
                .Select(mediaAsset => this.mediaManager.CreateMediaEntity(mediaAsset.Url))
                .Where(mediaEntity => mediaEntity != null && !this.mediaManager.IsLocalUrl(mediaEntity.Url))
                .ToArray();
            // With no media the loop is skipped and progress goes straight from 10 to 90, so the
            // division below never sees zero.
            for (int i = 0; i < State.MediaEntities.Length; i++)
            {
                await this.mediaManager.DownloadMediaIfNotExistingAsync(LorvinoDescriptor.Lid, State.MediaEntities[i]);
                // Spreads progress evenly from 10 to 80. With 4 media, the reports are 27.5, 45,
                // 62.5 and 80.
                NotifyProgressIfNotCancelledNorPaused(XmlDownloadProgressPercentage
                    + (MediaDownloadProgressPercentage - XmlDownloadProgressPercentage) * (i + 1) / State.MediaEntities.Length);
            }

            LogCoordinator.SetCurrentStep(SyncStep.DescriptorUpdate);
            // The XML is saved only after the media step, so a failure earlier leaves the local
            // content unchanged.
            if (!await this.lorvinoStore.SaveLorvinoXmlAsync(LorvinoDescriptor.Lid, State.LorvinoXml.Xml))
            {
                throw ThrowsCancelledOrCreateSyncFailedException();
            }

            // The descriptor is updated only once the XML has been saved.
            await UpdateLorvinoDescriptorAsync();
            NotifyProgressIfNotCancelledNorPaused(DescriptorUpdateProgressPercentage);
        }

        /// <summary>
        /// Records the downloaded revision and hash in the descriptor and saves it.
        /// </summary>
        public abstract Task UpdateLorvinoDescriptorAsync();
    }
}
