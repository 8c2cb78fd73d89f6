using System;

namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// An update session after its check: it downloads and installs the update found; disposing it ends the session.
    /// </summary>
    public sealed class UpdateDownloader : IDisposable
    {
        private readonly Func<IObservable<ApplicationUpdateEvent>> downloadAndInstallUpdate;
        private readonly Action endSession;

        public UpdateDownloader(CheckForUpdateResult checkForUpdateResult, Func<IObservable<ApplicationUpdateEvent>> downloadAndInstallUpdate, Action endSession)
        {
            this.CheckForUpdateResult = checkForUpdateResult;
            this.downloadAndInstallUpdate = downloadAndInstallUpdate;
            this.endSession = endSession;
        }

        public CheckForUpdateResult CheckForUpdateResult { get; }

        /// <summary>
        /// Downloads the update (unless it is already downloaded) and installs it on subscription, with the
        /// events of both; the sequence ends when the installation has ended.
        /// </summary>
        public IObservable<ApplicationUpdateEvent> DownloadAndInstallUpdateAsync()
        {
            return this.downloadAndInstallUpdate();
        }

        public void Dispose()
        {
            this.endSession();
        }
    }
}
