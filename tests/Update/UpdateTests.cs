/*
 * Tests run the update check, download, checksum check and offer end to end against files written
 * into a temporary folder, with the view manager replaced by a StoreFake that records every view
 * model it is asked to show. Each test first publishes an appcast through PublishAppCast and then
 * builds a CoreApplicationUpdater through CreateUpdater, and sometimes a CoreAutoUpdaterManager on
 * top of it. State on disk outlives one updater: a second CreateUpdater call reads back what the
 * first downloaded. Dispose removes the whole temporary root after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models.Update;
using Lorvino.Desktop.Tests.SignIn;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils;
using Lorvino.Desktop.Utils.App;
using Lorvino.Desktop.Utils.Update;
using Lorvino.Desktop.ViewModels.Update;
using OnlineService;
using Xunit;

namespace Lorvino.Desktop.Tests.Update
{
    /// <summary>
    /// The program at version 6.0.0 with its update storage in a temporary folder, over an online service stand-in
    /// whose folder holds the appcast the shipped Settings/updater.json names, the installers and the change logs.
    /// </summary>
    public sealed class UpdateTests : IDisposable
    {
        /// <summary>
        /// The change log served for 6.0.1; tests compare it with the copy saved under the download
        /// folder and with the release notes of the offer.
        /// </summary>
        private const string ChangeLog = "<h1>6.0.1</h1><p>Faster saving.</p>";

        /// <summary>
        /// A fresh GUID per instance, and xUnit builds a new instance for each test, so no two
        /// tests share storage or service files.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "lorvino-update-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Both the bytes served as the 6.0.1 installer and the input of the matching checksum in
        /// the tests that expect success.
        /// </summary>
        private readonly byte[] installer = Encoding.UTF8.GetBytes("installer of 6.0.1");
        /// <summary>
        /// The order here is the order of show calls, which the tests read with First, Last and
        /// Single.
        /// </summary>
        private readonly List<object> shownViewModels = new List<object>();
        private readonly IStructuredLogging logging = StoreFake.Of<IStructuredLogging>();
        private readonly ICoreUserStoragePathProvider paths;
        private readonly ICoreViewManager viewManager;

        public UpdateTests()
        {
            // Both folders must exist before any file is written or the path provider is built.
            Directory.CreateDirectory(Path.Combine(this.root, "storage"));
            Directory.CreateDirectory(Path.Combine(this.ServiceRoot, "updates"));
            File.WriteAllBytes(Path.Combine(this.ServiceRoot, "updates", "Lorvino-6.0.1.exe"), this.installer);
            File.WriteAllText(Path.Combine(this.ServiceRoot, "updates", "changelog-6.0.1.html"), ChangeLog);

            var registry = new MemoryRegistryStorage();
            // The path provider reads this value; it points at the storage folder made above,
            // inside the root that Dispose deletes.
            registry.SetValue("StorageRoot", Path.Combine(this.root, "storage"));
            this.paths = new CoreUserStoragePathProvider(StoreFake.Of<IPreferencesDataStorage>(), new StorageIdentifierProvider(), new FileManager(), registry, this.logging);
            // The download view answers null, while the updater view answers at once with
            // RemindMeLater, so a flow that reaches the offer ends as if the user postponed it.
            this.viewManager = StoreFake.Of<ICoreViewManager>(fake => fake
                .Answer("ShowDownloadUpdateView", arguments => { this.shownViewModels.Add(arguments[0]); return null; })
                .Answer("ShowApplicationUpdaterView", arguments =>
                {
                    this.shownViewModels.Add(arguments[0]);
                    return Observable.Return(UpdateViewResult.RemindMeLater);
                }));
        }

        private string ServiceRoot => Path.Combine(this.root, "service");

        [Fact]
        public async Task NewerVersion_IsDownloadedCheckedAndOfferedWithItsChangeLog()
        {
            // The checksum matches the bytes written at setup, so the download should pass its
            // check.
            this.PublishAppCast("6.0.1", Checksum(this.installer));
            var updater = this.CreateUpdater();

            await this.CreateManager(updater).StartManualUpdateProcessAsync(UpdateStartedFrom.Settings, CancellationToken.None);

            string updateFolder = Path.Combine(this.paths.UpdateDownloadFolder, "6.0.1");
            Assert.Equal(this.installer, File.ReadAllBytes(Path.Combine(updateFolder, "Lorvino-6.0.1.exe")));
            Assert.Equal(ChangeLog, File.ReadAllText(Path.Combine(updateFolder, "metadata", "changelog.html")));
            Assert.True(File.Exists(Path.Combine(updateFolder, "metadata", "checksum.ok")));
            Assert.False(File.Exists(Path.Combine(updateFolder, "metadata", "critical")));

            var offer = Assert.IsType<UpdateViewModel>(this.shownViewModels.Last());
            Assert.Equal(new Version(6, 0, 1), offer.DownloadedUpdateVersion);
            Assert.Equal(ChangeLog, offer.ReleaseNotes);
            // The first view shown is the download view, and it must have reached 100 by the end.
            Assert.Equal(100, Assert.IsType<DownloadUpdaterViewModel>(this.shownViewModels.First()).ProgressValue);

            // Remind me later was chosen; the next start finds the download and when it was offered.
            var nextStart = this.CreateUpdater();
            // A new updater with no shared memory still finds the installer, so this state is read
            // back from the storage folder.
            Assert.Equal(Path.Combine(updateFolder, "Lorvino-6.0.1.exe"), nextStart.LatestDownloadedUpdateInfo.UpdaterPath);
            Assert.Equal(UpdateType.Normal, nextStart.LatestDownloadedUpdateInfo.UpdateType);
            // The offer just made counts as a notification, so its time must fall within the last
            // minute.
            Assert.InRange(nextStart.GetLastNotificationTime(nextStart.LatestDownloadedUpdateInfo), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }

        [Fact]
        public async Task SameVersion_IsNoUpdate()
        {
            // Same version as the AppVersion 6.0.0 reported in CreateUpdater.
            this.PublishAppCast("6.0.0", Checksum(this.installer));
            var updater = this.CreateUpdater();

            await this.CreateManager(updater).StartManualUpdateProcessAsync(UpdateStartedFrom.Settings, CancellationToken.None);

            // Single: only the download view is shown, with no offer after it.
            Assert.Equal(CheckForUpdateStatus.NoUpdateFound, Assert.IsType<DownloadUpdaterViewModel>(this.shownViewModels.Single()).Status);
            Assert.False(Directory.Exists(Path.Combine(this.paths.UpdateDownloadFolder, "6.0.0")));
            Assert.Null(updater.LatestDownloadedUpdateInfo);
        }

        [Fact]
        public async Task CorruptDownload_FailsOnItsChecksumAndLeavesNothing()
        {
            // Checksum of other bytes than the served installer, so the two must differ.
            this.PublishAppCast("6.0.1", Checksum(Encoding.UTF8.GetBytes("the installer as published")));
            var updater = this.CreateUpdater();
            var steps = new List<ApplicationUpdateEventType>();
            // Subscribing before the check captures every event of the run.
            updater.UpdateProgress.Subscribe(progress => steps.Add(progress.EventType));

            // The using block disposes the downloader even though the call inside it throws.
            using (var updateDownloader = await updater.CheckForUpdatesAsync(UpdateStartedFrom.Settings, CancellationToken.None))
            {
                var error = await Assert.ThrowsAsync<DownloadUpdateFailedException>(async () => await updateDownloader.DownloadAndInstallUpdateAsync());
                // The message text is part of what is checked, not just the exception type.
                Assert.Contains("checksum check failed", error.Message);
            }

            // The failed download must leave no version folder behind.
            Assert.False(Directory.Exists(Path.Combine(this.paths.UpdateDownloadFolder, "6.0.1")));
            Assert.Null(updater.LatestDownloadedUpdateInfo);
            Assert.Equal(ApplicationUpdateEventType.UpdateFailed, steps.Last());
        }

        [Fact]
        public async Task CriticalUpdate_IsMarkedAndRemindedSoonerThanANormalOne()
        {
            // Type 1 in the appcast, which the next start must read as Critical.
            this.PublishAppCast("6.0.1", Checksum(this.installer), updateType: 1);
            var updater = this.CreateUpdater();
            using (var updateDownloader = await updater.CheckForUpdatesAsync(UpdateStartedFrom.Background, CancellationToken.None))
            {
                // Started from Background and called directly, so no manager and no views take
                // part here.
                await updateDownloader.DownloadAndInstallUpdateAsync();
            }

            var nextStart = this.CreateUpdater();
            var critical = nextStart.LatestDownloadedUpdateInfo;
            Assert.Equal(UpdateType.Critical, critical.UpdateType);
            var manager = this.CreateManager(nextStart);

            // Dismissed three days ago: past the two days of a critical update, within the seven of a normal one.
            nextStart.SaveNotificationTimeUtc(critical, DateTime.UtcNow.AddDays(-3));
            // Same versions as the saved update and only the type changed, so the type alone
            // decides whether the three-day-old dismissal blocks the offer.
            manager.HandleUpdateDownloaded(new CoreUpdateInfo { InstalledVersion = critical.InstalledVersion, UpdateVersion = critical.UpdateVersion, UpdateType = UpdateType.Normal });
            Assert.Empty(this.shownViewModels);
            manager.HandleUpdateDownloaded(critical);
            Assert.IsType<UpdateViewModel>(this.shownViewModels.Single());
        }

        [Fact]
        public void AppCastParser_RefusesMalformedAppCasts()
        {
            var parser = new AppCastParser();
            var installed = new Version(6, 0, 0);

            // Unclosed markup must throw rather than yield a partial item.
            Assert.Throws<XmlException>(() => parser.Parse("<item><version>6.0.1</version>", installed));
            // This wrapped form must also be refused with an XmlException.
            Assert.Throws<XmlException>(() => parser.Parse("<rss><item><version>6.0.1</version></item></rss>", installed));
            var missing = Assert.Throws<XmlException>(() => parser.Parse("<item><version>6.0.1</version><updaterchangelog>c</updaterchangelog></item>", installed));
            // The error has to name the missing element.
            Assert.Contains("updaterurl", missing.Message);
            // Null text yields null, not an exception.
            Assert.Null(parser.Parse(null, installed));
        }

        public void Dispose()
        {
            if (Directory.Exists(this.root))
            {
                // Recursive, since storage and service each hold nested folders and files.
                Directory.Delete(this.root, true);
            }
        }

        private static string Checksum(byte[] content)
        {
            // MD5 gives 16 bytes; BitConverter writes them as 47 characters of uppercase hex pairs
            // joined by dashes, and dropping the dashes leaves the 32 characters used in the
            // appcast.
            return BitConverter.ToString(MD5.HashData(content)).Replace("-", string.Empty);
        }

        private void PublishAppCast(string version, string checksum, int updateType = 0)
        {
            // Only the version, checksum and type vary; the updater URL always names the 6.0.1
            // installer, even when the version published is 6.0.0. The full entries name files
            // never written to the service folder.
            File.WriteAllText(Path.Combine(this.ServiceRoot, "appcast.xml"),
                "<item><version>" + version + "</version>" +
                "<updaterurl>updates/Lorvino-6.0.1.exe</updaterurl><updaterchecksum>" + checksum + "</updaterchecksum>" +
                "<updaterchangelog>updates/changelog-6.0.1.html</updaterchangelog><updatetype>" + updateType + "</updatetype>" +
                "<fullurl>updates/missing.exe</fullurl><fullchecksum /><fullchangelog>updates/missing.html</fullchangelog></item>");
        }

        private CoreApplicationUpdater CreateUpdater()
        {
            // Both service clients read from the same service folder, and the environment reports
            // version 6.0.0, which each published version is compared against.
            return new CoreApplicationUpdater(this.logging,
                                              OnlineServiceAt.Folder<CoreUpdateService>(this.ServiceRoot),
                                              new AppCastParser(),
                                              this.paths,
                                              new FileManager(),
                                              new KeyGenerator(),
                                              new SingleExecutor(),
                                              new EmbeddedResourceManager(),
                                              OnlineServiceAt.Folder<BinaryDownloaderService>(this.ServiceRoot),
                                              StoreFake.Of<IEnvironmentInfoProvider>(fake => fake.Returns("get_AppVersion", "6.0.0")),
                                              StoreFake.Of<ILocalCancellationCoordinatorFactory>())
            {
                // The appcast URL comes from the shipped settings, so the appcast has to sit where
                // that file says inside the service folder.
                AppCastUrl = new CoreApplicationSettingsManager(new FileManager(), new SerializationHelper()).GetUpdaterConfiguration().AppcastUrl
            };
        }

        /// <summary>
        /// The manager as the program builds it, reading the shipped Settings/updater.json, with no editor open.
        /// </summary>
        private CoreAutoUpdaterManager CreateManager(CoreApplicationUpdater updater)
        {
            // The scheduler helper is shared with the sign-in tests, and the manager gets the same
            // updater the test already holds, so both see one state.
            return new CoreAutoUpdaterManager(new CoreApplicationSettingsManager(new FileManager(), new SerializationHelper()),
                                              SignInWorld.SchedulerHelper,
                                              StoreFake.Of<IChildWindowStatusMonitor>(),
                                              this.logging,
                                              updater,
                                              StoreFake.Of<ILocalCancellationCoordinatorFactory>(),
                                              this.viewManager,
                                              StoreFake.Of<IConnectionHealthChecker>(),
                                              StoreFake.Of<ISyncManager>());
        }
    }
}
