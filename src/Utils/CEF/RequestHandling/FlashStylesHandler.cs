/*
 * Serves style requests from the Flash editor. Built-in style lists and CSS come from local
 * resources for the current UI culture. User styles are listed, created and deleted through the
 * user style service, and their responses are serialized back to the page. Each user style result
 * adds the theme asset and thumbnail URLs to a set, and the first mapping checks that set to
 * download those URLs. Asset URLs are therefore intercepted only after a list, create or delete
 * response has named them. Saving first decodes the base64 CSS from the form, uploads a logo that
 * lives at a local URL and writes the uploaded URL into the CSS.
 */
using Newtonsoft.Json;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Media;
using JalleRio.Windows.Common.Services;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.UserStyles;
using JalleRio.Windows.Core;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    public class FlashStylesHandler : BaseResourceLoaderWithUrlMapping, IFlashStylesHandler
    {
        /// <summary>
        /// Form field that carries the user style CSS as base64-encoded UTF-8.
        /// </summary>
        private const string ThemeAssetKey = "theme_asset_content";

        private readonly IFileManager fileManager;
        private readonly ILocalizationManager localizationManager;
        private readonly ILocalResourceManager localResourceManager;
        private readonly IUserStyleService userStyleService;
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly ISerializationHelper serializationHelper;
        private readonly IMediaManager mediaManager;
        private readonly IMediaStore mediaStore;
        private readonly IMediaUploader mediaUploader;
        /// <summary>
        /// Grows by union after list and create, and is cleared and refilled after a delete.
        /// </summary>
        private readonly HashSet<string> userStylesAssets;

        public FlashStylesHandler(
            ICefRequestResponseFactory cefRequestResponseFactory,
            IFileManager fileManager,
            ILocalizationManager localizationManager,
            ILocalResourceManager localResourceManager,
            IUserStyleService userStyleService,
            IBinaryDownloaderService binaryDownloaderService,
            ISerializationHelper serializationHelper,
            IMediaManager mediaManager,
            IMediaStore mediaStore,
            IMediaUploader mediaUploader
        )
            : base(cefRequestResponseFactory)
        {
            this.fileManager = fileManager;
            this.localizationManager = localizationManager;
            this.localResourceManager = localResourceManager;
            this.userStyleService = userStyleService;
            this.binaryDownloaderService = binaryDownloaderService;
            this.serializationHelper = serializationHelper;
            this.mediaManager = mediaManager;
            this.mediaStore = mediaStore;
            this.mediaUploader = mediaUploader;
            this.userStylesAssets = new HashSet<string>();
        }

        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
            {
                new CustomUrlTaskMapping(
                    request => this.userStylesAssets.Contains(request.Url.TrimEnd('?')),
                    this.DownloadAssetAsync
                ),
                new ExactUrlTaskMapping  (
                    "https://themeservice.lorvino.com/theme/create",
                    this.SaveUserStyleAsync
                ),
                new ExactUrlActionMapping(
                    "https://lorvino.com/api/styles/v2/",
                    this.LoadStyleList
                ),
                new RegexUrlActionMapping(
                    @"https:\/\/lorvino.com\/api\/style\/v2\/\?(?:lang=[a-z]{2}&)?id=(\d+)",
                    this.LoadStyleCss
                ),
                new ExactUrlTaskMapping(
                    "https://themeservice.lorvino.com/theme/list",
                    this.LoadUserStyleListAsync
                ),
                new RegexUrlTaskMapping(
                AppGeneratedRequestUrls.DeleteUserStyleUrlRegex,
                    this.DeleteUserStyleAsync
                )
            };
        }

        private async Task<CefRequestResponse> DownloadAssetAsync(CefRequest request)
        {
            var result = await this.binaryDownloaderService.DownloadBytesAsync(request.Url);

            return result.ToResponse();
        }

        private CefRequestResponse LoadStyleList(CefRequest ignored)
        {
            var currentCultureInfo = this.localizationManager.CurrentUICulture;
            var result = this.localResourceManager.LoadStyleList(currentCultureInfo);

            // A missing or empty list becomes an empty JSON array, so the page still receives
            // parseable JSON.
            return string.IsNullOrEmpty(result)
                ? this.GetEmptyJsonArrayResponse()
                : result.ToResponse();
        }

        private CefRequestResponse LoadStyleCss(CefRequest ignored, string[] matchedGroups)
        {
            // Requests with id "42" load "42.css" for the current culture; an unparsable id or
            // missing CSS falls through to an empty response.
            if (matchedGroups.Length == 1 && int.TryParse(matchedGroups[0], out int themeSourceId))
            {
                var currentCultureInfo = this.localizationManager.CurrentUICulture;
                var fileName = themeSourceId + ".css";
                var cssContent = this.localResourceManager.LoadStyleCss(currentCultureInfo, fileName);
                if (!string.IsNullOrEmpty(cssContent))
                {
                    return cssContent.ToResponse();
                }
            }

            return this.GetEmptyResponse();
        }

        private async Task<CefRequestResponse> LoadUserStyleListAsync(CefRequest ignored)
        {
            var result = await userStyleService.DownloadUserStylesListAsync();
            if (result == null)
            {
                // Unlike the built-in list, a failed download answers with an empty JSON value,
                // not an array.
                return this.GetEmptyJsonResponse();
            }

            var json = this.serializationHelper.Serialize(result);
            // Registers the listed themes' URLs so later requests for them reach
            // DownloadAssetAsync.
            this.CollectUserStylesAssets(result.UserThemes);

            return json.ToResponse();
        }

        public virtual async Task<CefRequestResponse> SaveUserStyleAsync(CefRequest request)
        {
            IDictionary<string, string> formData;
            // Any exception from decoding, the logo upload or the CSS rewrite ends the save with
            // an empty JSON response, and the user style service is not called.
            try
            {
                formData = await this.UploadLogoIfLocalAndModifyCssWithUploadedLogoUrl(request);
            }
            catch
            {
                return this.GetEmptyJsonResponse();
            }

            var result = await this.userStyleService.CreateNewUserStyleAsync(formData);
            if (result != null)
            {
                var json = this.serializationHelper.Serialize(result);
                this.CollectUserStylesAssets(result.UserThemes);

                return json.ToResponse();
            }

            return this.GetEmptyJsonResponse();
        }

        public virtual async Task<IDictionary<string, string>> UploadLogoIfLocalAndModifyCssWithUploadedLogoUrl(CefRequest request)
        {
            var formData = this.GetFormDataAsDictionary(request.PostData);
            // The IDictionary indexer throws when the form lacks the theme field;
            // SaveUserStyleAsync turns that into an empty JSON response.
            var userStyleCss = formData[ThemeAssetKey].GetUtf8EncodedStringFromBase64String();

            // Empty or whitespace CSS, and CSS whose logo URL is missing or not local, return the
            // form unchanged, so no upload happens.
            if (string.IsNullOrWhiteSpace(userStyleCss))
            {
                return formData;
            }

            var localLogoUrl = LogoCssHelper.GetLogoUrl(userStyleCss);
            if (!IsValidLocalLogoUrl(localLogoUrl))
            {
                return formData;
            }

            var logoUploadResult = await this.UploadLogoMedia(localLogoUrl);

            // The returned dictionary is the same instance that was parsed, with only the theme
            // field replaced.
            return this.ReplaceLogoLocalUrlWithLogoUploadedUrl(userStyleCss, localLogoUrl, logoUploadResult, formData);
        }

        public virtual IDictionary<string, string> ReplaceLogoLocalUrlWithLogoUploadedUrl(
            string userStyleCssToUpdate,
            string localLogoUrl,
            ServiceRequestResult<MediaUploadResult> logoUploadResult,
            IDictionary<string, string> formData)
        {
            // Replaces every occurrence of the local URL with the uploaded media URL before
            // re-encoding to base64.
            var userStyleCss = userStyleCssToUpdate.Replace(localLogoUrl, logoUploadResult.Content.MediaUrl);
            var themeAssetUrlBase64 = userStyleCss.GetBase64StringFromUtf8EncodedString();
            formData[ThemeAssetKey] = themeAssetUrlBase64;

            return formData;
        }

        public virtual async Task<ServiceRequestResult<MediaUploadResult>> UploadLogoMedia(string logoUrl)
        {
            var media = this.mediaManager.CreateMediaEntity(logoUrl);
            // Resolves the logo's stored file path through the media store so its size can be read
            // and the file uploaded as a logo; the upload cannot be cancelled.
            var filePath = this.mediaStore.GetMediaEntityFilePath(LorvinoDescriptor.Lid, media, null);
            var fileSize = this.fileManager.GetFileSize(filePath);
            var mediaUploadResult = await this.mediaUploader.UploadMediaAsync(
                new MediaUploadFile
                {
                    IsLogo = true,
                    Name = media.FileName,
                    Path = filePath,
                    Size = fileSize
                },
                CancellationToken.None
            );

            return mediaUploadResult;
        }

        public virtual bool IsValidLocalLogoUrl(string logoUrl)
        {
            return
                !string.IsNullOrWhiteSpace(logoUrl) &&
                this.mediaManager.IsLocalUrl(logoUrl);
        }

        private async Task<CefRequestResponse> DeleteUserStyleAsync(CefRequest ignored, string[] matchedGroups)
        {
            // Runs only when the delete regex yields exactly one group, which is used as the style
            // id; anything else gets an empty response.
            if (matchedGroups.Length == 1)
            {
                var id = matchedGroups[0];
                var result = await userStyleService.DeleteUserStyleAsync(id);
                if (result != null)
                {
                    var json = this.serializationHelper.Serialize(result);
                    // Clearing before refilling drops the deleted style's URLs, so they are no
                    // longer intercepted.
                    this.userStylesAssets.Clear();
                    this.CollectUserStylesAssets(result.UserThemes);

                    return json.ToResponse();
                }
            }

            return this.GetEmptyResponse();
        }

        private void CollectUserStylesAssets(List<UserTheme> userStyles)
        {
            // A null list leaves the set unchanged; each theme contributes its asset and thumbnail
            // URLs, and UnionWith skips duplicates.
            if (userStyles != null)
            {
                var assets = userStyles
                    .Select(x => new[] { x.ContentAccessUrls.ThemeAsset, x.ContentAccessUrls.ThemeThumbnail })
                    .SelectMany(x => x);
                this.userStylesAssets.UnionWith(assets);
            }
        }
    }
}
