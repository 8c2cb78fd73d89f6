/*
 * Fills in font files the font helper cannot find. It fetches the font list from the font service,
 * downloads each matching font's bytes from its URL and writes them to the cached fonts path.
 * DownloadMissingFontsAsync starts from the caller's names and reports whether every one of them
 * resolves afterwards. DownloadMissingFontsFromFontInformationAsync takes every listed font that
 * does not resolve. Both go through DownloadAsync, whose semaphore allows one download pass at a
 * time and which checks each font again before fetching it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Font;

namespace JalleRio.Windows.Desktop.Utils.Resources
{
    /// <summary>
    /// Downloads missing fonts, by the file names the font service lists, into the cached fonts
    /// folder; one download runs at a time.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class FontUpdater : IFontUpdater
    {
        private readonly IFontService fontService;
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly IFontHelper fontHelper;
        private readonly ICachedResourceLocator cachedResourceLocator;
        private readonly IFileManager fileManager;
        /// <summary>
        /// Count 1, maximum 1: an awaitable, cancellable lock held by DownloadAsync for a whole
        /// pass.
        /// </summary>
        private readonly SemaphoreSlim downloading = new SemaphoreSlim(1, 1);

        public FontUpdater(IFontService fontService, IBinaryDownloaderService binaryDownloaderService, IFontHelper fontHelper,
                           ICachedResourceLocator cachedResourceLocator, IFileManager fileManager)
        {
            this.fontService = fontService;
            this.binaryDownloaderService = binaryDownloaderService;
            this.fontHelper = fontHelper;
            this.cachedResourceLocator = cachedResourceLocator;
            this.fileManager = fileManager;
        }

        /// <summary>
        /// A name may be a path or URL; its file name is what is looked for.
        /// </summary>
        public async Task<FontUpdateResult> DownloadMissingFontsAsync(IEnumerable<string> fontFileNames, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Example: "a/Foo.ttf" and "FOO.TTF" become one name, "Foo.ttf", because Distinct
            // keeps the first. Names the helper already finds drop out. ToList fixes the set now,
            // so the final check tests these same names.
            var missing = fontFileNames.Select(Path.GetFileName).Distinct(StringComparer.OrdinalIgnoreCase)
                                       .Where(name => this.fontHelper.GetFontFilePath(name) == null).ToList();
            if (missing.Count == 0)
            {
                // Nothing is missing, so the font service is not contacted.
                return new FontUpdateResult(true);
            }

            var fonts = await this.fontService.DownloadFontInformationAsync();
            if (fonts != null)
            {
                // File names are matched case-insensitively. A missing name that is absent from
                // the service's list is not downloaded, so it fails the check below unless the
                // helper finds it by then.
                await this.DownloadAsync(fonts.Where(font => missing.Contains(font.FileName, StringComparer.OrdinalIgnoreCase)), cancellationToken);
            }

            // Success means every missing name now resolves, not that every download succeeded;
            // DownloadAsync's own result is not used here.
            return new FontUpdateResult(missing.All(name => this.fontHelper.GetFontFilePath(name) != null));
        }

        public async Task<bool> DownloadMissingFontsFromFontInformationAsync()
        {
            var fonts = await this.fontService.DownloadFontInformationAsync();
            // Unlike the method above, this returns DownloadAsync's own flag and cannot be
            // cancelled; it is also false when no font information came back.
            return fonts != null && await this.DownloadAsync(fonts.Where(font => this.fontHelper.GetFontFilePath(font.FileName) == null), CancellationToken.None);
        }

        private async Task<bool> DownloadAsync(IEnumerable<FontInformation> fonts, CancellationToken cancellationToken)
        {
            // If the wait is cancelled, OperationCanceledException is thrown before the try, so a
            // slot that was never taken is not released.
            await this.downloading.WaitAsync(cancellationToken);
            try
            {
                var succeeded = true;
                // ToList evaluates the caller's lazy filter once, after the lock is held.
                foreach (var font in fonts.ToList())
                {
                    // Cancelling mid-pass throws; fonts already written stay on disk and the
                    // finally still frees the lock.
                    cancellationToken.ThrowIfCancellationRequested();
                    if (this.fontHelper.GetFontFilePath(font.FileName) != null)
                    {
                        continue;
                    }

                    var content = await this.binaryDownloaderService.DownloadBytesAsync(font.Url);
                    // A failed or empty download clears succeeded, but the loop goes on with the
                    // rest; && skips the write when there is no content.
                    succeeded &= !content.IsNullOrEmpty()
                                 && await this.fileManager.WriteFileAsync(this.cachedResourceLocator.GetFontPath(font.FileName), content);
                }

                return succeeded;
            }
            finally
            {
                this.downloading.Release();
            }
        }
    }
}
