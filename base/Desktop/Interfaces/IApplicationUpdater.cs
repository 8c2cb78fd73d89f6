using System;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Utils.Update;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Checks for, downloads and installs updates of the program.
    /// </summary>
    public interface IApplicationUpdater<TUpdateInfo> where TUpdateInfo : UpdateInfo
    {
        /// <summary>
        /// The newest update downloaded and checked on this machine; null when there is none.
        /// </summary>
        TUpdateInfo LatestDownloadedUpdateInfo { get; }

        /// <summary>
        /// The step each update session is at.
        /// </summary>
        IObservable<ApplicationUpdateProgress> UpdateProgress { get; }

        /// <summary>
        /// Starts an update session with its check; the session ends when the result is disposed.
        /// </summary>
        Task<UpdateDownloader> CheckForUpdatesAsync(UpdateStartedFrom startedFrom, CancellationToken cancellationToken);

        /// <summary>
        /// The release notes of the update, from their file or else as last downloaded.
        /// </summary>
        string ReadOrGetCachedReleaseNotesHtml();
    }
}
