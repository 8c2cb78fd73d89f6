/*
 * Simulates two machines of one user: each Machine has its own StoreWorld storage, and both share
 * one service folder. The tests upload a presentation from one machine and download it on the
 * other. They check the sync command manager's choice of action, the coedit checker's verdicts,
 * and the hash kept after a download whose video conversion ends in cancellation. Machine wires
 * the real store, media store, XML processor, command manager and descriptor sync. Its factory
 * fake builds real upload and download commands, so every decision the manager makes runs against
 * the shared folder. ChangeOnline edits that folder directly to stand for an edit made elsewhere.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.Utils.Sync;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils;
using Lorvino.Desktop.Utils.Lorvino;
using Lorvino.Desktop.Utils.Sync;
using OnlineService;
using Xunit;

namespace Lorvino.Desktop.Tests.Sync
{
    /// <summary>
    /// Two machines of one user, each with its storage folder, syncing through the online-service stand-in.
    /// </summary>
    public sealed class SyncTests : IDisposable
    {
        /// <summary>
        /// These bytes serve as both the embedded photo and the preview thumbnail. Tests compare
        /// them byte for byte after each round trip.
        /// </summary>
        private static readonly byte[] Photo = { 137, 80, 78, 71, 1, 2, 3 };

        /// <summary>
        /// Only the service folder lives under this root. Each machine's own files belong to its
        /// StoreWorld, which Dispose releases separately.
        /// </summary>
        private readonly string serviceRoot = Path.Combine(Path.GetTempPath(), "lorvino-sync-" + Guid.NewGuid().ToString("N"));
        private readonly Machine here;
        private readonly Machine there;

        public SyncTests()
        {
            this.here = new Machine(this.serviceRoot);
            this.there = new Machine(this.serviceRoot);
        }

        [Fact]
        public async Task APresentationUploadedHereIsDownloadedThereWithItsMedia()
        {
            // syncIt sets ForceSynchronization, which makes the manager produce a command for the
            // presentation.
            var presentation = await this.here.CreateLocalPresentationAsync(syncIt: true);
            await this.here.World.Thumbnails.SavePreviewThumbnailAsync(presentation.Lid, Photo);

            Assert.Equal(SyncResult.Succeeded, await this.here.SyncAsync(presentation));
            // A successful upload gives the presentation an online id and records the uploaded
            // hash. With both hashes equal, the manager then finds nothing left to do.
            Assert.True(presentation.Oid.IsValid());
            Assert.Equal(presentation.Hash, presentation.UploadedHash);
            Assert.Equal(SyncAction.None, await this.here.Manager.DetermineSyncActionAsync(presentation));
            // The preview is stored in the service folder belonging to the presentation's online
            // id.
            Assert.Equal(Photo, File.ReadAllBytes(Path.Combine(PresentationRecord.FolderOf(this.serviceRoot, presentation.Oid), PresentationRecord.PreviewFileName)));

            // Descriptor sync only brings over the descriptor. The copy stays marked not
            // downloaded until a command fetches its content.
            await this.there.DescriptorSync.SyncLorvinoDescriptorsAsync();
            var copy = this.there.Store.LorvinoDescriptors.Single();
            Assert.False(copy.IsDownloaded);
            Assert.Equal(SyncResult.Succeeded, await this.there.SyncAsync(copy));

            string xml = await this.there.Store.GetLorvinoXmlContent(copy.Lid);
            Assert.Equal(await this.here.Store.GetLorvinoXmlContent(presentation.Lid), xml);
            // The photo's URL was local on the first machine. After the round trip it carries the
            // uploader's prefix, and the second machine's media store already holds the bytes.
            var media = this.there.Processor.CollectMediaObjects(xml).Single();
            Assert.StartsWith(MediaUploaderService.MediaUrlPrefix, media.Url);
            Assert.Equal(Photo, this.there.MediaStore.LoadIfDownloadedMedia(copy.Lid, media));
            Assert.True(copy.IsDownloaded);
            Assert.Equal(presentation.Title, copy.Title);
            Assert.Equal(presentation.SyncedVersion, copy.SyncedVersion);
            Assert.Equal(presentation.Hash, copy.Hash);
        }

        [Fact]
        public async Task TheManagerLeavesLocalOnesDownloadsNewerOnesAndUploadsIntoAConflictWhenBothChanged()
        {
            var localOnly = await this.here.CreateLocalPresentationAsync(syncIt: false);
            // A presentation created without syncIt gets no command at all from the manager.
            Assert.Null(await this.here.Manager.CreateSyncCommandAsync(localOnly));

            var presentation = await this.here.CreateLocalPresentationAsync(syncIt: true);
            await this.here.SyncAsync(presentation);
            // Only the online hash changes here. After the descriptors refresh, the manager
            // chooses Download because the local copy is unchanged.
            ChangeOnline(presentation, "online-hash");
            await this.here.DescriptorSync.SyncLorvinoDescriptorsAsync();
            Assert.Equal(SyncAction.Download, await this.here.Manager.DetermineSyncActionAsync(presentation));

            // Now both copies have changed. The manager chooses an upload, and executing it fails
            // the hash check, the result that SyncManagerTests shows being routed to conflict
            // resolution.
            presentation.Hash = "edited-here";
            Assert.Equal(SyncAction.UploadWithMetadataOnly, await this.here.Manager.DetermineSyncActionAsync(presentation));
            Assert.Equal(SyncResult.HashCheckFailed, await this.here.SyncAsync(presentation));
        }

        [Fact]
        public async Task TheCoeditCheckerSeesOnlineChangesAndConflicts()
        {
            var presentation = await this.here.CreateLocalPresentationAsync(syncIt: true);
            await this.here.SyncAsync(presentation);
            // The checker is built over the XML service on the shared folder and compares the
            // online content with the descriptor.
            presentation.LorvinoState.IsCoeditEnabled = true;
            var checker = new CoreCoeditConflictChecker(OnlineServiceAt.Folder<LorvinoXmlService>(this.serviceRoot));
            // Just after a sync, neither side has changed. A new online hash alone asks for
            // download, and a new hash on both sides is a conflict.
            Assert.Equal(CoreCoeditConflictState.NoConflict, await checker.CheckForOnlineChanges(presentation));

            ChangeOnline(presentation, "online-hash");
            Assert.Equal(CoreCoeditConflictState.DownloadOnlineVersion, await checker.CheckForOnlineChanges(presentation));

            presentation.Hash = "edited-here";
            ChangeOnline(presentation, "online-hash-2");
            Assert.Equal(CoreCoeditConflictState.Conflict, await checker.CheckForOnlineChanges(presentation));
        }

        [Fact]
        public async Task ADownloadWhoseConvertedVideoIsNotUploadedKeepsTheHashOfItsStoredContent()
        {
            var presentation = await this.here.CreateLocalPresentationAsync(syncIt: true);
            await this.here.SyncAsync(presentation);
            await this.there.DescriptorSync.SyncLorvinoDescriptorsAsync();
            var copy = this.there.Store.LorvinoDescriptors.Single();
            using (var cancellation = new CancellationTokenSource())
            {
                // The converter runs inside the download. It cancels the token and reports one
                // video as converted, so the command stops before that converted video is
                // uploaded.
                this.there.ConvertVideos = () =>
                {
                    cancellation.Cancel();
                    return new Dictionary<string, UploadMediaEntity> { ["http://media.example/clip.flv"] = new UploadMediaEntity { Url = "http://media.example/clip.mp4" } };
                };

                await (await this.there.Manager.CreateSyncCommandAsync(copy)).ExecuteAsync(cancellation.Token);
            }

            // Even after this interrupted download, the stored XML still carries the descriptor's
            // hash. That is why the manager sees no further action for the copy.
            Assert.Contains("<hash>" + copy.Hash + "</hash>", await this.there.Store.GetLorvinoXmlContent(copy.Lid));
            Assert.Equal(SyncAction.None, await this.there.Manager.DetermineSyncActionAsync(copy));
        }

        public void Dispose()
        {
            // Both StoreWorlds are disposed before the shared service root is deleted.
            this.here.World.Dispose();
            this.there.World.Dispose();
            if (Directory.Exists(this.serviceRoot))
            {
                Directory.Delete(this.serviceRoot, true);
            }
        }

        /// <summary>
        /// An edit made online: new content written into the stand-in's folder.
        /// </summary>
        private void ChangeOnline(LorvinoDescriptor presentation, string hash)
        {
            // Replaces the online content with a minimal document whose only variable part is the
            // hash. That is the value the tests use to mark an online edit.
            File.WriteAllText(Path.Combine(PresentationRecord.FolderOf(this.serviceRoot, presentation.Oid), PresentationRecord.ContentFileName),
                "<zuiprezi><hash>" + hash + "</hash></zuiprezi>");
        }

        /// <summary>
        /// A machine's store and sync over the stand-in, with the program's media store and manager.
        /// </summary>
        private sealed class Machine
        {
            private readonly string serviceRoot;
            private readonly CoreMediaManager mediaManager;

            public Machine(string serviceRoot)
            {
                this.serviceRoot = serviceRoot;
                World = new StoreWorld();
                Store = World.CreateStore();
                // The cached resource locator is a bare fake. Media is kept under the StoreWorld's
                // paths.
                MediaStore = new CoreMediaStore(World.FileManager, new SerializationHelper(), StoreFake.Of<ICachedResourceLocator>(), World.Paths);
                this.mediaManager = new CoreMediaManager(MediaStore, new HashProvider(), OnlineServiceAt.Folder<BinaryDownloaderService>(serviceRoot),
                    StoreFake.Of<IConnectionHealthChecker>(fake => fake.Returns("get_IsOnline", true)));
                Processor = new CoreLorvinoXmlProcessor(new CompressionLibrary(), World.Logging, this.mediaManager, new HashProvider(), new KeyGenerator());
                // The factory fake answers both command requests by building real commands on this
                // machine. Whichever command the manager picks then talks to the shared folder.
                Manager = new CoreSyncCommandManager(new SyncCommandList(), new LorvinoDescriptorFilter(Store), World.Logging, World.ChildWindows, Store,
                    StoreFake.Of<IObjectFactory>(fake => fake
                        .Answer("CreateUploadCommand", arguments => CreateUploadCommand((LorvinoDescriptor)arguments[0], (bool)arguments[1]))
                        .Answer("CreateDownloadCommand", arguments => CreateDownloadCommand((LorvinoDescriptor)arguments[0]))));
                // Descriptor sync lists presentations through the service folder and writes them
                // into this machine's store.
                DescriptorSync = new LorvinoDescriptorSyncManager(OnlineServiceAt.Folder<LorvinoService>(serviceRoot), Store, new LorvinoDescriptorFilter(Store),
                    new LorvinoDescriptorFactory(World.Preferences, new CoreDefaultLorvinoTitleProvider()), new CoreRemoteLorvinoFilter(), new RemoteLorvinoProcessor());
            }

            public StoreWorld World { get; }

            public CoreLorvinoStore Store { get; }

            public CoreLorvinoXmlProcessor Processor { get; }

            public CoreSyncCommandManager Manager { get; }

            public LorvinoDescriptorSyncManager DescriptorSync { get; }

            public CoreMediaStore MediaStore { get; }

            /// <summary>
            /// The videos a download converts, by their old URL; none unless a test sets them.
            /// </summary>
            public Func<Dictionary<string, UploadMediaEntity>> ConvertVideos { get; set; } = () => new Dictionary<string, UploadMediaEntity>();

            /// <summary>
            /// A presentation with a photo from the media library; unless it is to be synced it stays local.
            /// </summary>
            public async Task<LorvinoDescriptor> CreateLocalPresentationAsync(bool syncIt)
            {
                var presentation = await Store.CreateNewLocalLorvino();
                // The photo URL uses the local media host name, which marks it as local media. An
                // upload has to send it and rewrite the URL.
                string photoUrl = "http://" + CoreMediaManager.CoreLocalMediaHostName + "/photo.png";
                await MediaStore.AddLocalMediaBytes(presentation.Lid, Photo, this.mediaManager.CreateMediaEntity(photoUrl));
                // The XML embeds a hash element of "hash-" plus the local id. The same photo URL
                // appears in both the object's source and its resource entry.
                await Store.SaveLorvinoXmlAsync(presentation.Lid,
                    "<zuiprezi><hash>hash-" + presentation.Lid.Value + "</hash><zui-table>" +
                    "<object id=\"img1\" type=\"image\"><source>res1<url>" + photoUrl + "</url></source><resource><id>res1</id><url>" + photoUrl + "</url></resource></object>" +
                    "</zui-table></zuiprezi>");
                // The descriptor hash is set to the value embedded in the XML, so the presentation
                // starts out consistent with its own content.
                presentation.Hash = "hash-" + presentation.Lid.Value;
                presentation.ForceSynchronization = syncIt;
                await Store.SaveLorvinoDescriptorAsync(presentation);
                return presentation;
            }

            /// <summary>
            /// Runs the command the manager makes for the presentation.
            /// </summary>
            public async Task<SyncResult> SyncAsync(LorvinoDescriptor presentation)
            {
                // Only presentations the manager will sync are passed here. The manager decides
                // whether the command is an upload or a download.
                var command = await Manager.CreateSyncCommandAsync(presentation);
                return await command.ExecuteAsync(CancellationToken.None);
            }

            private CoreUploadCommand CreateUploadCommand(LorvinoDescriptor presentation, bool forceUpload)
            {
                // Every command gets fresh service objects over the same root, so commands share
                // state only through files.
                var lorvinoService = OnlineServiceAt.Folder<LorvinoService>(this.serviceRoot);
                var lorvinoXmlService = OnlineServiceAt.Folder<LorvinoXmlService>(this.serviceRoot);
                var mediaUploaderService = OnlineServiceAt.Folder<MediaUploaderService>(this.serviceRoot);
                var compressionLibrary = new CompressionLibrary();
                return new CoreUploadCommand(lorvinoService, Store, lorvinoXmlService, OnlineServiceAt.Folder<PreviewUploaderService>(this.serviceRoot), mediaUploaderService, Processor,
                    this.mediaManager, MediaStore, compressionLibrary, World.FileManager, World.Thumbnails, World.Logging, OnlineServiceAt.Folder<MeetingService>(this.serviceRoot),
                    World.Folders, new KeyGenerator(), new LorvinoSyncUtility(lorvinoXmlService, compressionLibrary), new UnneededRemoteLorvinoRemover(lorvinoService),
                    new MediaUploader(mediaUploaderService), new CoreRemoteLorvinoFilter(), presentation, forceUpload, StoreFake.Of<IFlvConverter>(),
                    OnlineServiceAt.Folder<BinaryDownloaderService>(this.serviceRoot));
            }

            private CoreDownloadCommand CreateDownloadCommand(LorvinoDescriptor presentation)
            {
                var lorvinoXmlService = OnlineServiceAt.Folder<LorvinoXmlService>(this.serviceRoot);
                // ConvertVideos is read when the conversion runs, not when the machine is built,
                // so a test may replace it just before executing a command.
                var flvConverter = StoreFake.Of<ICoreFlvConverter>(fake => fake.Answer("ConvertAllToMp4Async", arguments => Task.FromResult(ConvertVideos())));
                return new CoreDownloadCommand(lorvinoXmlService, Store, new CorePdomServiceProvider(Processor), this.mediaManager, World.Logging, new KeyGenerator(),
                    new LorvinoSyncUtility(lorvinoXmlService, new CompressionLibrary()), flvConverter, Processor, World.FileManager, presentation);
            }
        }
    }
}
