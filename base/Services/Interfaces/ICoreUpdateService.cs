using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Services.Interfaces
{
    /// <summary>
    /// Reaches the program's update feed: the appcast and the files it names.
    /// </summary>
    [InheritedExport]
    public interface ICoreUpdateService
    {
        /// <summary>
        /// The appcast's text; null when it cannot be downloaded.
        /// </summary>
        Task<string> DownloadAppCastAsync(string appCastUrl, CancellationToken cancellationToken);

        /// <summary>
        /// Downloads the file at the URL to the local path on subscription, with its progress; fails when the
        /// file cannot be downloaded.
        /// </summary>
        IObservable<DownloadProgress> DownloadAsync(string url, string localFilePath, CancellationToken cancellationToken);
    }
}
