/*
 * Runs the shared download sync and then, for descriptors that can be edited, converts their FLV
 * videos to MP4. After conversion it rewrites the media properties and hash in the XML, uploads
 * that XML and stores it locally. Conversion progress is reported in the last tenth of the sync's
 * 0–100 range. Which path marks the descriptor as downloaded depends on CanEdit. Read-only
 * descriptors are marked in UpdateLorvinoDescriptorAsync. Editable ones are marked in the finally
 * block of ConvertFlvVideosAsync, once conversion has finished or failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Strings;
using JalleRio.Windows.Common.Extensions;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Resources;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Utils.Sync;

namespace Lorvino.Desktop.Utils.Sync
{
    public class CoreDownloadCommand : DownloadCommand
    {
        private readonly ICoreFlvConverter coreFlvConverter;
        private readonly ICoreLorvinoXmlProcessor lorvinoXmlProcessor;
        private readonly IKeyGenerator keyGenerator;
        private readonly ILorvinoSyncUtility lorvinoSyncUtility;
        private readonly ILorvinoStore lorvinoStore;

        public CoreDownloadCommand(ILorvinoXmlService lorvinoXmlService, ILorvinoStore lorvinoStore, IPdomServiceProvider pdomServiceProvider, IMediaManager mediaManager, IStructuredLogging structuredLogging, IKeyGenerator keyGenerator, ILorvinoSyncUtility syncUtility, ICoreFlvConverter coreFlvConverter, ICoreLorvinoXmlProcessor lorvinoXmlProcessor, IFileManager fileManager, LorvinoDescriptor lorvinoDescriptor) : base(lorvinoXmlService, lorvinoStore, pdomServiceProvider, mediaManager, structuredLogging, keyGenerator, syncUtility, fileManager, lorvinoDescriptor)
        {
            this.coreFlvConverter = coreFlvConverter;
            this.lorvinoXmlProcessor = lorvinoXmlProcessor;
            this.lorvinoSyncUtility = syncUtility;
            this.keyGenerator = keyGenerator;
            this.lorvinoStore = lorvinoStore;
        }

        /// <summary>
        /// Conversion reads State.LorvinoXml, so it can only run after the base sync has completed.
        /// </summary>
        public override async Task RunSyncProcessAsync()
        {
            await base.RunSyncProcessAsync();

            if (this.LorvinoDescriptor.CanEdit)
            {
                await this.ConvertFlvVideosAsync();
            }
        }

        /// <summary>
        /// Any exception from conversion, XML update or upload is caught and only logged. The
        /// finally block still marks the descriptor as downloaded and saves it, so a failed
        /// conversion never blocks the download from completing.
        /// </summary>
        public virtual async Task ConvertFlvVideosAsync()
        {
            const double TotalPercentage = 100d;
            const double FlvProcessingPercentageRatio = 90d;

            this.LogCoordinator.SetCurrentStep(SyncStep.FlvConversion);
            
            try
            {
                var progressObserver = Observer.Create<double>(progress =>
                {
                    try
                    {
                        // Conversion covers the range from 90 to 100. If the converter reports a
                        // fraction of 0.5, the reported value is 90 + 10 × 0.5 = 95, and a
                        // fraction of 1 gives 100.
                        var portionOfHundred = TotalPercentage - FlvProcessingPercentageRatio;
                        // A cancellation raised while reporting is swallowed so the progress
                        // callback itself never throws. The converter still receives the
                        // CancellationToken directly.
                        this.NotifyProgressIfNotCancelledNorPaused(FlvProcessingPercentageRatio + ((portionOfHundred) * progress));
                    }
                    catch (OperationCanceledException) { }
                });

                var convertedVideos = await this.coreFlvConverter.ConvertAllToMp4Async(this.LorvinoDescriptor, this.State.LorvinoXml.Xml,  this.CancellationToken, progressObserver);
                
                // The XML is rewritten and uploaded only when at least one video was converted.
                // Otherwise the stored XML stays untouched.
                if (convertedVideos.Count > 0)
                {
                    await this.UpdateLorvinoWithConvertedVideosAsync(convertedVideos);
                }
            }
            catch
            {
                this.LogCoordinator.LogFlvConversionFailed();
            }
            finally
            {
                this.LorvinoDescriptor.IsDownloaded = true;
                await this.lorvinoStore.SaveLorvinoDescriptorAsync(this.LorvinoDescriptor);
            }
        }

        /// <summary>
        /// Setting UploadedHash equal to Hash makes CoreSyncCommandManager see no pending content
        /// change for a freshly downloaded descriptor. Editable descriptors are not marked as
        /// downloaded here, because ConvertFlvVideosAsync does that after conversion.
        /// </summary>
        public override async Task UpdateLorvinoDescriptorAsync()
        {
            this.LorvinoDescriptor.SyncedVersion = this.State.LorvinoXml.Revision;
            this.LorvinoDescriptor.Hash = this.State.LorvinoXml.Hash;
            this.LorvinoDescriptor.UploadedHash = this.State.LorvinoXml.Hash;     
            
            if (this.LorvinoDescriptor.LastModifiedAtOnline != null)
            {
                this.LorvinoDescriptor.UpdateLastModifiedAtFromOnlineIfExist();
            }            
            
            if (!this.LorvinoDescriptor.CanEdit)
            {
                this.LorvinoDescriptor.IsDownloaded = true;
            }
            
            await this.lorvinoStore.SaveLorvinoDescriptorAsync(this.LorvinoDescriptor);
        }

        private async Task UpdateLorvinoWithConvertedVideosAsync(Dictionary<string, UploadMediaEntity> convertedVideos)
        {
            // New media properties change the content, so a new hash is written into the XML. The
            // state then takes the media list and hash from that XML, keeping the same revision.
            // The descriptor keeps its previous hash, the one of the stored XML, until the new XML
            // is uploaded.
            var newXml = this.lorvinoXmlProcessor.UpdateMediaProperties(this.State.LorvinoXml.Xml, convertedVideos);
            var previousHash = this.LorvinoDescriptor.Hash;
            newXml = this.lorvinoXmlProcessor.UpdateLorvinoXmlWithNewHash(this.LorvinoDescriptor, newXml);
            this.State.MediaEntities = this.lorvinoXmlProcessor.CollectMediaObjects(newXml).Cast<MediaEntity>().ToArray();
            // The new state hash is read from the descriptor, so this must run after the hash
            // update call and before the previous hash is restored.
            this.State.LorvinoXml = new LorvinoXml(newXml, this.State.LorvinoXml.Revision, this.LorvinoDescriptor.Hash);
            this.LorvinoDescriptor.Hash = previousHash;

            var uploadResult = await this.lorvinoSyncUtility.UploadXmlAsync(this.State.LorvinoXml.Xml, this.LorvinoDescriptor.Oid, this.State.LorvinoXml.Hash, this.CancellationToken);

            // On a failed upload this throws before the descriptor's hashes change and before the
            // XML is saved locally. The exception is then logged by the catch in
            // ConvertFlvVideosAsync.
            if (!uploadResult.IsValidResult())
            {
                throw this.ThrowsCancelledOrCreateSyncFailedException();
            }
            
            // Only after a successful upload do Hash and UploadedHash both take the new hash. That
            // way the upload does not show up later as an unsent local change.
            this.LorvinoDescriptor.Hash = this.State.LorvinoXml.Hash;
            this.LorvinoDescriptor.UploadedHash = this.LorvinoDescriptor.Hash;
            await this.lorvinoStore.SaveLorvinoXmlAsync(this.LorvinoDescriptor.Lid, this.State.LorvinoXml.Xml);
        }      
    }
}
