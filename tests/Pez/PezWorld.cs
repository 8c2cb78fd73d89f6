/*
 * Builds the fixture for .pez export and import tests, with a source user and a target user, each
 * a StoreWorld with its own store. One media manager fake and one XML processor are shared by the
 * exporter and the importer. A test first calls AddSourceLorvinoAsync to fill the source store.
 * CreateExporter writes the package to PezFilePath under the source root, and CreateImporter reads
 * it into the target store. The importer's timed steps run on the HistoricalScheduler the test
 * advances. Dialogs, Opener, Capabilities and SyncManager are fakes that tests configure or
 * inspect, and Dispose releases both worlds.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Logging;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.LorvinoStatus;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils;
using Lorvino.Desktop.Utils.IO;
using Lorvino.Desktop.Utils.Lorvino;

namespace Lorvino.Desktop.Tests.Pez
{
    /// <summary>
    /// Two users' stores in temporary folders: a presentation with a photo and a song in the source one, the
    /// exporter over it, and the importer into the target one, with the dialogs' answers set by the tests.
    /// </summary>
    public sealed class PezWorld : IDisposable
    {
        /// <summary>
        /// The media manager fake treats only URLs beginning with this prefix as local, so both
        /// media URLs in LorvinoXml count as local media.
        /// </summary>
        public const string LocalHost = "http://local.assets.example/";

        /// <summary>
        /// One image object whose source and resource both point at photo.png, one text object, and
        /// a background track snd1 pointing at song.mp3 that the path's playTrack step refers to.
        /// </summary>
        public const string LorvinoXml =
            "<zuiprezi><hash>first-hash</hash><zui-table>" +
            "<object id=\"img1\" type=\"image\"><source>res1<url>" + LocalHost + "photo.png</url></source><resource><id>res1</id><url>" + LocalHost + "photo.png</url></resource></object>" +
            "<object id=\"txt1\" type=\"text\"><p>Hello</p></object>" +
            "</zui-table>" +
            "<sound bgTrackId=\"snd1\"><t id=\"snd1\" url=\"" + LocalHost + "song.mp3\" resource=\"null\" /></sound>" +
            "<path><s><playTrack id=\"snd1\" /></s></path></zuiprezi>";

        public PezWorld()
        {
            // CreateMediaEntity puts the URL into both Url and UnifiedUrl and takes the last '/'
            // segment as FileName, so LocalHost + "photo.png" gives FileName "photo.png".
            // IsLocalUrl does an ordinal prefix test against LocalHost.
            MediaManager = StoreFake.Of<IMediaManager>(fake => fake
                .Answer("CreateMediaEntity", arguments => new MediaEntity { Url = (string)arguments[0], UnifiedUrl = (string)arguments[0], FileName = ((string)arguments[0]).Split('/').Last() })
                .Answer("IsLocalUrl", arguments => ((string)arguments[0]).StartsWith(LocalHost, StringComparison.Ordinal)));
            // A single processor serves both exporter and importer. It logs through the source
            // world's logging even while importing.
            XmlProcessor = new CoreLorvinoXmlProcessor(new CompressionLibrary(), Source.Logging, MediaManager, new HashProvider(), new KeyGenerator());
            // Source and Target are set by their property initialisers before this constructor
            // body runs, so their stores can be created here.
            SourceStore = Source.CreateStore();
            TargetStore = Target.CreateStore();
            // Each world's temporary directory is redirected to a "temp" folder under its own
            // root, which keeps exporter and importer scratch files inside that world's folder.
            StoreFake.Behind(Source.Paths).Answer("GetTemporaryDirectory", arguments => new TemporaryDirectory(Path.Combine(Source.Root, "temp")));
            StoreFake.Behind(Target.Paths).Answer("GetTemporaryDirectory", arguments => new TemporaryDirectory(Path.Combine(Target.Root, "temp")));
        }

        public StoreWorld Source { get; } = new StoreWorld();

        public StoreWorld Target { get; } = new StoreWorld();

        public CoreLorvinoStore SourceStore { get; }

        public CoreLorvinoStore TargetStore { get; }

        public IMediaManager MediaManager { get; }

        public CoreLorvinoXmlProcessor XmlProcessor { get; }

        public ICoreDialogDisplayer Dialogs { get; } = StoreFake.Of<ICoreDialogDisplayer>();

        public ILorvinoOpener Opener { get; } = StoreFake.Of<ILorvinoOpener>();

        /// <summary>
        /// Reports presentation creation as enabled; the importer receives this fake.
        /// </summary>
        public IProductCapabilities Capabilities { get; } = StoreFake.Of<IProductCapabilities>(fake => fake.Returns("get_IsLorvinoCreationEnabled", true));

        /// <summary>
        /// A real displayer rather than a fake, so tests can read the import statuses it collects.
        /// </summary>
        public ImportStatusDisplayer ImportStatuses { get; } = new ImportStatusDisplayer();

        public ISyncManager SyncManager { get; } = StoreFake.Of<ISyncManager>();

        /// <summary>
        /// The importer's timer, which the tests move on.
        /// </summary>
        public HistoricalScheduler Timer { get; } = new HistoricalScheduler();

        /// <summary>
        /// The exporter's save prompt returns this path, so the exported package lands here and the
        /// importer can be pointed at it.
        /// </summary>
        public string PezFilePath => Path.Combine(Source.Root, "exported.pez");

        /// <summary>
        /// Media library folder of a presentation: "Media" under its files root in the given world.
        /// Both AddSourceLorvinoAsync and SourceMediaStore use it, so the exporter finds the files
        /// written there.
        /// </summary>
        public static string MediaLibrary(StoreWorld world, Lid lid)
        {
            return Path.Combine(world.Paths.GetLorvinoFilesRootPath(lid), "Media");
        }

        /// <summary>
        /// Saves the presentation in the source store with the named files of its media library.
        /// </summary>
        public async Task<LorvinoDescriptor> AddSourceLorvinoAsync(string title, Oid oid, params string[] mediaFileNames)
        {
            // Every presentation added this way is given the id "source-1".
            var lorvinoDescriptor = Source.Descriptor("source-1", title);
            lorvinoDescriptor.Oid = oid;
            await SourceStore.AddAndSaveLorvinoDescriptorAsync(lorvinoDescriptor);
            // Every added presentation gets the same LorvinoXml.
            await SourceStore.SaveLorvinoXmlAsync(lorvinoDescriptor.Lid, LorvinoXml);
            foreach (var fileName in mediaFileNames)
            {
                // Each file holds three bytes, the last being the name's length, so "photo.png"
                // gets {1, 2, 9} and files with names of different lengths differ in content.
                Source.FileManager.WriteFile(Path.Combine(MediaLibrary(Source, lorvinoDescriptor.Lid), fileName), new byte[] { 1, 2, (byte)fileName.Length });
            }

            return lorvinoDescriptor;
        }

        /// <summary>
        /// A new fake is built on each read. It maps any Lid to that presentation's media library
        /// in the source world.
        /// </summary>
        public IMediaStore SourceMediaStore => StoreFake.Of<IMediaStore>(fake => fake.Answer("GetMediaLibraryPath", arguments => MediaLibrary(Source, (Lid)arguments[0])));

        public PezFileExporter CreateExporter()
        {
            // The creator reads everything from the source side: store, thumbnails, media store
            // and file manager.
            var creator = new PezFileCreator(new SerializationHelper(), SourceStore, Source.Thumbnails, SourceMediaStore, MediaManager, XmlProcessor,
                                             new CompressionLibrary(), new EmbeddedResourceManager(), Source.Logging, Source.FileManager);
            // The view manager fake answers the save prompt with PezFilePath without any user
            // interaction.
            return new PezFileExporter(creator, StoreFake.Of<IViewManager>(fake => fake.Returns("PromptUserFileSaveSelection", PezFilePath)), Dialogs,
                                       StoreFake.Of<IUriNavigator>(), Opener, StoreFake.Of<IExportLoggingHelper>(), Source.Logging, new ExportStatusViewModelGetter(),
                                       Source.I18n, new SchedulerHelper(), StoreFake.Of<IFakeProgressCreator>());
        }

        public PezFileImporter CreateImporter()
        {
            // A single connection checker fake is shared by the structure importer and the
            // importer.
            var offline = StoreFake.Of<IConnectionHealthChecker>();
            // The helper hands out Timer as its TimerScheduler, which puts the importer's delays
            // under the test's control.
            var schedulers = StoreFake.Of<ISchedulerHelper>(fake => fake.Returns("get_TimerScheduler", Timer));
            // Writes into the target world's paths, preferences, file manager and store, and
            // shares XmlProcessor and MediaManager with the exporter.
            var structureImporter = new PezStructureImporter(Target.Paths, Target.Preferences, XmlProcessor, Target.FileManager, new SerializationHelper(), TargetStore,
                                                             Target.Thumbnails, offline, StoreFake.Of<IPdomServiceProvider>(), StoreFake.Of<IFontUpdater>(), MediaManager);
            // Target.Counts fills two constructor parameters.
            return new PezFileImporter(new CompressionLibrary(), Target.Paths, Capabilities, XmlProcessor, Target.FileManager, new SerializationHelper(), TargetStore,
                                       Target.Thumbnails, offline, StoreFake.Of<IFontUpdater>(), SyncManager, Dialogs, StoreFake.Of<IViewManager>(),
                                       Target.Logging, MediaManager, ImportStatuses, Opener, structureImporter, new KeyGenerator(), Target.Counts, Target.Counts,
                                       Target.I18n, schedulers, StoreFake.Of<IFakeProgressCreator>());
        }

        /// <summary>
        /// Releases the source and target worlds.
        /// </summary>
        public void Dispose()
        {
            Source.Dispose();
            Target.Dispose();
        }
    }
}
