/*
 * Manages application updates: it checks an appcast for a newer version, downloads and
 * checksum-verifies the updater file into a per-version folder, and reports the downloaded update
 * to an observer. CheckForUpdatesAsync must run first, because it fills the session state's
 * AppCast, which DownloadUpdateAsync reads. Each version folder holds marker files in a metadata
 * subfolder, and GetLatestDownloadedUpdateInfo rebuilds the in-memory LatestDownloadedUpdateInfo
 * from them at construction. That scan also deletes stale or incomplete folders, so a later run
 * picks up what an earlier run downloaded.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using Lorvino.Desktop.Builders.Menu;
using Lorvino.Desktop.Constants;
using Lorvino.Desktop.Extensions;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models.Update;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Core;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Interfaces.Threading;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Services.Extensions;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces.Core;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Models.ReactiveExtensions;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.Update;
using JalleRio.Windows.Services.Interfaces;

namespace Lorvino.Desktop.Utils.Update
{
    /// <summary>
    /// Shared creation policy gives one instance per composition container, so
    /// LatestDownloadedUpdateInfo, ReleaseNotesHtmlFilePath and AppCastUrl are shared by every
    /// consumer.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreApplicationUpdater : ApplicationUpdater<CoreUpdateSessionState, CoreUpdateInfo>, ICoreApplicationUpdater
    {
        /// <summary>
        /// Every marker file lives in this subfolder of a version's download folder, apart from the
        /// updater file itself.
        /// </summary>
        private const string MetadataFolderName = "metadata";
        private const string ChangeLogFileName = "changelog.html";
        /// <summary>
        /// An empty file whose presence means the updater file passed the checksum test;
        /// ProcessDownloadedUpdateInfo ignores folders without it.
        /// </summary>
        private const string ChecksumOkFileName = "checksum.ok";
        private const string CriticalFileName = "critical";
        /// <summary>
        /// Holds the last notification time as invariant-culture text, written by
        /// SaveNotificationTimeUtc and read by GetLastNotificationTime.
        /// </summary>
        private const string LastNotificationFileName = "notif"; 
       
        private readonly IStructuredLogging structuredLogging;
        private readonly ICoreUpdateService coreUpdateService;
        private readonly IAppCastParser appCastParser;
        private readonly ICoreUserStoragePathProvider userStoragePathProvider;
        private readonly IFileManager fileManager;
        private readonly IKeyGenerator keyGenerator;
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly ILocalCancellationCoordinator localCancellationCoordinator;

        public CoreApplicationUpdater(
            IStructuredLogging structuredLogging,
            ICoreUpdateService coreUpdateService,
            IAppCastParser appCastParser,
            ICoreUserStoragePathProvider userStoragePathProvider,
            IFileManager fileManager,
            IKeyGenerator keyGenerator,
            ISingleExecutor singleExecutor,
            IEmbeddedResourceManager embeddedResourceManager,
            IBinaryDownloaderService binaryDownloaderService,
            IEnvironmentInfoProvider environmentInfoProvider,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory)
            : base(singleExecutor, structuredLogging, fileManager, embeddedResourceManager, environmentInfoProvider)
        {
            this.structuredLogging = structuredLogging;
            this.coreUpdateService = coreUpdateService;
            this.appCastParser = appCastParser;
            this.userStoragePathProvider = userStoragePathProvider;
            this.fileManager = fileManager;
            this.keyGenerator = keyGenerator;
            this.binaryDownloaderService = binaryDownloaderService;
            // This token cancels the appcast and updater downloads on app closing; the changelog
            // download uses the session's own token instead.
            this.localCancellationCoordinator =
                localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(CancellationReason.AppClosing);

            // Runs the disk scan during construction, which can delete folders and set
            // ReleaseNotesHtmlFilePath before any check is made.
            this.LatestDownloadedUpdateInfo = this.GetLatestDownloadedUpdateInfo();
        }

        public string AppCastUrl { get; set; }

        public override async Task<CheckForUpdateResult> CheckForUpdatesAsync(CoreUpdateSessionState state)
        {
            // Getting the updater's data
            string appCastRaw = await this.coreUpdateService.DownloadAppCastAsync(this.AppCastUrl, this.localCancellationCoordinator.Token);
            // The parser also receives the installed version; a null result is treated as a failed
            // download below.
            state.AppCast = this.appCastParser.Parse(appCastRaw, this.InstalledVersion);

            if (state.AppCast == null)
            {
                throw new DownloadUpdateFailedException(string.Format("Could not download appcast from {0}", this.AppCastUrl));
            }

            string updateDownloadDir = this.userStoragePathProvider.GetUpdaterDownloadPath(state.AppCast.UpdateVersion);
            string changelogFilePath = Path.Combine(updateDownloadDir, MetadataFolderName, ChangeLogFileName); 
            // Set even when no changelog is written, so the file at this path may not exist.
            this.ReleaseNotesHtmlFilePath = changelogFilePath;

            var updateInfo = new UpdateInfo { InstalledVersion = this.InstalledVersion, UpdateVersion = state.AppCast.UpdateVersion };

            // When nothing has been downloaded, the null-conditional yields null, the comparison
            // fails and the check goes on. A match returns true for both flags, which sets it
            // apart from the newer-version result below.
            if (state.AppCast.UpdateVersion == this.LatestDownloadedUpdateInfo?.UpdateVersion)
            {
                return new CheckForUpdateResult(true, true, updateInfo);
            }

            // Example: installed 1.2.0 and appcast 1.3.0 download the changelog and report an
            // update; 1.3.0 installed against a 1.3.0 appcast falls through to the empty result.
            if (this.InstalledVersion < state.AppCast.UpdateVersion)
            {
                // Download release notes for dialogue
                var changelogHtml = await this.binaryDownloaderService.DownloadStringAsync(
                    state.AppCast.ChangelogUrl, 
                    state.CancellationToken);

                // An empty or whitespace changelog is neither written nor cached, so
                // CachedReleaseNotes keeps its earlier value.
                if (!String.IsNullOrWhiteSpace(changelogHtml))
                {
                    this.fileManager.WriteTextFile(changelogFilePath, changelogHtml);
                    this.CachedReleaseNotes = changelogHtml;
                }

                return new CheckForUpdateResult(true, false, updateInfo);
            }

            return new CheckForUpdateResult();
        }        

        public override async Task DownloadUpdateAsync(CoreUpdateSessionState state, IObserver<ApplicationUpdateEvent> observer)
        {
            string updateDownloadDir = this.userStoragePathProvider.GetUpdaterDownloadPath(state.AppCast.UpdateVersion);
            string changelogFilePath = Path.Combine(updateDownloadDir, MetadataFolderName, ChangeLogFileName);
            string updaterFilePath = Path.Combine(updateDownloadDir, AppCastExtensions.GetUpdaterFileName(state.AppCast));

            try
            {
                // The steps run in a fixed order: download, verify, then write markers. The
                // checksum.ok marker therefore appears only after verification succeeds, so the
                // startup scan never accepts an unverified file.
                await this.DownloadUpdateFileAsync(state.AppCast.DownloadUrl, updaterFilePath, observer);

                if (!this.IsCheckSumCorrect(state, updaterFilePath))
                {
                    throw new DownloadUpdateFailedException(
                        string.Format("Could not download update from {0}: checksum check failed.", state.AppCast.DownloadUrl));
                }

                await this.fileManager.WriteTextFileAsync(Path.Combine(updateDownloadDir, MetadataFolderName, ChecksumOkFileName), "");

                if (state.AppCast.UpdateType == UpdateType.Critical)
                {
                    // The critical marker is how ProcessDownloadedUpdateInfo later restores
                    // UpdateType.Critical after a restart.
                    await this.fileManager.WriteTextFileAsync(Path.Combine(updateDownloadDir, MetadataFolderName, CriticalFileName), "");
                }

                this.ReleaseNotesHtmlFilePath = changelogFilePath;

                this.LatestDownloadedUpdateInfo =
                    new CoreUpdateInfo
                    {
                        InstalledVersion = this.InstalledVersion,
                        UpdateVersion = state.AppCast.UpdateVersion,
                        UpdaterPath = updaterFilePath,
                        UpdateType = state.AppCast.UpdateType
                    };
            }
            catch
            {
                // Any failure removes the whole version folder, including a partial download or
                // markers, and then rethrows so the caller still sees the error.
                this.fileManager.DeleteFolder(updateDownloadDir, true);
                throw;
            }
        }

        public override Task InstallUpdateAsync(CoreUpdateSessionState state, IObserver<ApplicationUpdateEvent> observer)
        {
            // No installation happens here; it only reports the downloaded info and returns an
            // already completed task.
            observer.OnNext(new UpdateDownloaded<CoreUpdateInfo>(this.LatestDownloadedUpdateInfo));
            return Task.Delay(0);
        }

        public DateTime GetLastNotificationTime(CoreUpdateInfo updateInfo)
        {
            string lastNotificationPathFile = Path.Combine(
                this.userStoragePathProvider.GetUpdaterDownloadPath(updateInfo.UpdateVersion),
                MetadataFolderName,
                LastNotificationFileName);

            // Parses with the invariant culture used for writing. Text that does not parse yields
            // DateTime.MinValue, which makes a notification look as if it never happened.
            if (!DateTime.TryParse(
                this.fileManager.ReadTextFile(lastNotificationPathFile),
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime lastNotificationTime))
            {
                return DateTime.MinValue;
            }

            return lastNotificationTime;
        }

        public void SaveNotificationTimeUtc(CoreUpdateInfo updateInfo, DateTime lastNotificationTime)
        {
            string lastNotificationPathFile = Path.Combine(
                this.userStoragePathProvider.GetUpdaterDownloadPath(updateInfo.UpdateVersion),
                MetadataFolderName,
                LastNotificationFileName);

            // Stores the value as passed, with no time-zone conversion. The invariant culture's
            // default format keeps whole seconds only, and the value reads back with Kind
            // Unspecified.
            this.fileManager.WriteTextFile(lastNotificationPathFile, lastNotificationTime.ToString(CultureInfo.InvariantCulture));
        }

        public override CoreUpdateInfo GetLatestDownloadedUpdateInfo()
        {
            CoreUpdateInfo latestUpdateInfo = null;

            // Example: installed 2.0 with folders 1.9, 2.1 and 2.3. Folder 1.9 is deleted, 2.3 is
            // returned, and 2.1 is kept on disk but not selected.
            foreach (string updateDir in this.fileManager.GetSubFolders(this.userStoragePathProvider.UpdateDownloadFolder))
            {
                try
                {
                    var currentUpdateInfo = this.ProcessDownloadedUpdateInfo(updateDir);

                    // Deletes folders that are incomplete (no checksum marker, or not exactly one
                    // file) and folders whose version is not newer than the installed one.
                    if (currentUpdateInfo == null || currentUpdateInfo.UpdateVersion <= this.InstalledVersion)
                    {
                        this.fileManager.DeleteFolder(updateDir, true);
                    }
                    else if (latestUpdateInfo == null || currentUpdateInfo?.UpdateVersion > latestUpdateInfo.UpdateVersion)
                    {
                        latestUpdateInfo = currentUpdateInfo;
                        // The release notes path follows the chosen folder, so the last assignment
                        // corresponds to the highest version.
                        this.ReleaseNotesHtmlFilePath = Path.Combine(updateDir, MetadataFolderName, ChangeLogFileName);
                    }
                }
                catch (Exception ex)
                {
                    // A failure in one folder is logged and skipped so the scan continues; that
                    // folder is not deleted.
                    this.structuredLogging.LogException(ex);
                }
            }

            return latestUpdateInfo;
        }

        public virtual CoreUpdateInfo ProcessDownloadedUpdateInfo(string updateDir)
        {            
            string metadataFolderPath = Path.Combine(updateDir, MetadataFolderName);
            if (this.fileManager.FileExists(Path.Combine(metadataFolderPath, ChecksumOkFileName)))
            {
                // The folder name must be a version string such as 2.3.0. Otherwise the Version
                // constructor throws, and the caller logs the exception.
                var parsingResult = new Version(Path.GetFileName(updateDir));               

                var files = this.fileManager.GetFiles(updateDir, "*.*").ToList();

                // Check if there is only a single file in the directory (that is the updater)
                if (files.Count == 1)
                {
                    return new CoreUpdateInfo
                    {
                        InstalledVersion = this.InstalledVersion,
                        UpdateVersion = parsingResult,
                        UpdaterPath = files[0],
                        UpdateType = this.fileManager.FileExists(Path.Combine(metadataFolderPath, CriticalFileName))
                            ? UpdateType.Critical
                            : UpdateType.Normal
                    };
                }
            }

            return null;
        }

        public virtual bool IsCheckSumCorrect(CoreUpdateSessionState state, string filePath)
        {
            // An appcast without a checksum accepts the file without hashing it.
            if (string.IsNullOrEmpty(state.AppCast.CheckSum))
            {
                return true;
            }

            using (Stream stream = this.fileManager.OpenFileRead(filePath))
            {
                // A file that cannot be opened counts as a mismatch.
                if (stream == null) return false;

                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(stream);
                    string checkSum = string.Empty;
                    // BitConverter produces uppercase pairs joined by dashes; removing the dashes
                    // gives, for bytes 0x0A and 0xFF, "0A-FF" becoming "0AFF". The comparison is
                    // case-sensitive, so the appcast value must be uppercase hex to match.
                    string calculatedCheckSum = BitConverter.ToString(hash).Split('-').Aggregate(checkSum, (current, chunk) => current + chunk);
                    return calculatedCheckSum == state.AppCast.CheckSum;
                }
            }
        }

        public virtual async Task DownloadUpdateFileAsync(string downloadUrl, string localFilePath, IObserver<ApplicationUpdateEvent> observer = null)
        {
            // Progress events are forwarded as side effects. Awaiting LastOrDefaultAsync completes
            // when the download sequence completes and rethrows its error, and it does not throw
            // if no progress event arrives.
            await this.coreUpdateService.DownloadAsync(downloadUrl, localFilePath, this.localCancellationCoordinator.Token)
                .Do(progress =>
                    {
                        if (observer == null)
                        {
                            return;
                        }

                        if (progress.TotalFileSizeInBytes.HasValue)
                        {
                            // Converts bytes to megabytes with 2^20 and rounds: 157,286,400 bytes
                            // gives 150, and a file under half a megabyte shows 0.
                            int totalMegabytes = (int)Math.Round(progress.TotalFileSizeInBytes.Value / 1048576.0);
                            observer.OnNext(new DownloadingUpdate(progress.ProgressValue, totalMegabytes));
                            return;
                        }

                        observer.OnNext(new DownloadingUpdate(progress.ProgressValue));
                    }).LastOrDefaultAsync();           
        }   

        public override CoreUpdateSessionState CreateUpdateSessionState(UpdateStartedFrom? startedFrom, CancellationToken cancellationToken)
        {
            // Each session gets a fresh key from the key generator, along with the caller's start
            // origin and the token used for the changelog download.
            return new CoreUpdateSessionState(this.keyGenerator.GenerateRandomKey(8), startedFrom, cancellationToken);
        }     
    }
}
