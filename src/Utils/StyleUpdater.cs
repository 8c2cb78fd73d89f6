/*
 * Keeps a per-culture local copy of the style list and each style's assets. It reads the list,
 * downloading it first and falling back to the locally stored list when the download does not
 * deserialize. For each style, it stores the CSS, SWF, fonts and logo. It then saves back only the
 * styles whose CSS, fonts and logo were obtained. The CSS is fetched first because the font names
 * and the logo entity are both taken from its text. The logo entity is written onto the style, and
 * the saved list and logo mappings pick it up from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Font;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Desktop.Interfaces;
using Lorvino.Desktop.Interfaces;

namespace Lorvino.Desktop.Utils
{
    public class StyleUpdater : IStyleUpdater
    {
        private const string CssFontFaceRegex = @"\s*@font-face\s*\{[^\}]*\s*src\s*:\s*url\s*\(\s*([^)]+)\s*\)[^\}]*\}";
        readonly IStyleService styleService;
        readonly IFileManager fileManager;
        readonly ISerializationHelper serializationHelper;
        readonly IBinaryDownloaderService binaryDownloaderService;
        readonly ILocalizationManager localizationManager;
        readonly ILocalResourceManager localResourceManager;
        readonly ILocalCancellationCoordinator localCancellationCoordinator;
        readonly IFontUpdater fontUpdater;
        readonly IMediaManager mediaManager;
        readonly ICoreMediaStore mediaStore;
        readonly ICoreLorvinoXmlProcessor lorvinoXmlProcessor;

        public StyleUpdater(
            IStyleService styleService,
            IFileManager fileManager,
            ISerializationHelper serializationHelper,
            IBinaryDownloaderService binaryDownloaderService,
            ILocalizationManager localizationManager,
            ILocalResourceManager localResourceManager,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory,
            IFontUpdater fontUpdater,
            IMediaManager mediaManager,
            ICoreMediaStore mediaStore,
            ICoreLorvinoXmlProcessor lorvinoXmlProcessor)
        {
            this.styleService = styleService;
            this.fileManager = fileManager;
            this.serializationHelper = serializationHelper;
            this.binaryDownloaderService = binaryDownloaderService;
            this.localizationManager = localizationManager;
            this.localResourceManager = localResourceManager;
            this.fontUpdater = fontUpdater;
            this.mediaManager = mediaManager;
            this.mediaStore = mediaStore;
            this.lorvinoXmlProcessor = lorvinoXmlProcessor;

            // Created once per instance with the ApplicationExit reason; the parameterless
            // DownloadMissingStylesAsync depends on it to run the token-taking overload.
            localCancellationCoordinator = localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(
                CancellationReason.ApplicationExit);   
        }

        public async Task DownloadMissingStylesAsync()
        {
            // The method group binds to the CancellationToken overload, which the coordinator
            // invokes.
            await localCancellationCoordinator.ExecuteUntilCompletionOrCancellationAsync(
                DownloadMissingStylesAsync);
        }

        public async Task DownloadMissingStylesAsync(CancellationToken cancellationToken)
        {
            var culture = localizationManager.CurrentUICulture;

            var cachedStyles = await DownloadStyleListOrReadCached(culture, cancellationToken);
            // Null means neither the downloaded nor the locally stored list could be deserialized,
            // so nothing is updated or saved.
            if (cachedStyles != null)
            {
                var availableStyles = await UpdateStyles(culture, cachedStyles, cancellationToken);
                // The stored list is replaced by only the styles UpdateStyles kept, so a style
                // whose assets failed drops out of the saved list.
                await SaveCachedStyleList(culture, availableStyles); 
            }
        } 

        public virtual async Task<Style[]> DownloadStyleListOrReadCached(CultureInfo culture, CancellationToken cancellationToken)
        {
            var styleList = await styleService.DownloadStyleListJson(culture, cancellationToken);
            var cachedStyles = serializationHelper.Deserialize<Style[]>(styleList);
            // The fallback happens only on a null result; an empty array from the service is kept
            // as is.
            if (cachedStyles == null)
            {
                styleList = localResourceManager.LoadStyleList(culture);
                cachedStyles = serializationHelper.Deserialize<Style[]>(styleList);
            }
            return cachedStyles;
        }

       
        public virtual async Task SaveCachedStyleList(CultureInfo culture, Style[] cachedStyles)
        {
            // Logo is filled in by DownloadStyleLogo during UpdateStyles; styles without one are
            // skipped, and mappings are saved only when at least one logo exists.
            var logos = cachedStyles.Select(x => x.Logo).Where(x => x != null);
            if (logos.Any())
            {
                await mediaStore.SaveStylesLogosMappings(logos, culture);
            }
            var newStyleList = serializationHelper.Serialize(cachedStyles);
            await localResourceManager.SaveStyleListAsync(culture, newStyleList);
        }

        public virtual async Task<Style[]> UpdateStyles(CultureInfo culture, IEnumerable<Style> styles, 
            CancellationToken cancellationToken)
        {
            var cachedStyles = new List<Style>();
            foreach (var style in styles)
            {
                // Checked between styles; the exception escapes DownloadMissingStylesAsync before
                // SaveCachedStyleList, so a partial list is not saved.
                cancellationToken.ThrowIfCancellationRequested();
                if (style != null)
                {
                    var cached = await DownloadStyleIfNotCached(culture, style, cancellationToken);
                    if (cached)
                    {
                        cachedStyles.Add(style);
                    }
                }
            }
            return cachedStyles.ToArray();
        }


        public virtual async Task<bool> DownloadStyleIfNotCached(CultureInfo culture, Style style, CancellationToken cancellationToken)
        {
            var cssContent = await ReadCachedCssOrDownloadIfNotExist(culture, style, cancellationToken);
            // Null or empty CSS excludes the style, and none of its other assets are fetched.
            if (string.IsNullOrEmpty(cssContent))
            {
                return false;
            }

            // The SWF outcome does not affect the return value; only the fonts and the logo decide
            // once the CSS is present.
            await DownloadStyleSwfIfNotExist(culture, style);
            var styleFontsDownloaded = await DownloadStyleFonts(cssContent, cancellationToken);
            // Short-circuits, so the logo is not downloaded when the fonts failed.
            return styleFontsDownloaded && await DownloadStyleLogo(culture, style, cssContent);
        }

        public virtual async Task<string> ReadCachedCssOrDownloadIfNotExist(CultureInfo culture, Style style, 
            CancellationToken cancellationToken)
        {
            var styleCssFileName = style.GetStyleCssFileName();
            // When the CSS is not stored yet, it is downloaded. An empty download is returned
            // unsaved, which the caller treats as failure. A failed save returns null, so a style
            // is never kept without its CSS on disk.
            if (!localResourceManager.IsStyleAssetAvailable(culture, style.GetStyleCssFileName()))
            {
                var styleCss = await styleService.DownloadStyleCss(culture, style.Id, cancellationToken);
                if (!string.IsNullOrEmpty(styleCss))
                {
                    var success = await localResourceManager.SaveStyleCssAsync(culture, styleCssFileName, styleCss);
                    if (!success)
                    {
                        return null;
                    }
                }
                return styleCss;
            }
            // An existing CSS file is used without downloading again, so server changes are not
            // picked up while the file exists.
            return localResourceManager.LoadStyleCss(culture, styleCssFileName);
        }

        public virtual async Task<bool> DownloadStyleSwfIfNotExist(CultureInfo culture, Style style)
        {
            var styleSwfFileName = style.GetStyleSwfFileName();
            if (localResourceManager.IsStyleAssetAvailable(culture, styleSwfFileName))
            {
                return true;
            }
            var styleSwf = await binaryDownloaderService.DownloadBytesAsync(style.Swf);
            if (styleSwf.IsNullOrEmpty())
            {
                return false;
            }
            return await localResourceManager.SaveStyleAssetAsync(culture, styleSwfFileName, styleSwf);
        }
      
        public virtual async Task<bool> DownloadStyleFonts(string cssContent, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(cssContent))
            {
                return false;
            }

            var fontNames = new List<string>();
            var matches = Regex.Matches(cssContent, CssFontFaceRegex);
            foreach (Match match in matches)
            {
                // The pattern has one capturing group, so a successful match has Groups.Count of 2
                // (group 0 plus group 1).
                if (match.Success && match.Groups.Count == 2)
                {
                    // For src: url("fonts/a.woff"), group 1 is "fonts/a.woff" with quotes, and
                    // trimming yields fonts/a.woff; surrounding whitespace inside the quotes is
                    // not trimmed.
                    var fontName = match.Groups[1].Value.Trim('\'', '"');
                    fontNames.Add(fontName);
                }
            }
            if (fontNames.Count > 0)
            {
                // All font names from the CSS go to the font updater in one call, and the style
                // passes only if that whole call succeeds.
                var result = await fontUpdater.DownloadMissingFontsAsync(fontNames, cancellationToken);
                return result.IsSucceeded;
            }

            // There are no fonts to be downloaded.
            return true;
        }


        public virtual async Task<bool> DownloadStyleLogo(CultureInfo culture, Style style, string cssContent)
        {
            var result = true;
            // A null entity means the CSS describes no logo; the result then stays true and Logo
            // is left as it was.
            var logoEntity = lorvinoXmlProcessor.CreateLogoEntity(cssContent);
            if (logoEntity != null)
            {
                // Assigned before the download, so the entity is on the style even if storing its
                // file fails; the style is then dropped by UpdateStyles anyway.
                style.Logo = logoEntity;
                if (!localResourceManager.IsStyleAssetAvailable(culture, logoEntity.FileName))
                {
                    var data = await binaryDownloaderService.DownloadBytesAsync(logoEntity.Url);
                    // An empty download or a failed save gives false.
                    result = !data.IsNullOrEmpty() &&
                        await localResourceManager.SaveStyleAssetAsync(culture, logoEntity.FileName, data);
                }
            }
            return result;
        }
    }
}
