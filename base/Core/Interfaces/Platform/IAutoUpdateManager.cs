using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Looks for updates of the program in the background and on demand.
    /// </summary>
    [InheritedExport]
    public interface IAutoUpdateManager
    {
        /// <summary>
        /// Starts the background checks on their schedule, when background updating is enabled.
        /// </summary>
        void StartScheduledUpdateChecks();

        bool IsUpdateDownloaded { get; }

        /// <summary>
        /// The step each update session is at.
        /// </summary>
        IObservable<ApplicationUpdateProgress> UpdateProgress { get; }

        /// <summary>
        /// Checks for an update at the user's request, shows the download and offers the update found.
        /// </summary>
        Task StartManualUpdateProcessAsync(UpdateStartedFrom startedFrom, CancellationToken cancellationToken);

        /// <summary>
        /// Offers the update already downloaded, without checking for a newer one.
        /// </summary>
        Task InstallDownloadedUpdateAsync(CancellationToken cancellationToken);
    }
}
