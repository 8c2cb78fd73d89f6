/*
 * Builds a signed-in user's store, filter list, home-screen list and card view models. Real
 * classes are used where behaviour is checked and StoreFake objects for the rest, and all of them
 * share one set of services. Every store made by CreateStore reads and writes the same folder
 * under Root, so tests can save with one store and reload with another. The list, filter list and
 * cards share the filter provider, search text provider and folder store, so a change made through
 * the world reaches each of them. Dispose deletes Root.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.Utils.Localization;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Core.Utils.Localization;
using Lorvino.Desktop.Utils.Lorvino;
using Lorvino.Desktop.ViewModels;

namespace Lorvino.Desktop.Tests.Store
{
    /// <summary>
    /// The store and the home screen's list of a signed-in user, with the user's storage in a
    /// temporary folder that is deleted afterwards.
    /// </summary>
    public sealed class StoreWorld : IDisposable
    {
        public StoreWorld()
        {
            // A new GUID per world gives each test its own folder under the system temp path, so
            // tests running side by side never share files.
            Root = Path.Combine(Path.GetTempPath(), "lorvino-store-tests", Guid.NewGuid().ToString("N"));
            User = new UserAccount { UserId = UserId.Create("user-1"), UserName = "ada@example.com", FirstName = "Ada", LastName = "Lovelace" };
            // The answer reads User when it is called, not when it is set up, so assigning another
            // user later changes what every consumer sees.
            Preferences = StoreFake.Of<IPreferencesDataStorage>(fake => fake.Answer("get_UserAccount", arguments => User));
            // GetLorvinoFilesRootPath expects a Lid as its first argument and maps it to that
            // lid's own folder under LorvinosRoot. The store tests rely on this layout when they
            // check files on disk.
            Paths = StoreFake.Of<IUserStoragePathProvider>(fake => fake
                .Answer("GetLorvinosRootPath", arguments => LorvinosRoot)
                .Answer("GetLorvinoFilesRootPath", arguments => Path.Combine(LorvinosRoot, ((Lid)arguments[0]).Value))
                .Answer("GetCachePath", arguments => Path.Combine(Root, "cache")));
            Logging = StoreFake.Of<IStructuredLogging>();
            // FileManager and I18n are set by their property initializers, which run before this
            // constructor body, so they are ready to be passed here.
            Thumbnails = new ThumbnailImageCache(FileManager, Paths);
            Folders = new FolderStore(new KeyGenerator());
            AppDependentI18n = new CoreI18n(I18n);
            FilterProvider = new LorvinoFilterProvider(AppDependentI18n);
            Localization = StoreFake.Of<ILocalizationManager>(fake => fake.Returns("get_CurrentUICulture", System.Globalization.CultureInfo.InvariantCulture));
            ChildWindows = StoreFake.Of<IChildWindowStatusMonitor>(fake => fake
                .Returns("get_ChildWindowOpened", Observable.Never<WindowId>())
                .Returns("get_ChildWindowClosed", Observable.Never<WindowId>()));
            // The list asks this factory for each card, and answering with CreateCard gives it
            // real card view models over the given descriptor.
            CardFactory = StoreFake.Of<IObjectFactory>(fake => fake.Answer("CreateLorvinoCard", arguments => CreateCard((LorvinoDescriptor)arguments[0])));
            UserAuthenticator = StoreFake.Of<IUserAuthenticator>(fake => fake.Returns("get_LoginStateChanged", LoginStateChanged));
        }

        public string Root { get; }

        public string LorvinosRoot => Path.Combine(Root, "lorvinos");

        /// <summary>
        /// The signed-in user; a test may sign in another one.
        /// </summary>
        public UserAccount User { get; set; }

        public IPreferencesDataStorage Preferences { get; }

        public IUserStoragePathProvider Paths { get; }

        public IStructuredLogging Logging { get; }

        public FileManager FileManager { get; } = new FileManager();

        public I18n I18n { get; } = new I18n();

        public ThumbnailImageCache Thumbnails { get; }

        public FolderStore Folders { get; }

        public CoreI18n AppDependentI18n { get; }

        public LorvinoFilterProvider FilterProvider { get; }

        public SearchTextProvider Search { get; } = new SearchTextProvider();

        public LorvinoCountDisplayer Counts { get; } = new LorvinoCountDisplayer();

        public ILocalizationManager Localization { get; }

        public IChildWindowStatusMonitor ChildWindows { get; }

        public IObjectFactory CardFactory { get; }

        /// <summary>
        /// Tells the view models that a user signed in (true) or out (false).
        /// </summary>
        public Subject<bool> LoginStateChanged { get; } = new Subject<bool>();

        public IUserAuthenticator UserAuthenticator { get; }

        public CoreLorvinoStore CreateStore()
        {
            // Each call builds a separate store over the same path provider and thumbnail cache,
            // so a second store sees earlier work through the disk once it is initialized.
            return new CoreLorvinoStore(StoreFake.Of<IProductCapabilities>(),
                                        FileManager,
                                        new SerializationHelper(),
                                        I18n,
                                        new EmbeddedResourceManager(),
                                        StoreFake.Of<IMediaManager>(),
                                        Paths,
                                        Thumbnails,
                                        null,
                                        Logging,
                                        new KeyGenerator(),
                                        new RobustFileManager(),
                                        new LorvinoDescriptorFactory(Preferences, new CoreDefaultLorvinoTitleProvider()));
        }

        public CoreLorvinoFilterListViewModel CreateFilterList()
        {
            return new CoreLorvinoFilterListViewModel(Folders,
                                                      AppDependentI18n,
                                                      Localization,
                                                      Logging,
                                                      StoreFake.Of<IDialogDisplayer>(),
                                                      StoreFake.Of<IConnectionHealthChecker>(),
                                                      UserAuthenticator,
                                                      new SchedulerHelper());
        }

        public LorvinoListViewModel CreateList()
        {
            // The list gets the shared FilterProvider and Search, which is why tests can change
            // filters and search text on the world and read the result from the list.
            return new LorvinoListViewModel(CardFactory, FilterProvider, Search, Preferences, I18n);
        }

        public CoreLorvinoCardViewModel CreateCard(LorvinoDescriptor lorvinoDescriptor)
        {
            // Each card shares the folder store, thumbnail cache, preferences and child window
            // monitor with the world. Sync, connection and cancellation services are StoreFake
            // objects that answer with defaults.
            return new CoreLorvinoCardViewModel(lorvinoDescriptor,
                                                new LorvinoThumbnailLoader(Thumbnails),
                                                new PermissionHandler(Preferences),
                                                Logging,
                                                new CustomIntervalFormatter(I18n, Localization),
                                                StoreFake.Of<IConnectionHealthChecker>(),
                                                StoreFake.Of<ISyncManager>(),
                                                ChildWindows,
                                                I18n,
                                                Localization,
                                                Folders,
                                                new SchedulerHelper(),
                                                StoreFake.Of<ILocalCancellationCoordinator>(),
                                                StoreFake.Of<IProductCapabilities>());
        }

        /// <summary>
        /// A descriptor of the user's own, last changed the given number of days ago.
        /// </summary>
        public LorvinoDescriptor Descriptor(string lid, string title, int daysAgo = 0)
        {
            // LastModifiedAt counts whole days back from the current UTC time, so a daysAgo of 3
            // gives three days before now. The signed-in user owns the descriptor and may edit it.
            return new LorvinoDescriptor
            {
                Lid = Lid.Create(lid),
                Title = title,
                OwnerId = User.UserId,
                CanEdit = true,
                LastModifiedAt = DateTime.UtcNow.AddDays(-daysAgo)
            };
        }

        /// <summary>
        /// A synced descriptor: online, with nothing left to upload.
        /// </summary>
        public LorvinoDescriptor SyncedDescriptor(string lid, string title, UserId owner = null)
        {
            var lorvinoDescriptor = Descriptor(lid, title);
            // The Oid is the lid with the oid- prefix, so tests can look it up by name. Equal Hash
            // and UploadedHash values mean there is nothing to upload.
            lorvinoDescriptor.Oid = Oid.Create("oid-" + lid);
            lorvinoDescriptor.OwnerId = owner ?? User.UserId;
            lorvinoDescriptor.Hash = "hash-" + lid;
            lorvinoDescriptor.UploadedHash = "hash-" + lid;
            // Synced and online versions are both 3, so the local copy counts as current until a
            // test raises OnlineVersion.
            lorvinoDescriptor.SyncedVersion = 3;
            lorvinoDescriptor.OnlineVersion = 3;
            lorvinoDescriptor.IsDownloaded = true;
            return lorvinoDescriptor;
        }

        public void Dispose()
        {
            try
            {
                if (Directory.Exists(Root))
                {
                    // The folder tree is deleted recursively. An IOException is swallowed, so a
                    // file still in use leaves the folder behind instead of failing the test.
                    Directory.Delete(Root, true);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
