// Stand-in for the online service's update feed (ICoreUpdateService): the appcast and the installers are files in its folder.
using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Services.Interfaces;

namespace OnlineService
{
    /// <summary>
    /// A URL names a file in the stand-in's folder (see OnlineServiceFolder.PathOf); a download copies it in
    /// chunks, reporting the percentage after each.
    /// </summary>
    public class CoreUpdateService : ICoreUpdateService
    {
        private const int ChunkSize = 81920;

        private readonly string root;

        public CoreUpdateService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<string> DownloadAppCastAsync(string appCastUrl, CancellationToken cancellationToken)
        {
            string path = string.IsNullOrEmpty(appCastUrl) ? null : OnlineServiceFolder.PathOf(this.root, appCastUrl);

            return Task.FromResult(File.Exists(path) ? File.ReadAllText(path) : null);
        }

        public IObservable<DownloadProgress> DownloadAsync(string url, string localFilePath, CancellationToken cancellationToken)
        {
            return Observable.Create<DownloadProgress>(async (observer, unsubscribed) =>
            {
                using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, unsubscribed))
                using (var source = File.OpenRead(OnlineServiceFolder.PathOf(this.root, url)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(localFilePath));
                    using (var target = File.Create(localFilePath))
                    {
                        var buffer = new byte[ChunkSize];
                        int read;
                        while ((read = await source.ReadAsync(buffer, 0, buffer.Length, cancellation.Token)) > 0)
                        {
                            await target.WriteAsync(buffer, 0, read, cancellation.Token);
                            observer.OnNext(new DownloadProgress(100.0 * source.Position / Math.Max(source.Length, 1), source.Length));
                        }
                    }
                }
            });
        }
    }
}
