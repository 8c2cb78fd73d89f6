/*
 * Serves the embedded editor's media requests locally: file browsing, insertion checks, uploads,
 * conversion steps and delivery of inserted media. Remote upload and conversion tokens are
 * re-serialized with app-generated URLs, so the editor's follow-up requests are routed back here,
 * while the real tokens stay in pendingUploads and pendingConversions. A typical insert runs
 * through the file dialog, the insertion check, upload init, the upload URL and the success URL,
 * then optionally conversion start, progress and finish. Each step records its outcome in
 * dictionaries that later mappings read, either to serve file bytes from disk or to trigger a
 * download. Only the download-in-flight flag uses a concurrent collection.
 */
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Lorvino.Desktop.Utils.Cef.Models;
using Newtonsoft.Json;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Media;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services;
using JalleRio.Windows.Common.Services.Extensions;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.Tokens;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using Xilium.CefGlue;
using Lorvino.Desktop.Interfaces;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    /// <summary>
    /// Also acts as the observable source of file-dialog requests. BrowseForMediaAsync awaits the
    /// SelectedFilesStream of each published FileDialogInformation, so a browse request finishes
    /// only after a subscriber completes that stream.
    /// </summary>
    public class FlashMediaInserter
        : BaseResourceLoaderWithUrlMapping, IFlashMediaInserter, IObservable<FileDialogInformation>
    {
        /// <summary>
        /// Extensions that can be inserted without online conversion. Lookups ignore case, so
        /// ".JPG" matches. In InsertMediaFileInit, a file with any other extension, such as ".avi",
        /// gets IsConversionNeeded unless it is a logo. CheckFileInsertionAllowedAsync also uses
        /// this set to decide whether a connection or the user's consent is needed.
        /// </summary>
        private static readonly HashSet<string> LocallySupportedExtensions =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    ".jpg", ".jpeg", ".jpe",  // image/jpeg
                    ".gif", ".png",           // image/gif, image/png
                    ".flv", ".f4v", ".m4v",   // video/x-flv, video/x-f4v, video/x-m4v
                    ".swf", ".xml",           // application/x-shockwave-flash, application/xml
                    ".mp4",                   // video/mp4
                    ".mp3"                    // video/mpeg
                };

        private readonly IFileManager fileManager;
        private readonly IConnectionHealthChecker connectionHealthChecker;
        private readonly ISerializationHelper serializationHelper;
        private readonly I18n i18n;
        private readonly IDummyEditorTokenGenerator editorTokenGenerator;
        private readonly IMediaStore mediaStore;
        private readonly IMediaManager mediaManager;
        private readonly IMediaUploaderService mediaUploaderService;
        private readonly IConversionService conversionService;
        private readonly IMediaUploadUtility mediaUploadUtility;
        private readonly IDialogDisplayer dialogDisplayer;
        private readonly IVideoThumbnailUrlProvider thumbnailProvider;
        private readonly IBinaryDownloaderService binaryDownloader;
        private readonly IMediaUploadFileProvider mediaUploadFileProvider;

        /// <summary>
        /// Publishes one FileDialogInformation per browse request. Dispose completes it, so
        /// subscribers receive OnCompleted.
        /// </summary>
        private readonly Subject<FileDialogInformation> fileDialogObserver = new Subject<FileDialogInformation>();
        /// <summary>
        /// Becomes true once the user accepts the conversion prompt. From then on, this instance
        /// allows every later non-supported file without asking again.
        /// </summary>
        private bool isOnlineConversionAllowed;
        /// <summary>
        /// Upload files keyed by their Id. Entries are added in InsertMediaFileInit, found through
        /// the id captured from app-generated upload and drag-and-drop URLs, and removed in
        /// InsertMediaFileSucceeded.
        /// </summary>
        private Dictionary<string, EditorMediaUploadFile> pendingUploads = new Dictionary<string, EditorMediaUploadFile>();
        /// <summary>
        /// Ids of uploads whose Path is exactly "chart.pdf". They are added when the upload is
        /// posted and removed when its success URL arrives.
        /// </summary>
        private HashSet<string> pendingChartUploads = new HashSet<string>();
        /// <summary>
        /// Maps each local MediaUrl handed to the editor to the file's path in the local media
        /// store. The first URL mapping reads this to serve the bytes, and LoadMedia uses its
        /// values to permit a path.
        /// </summary>
        private Dictionary<string, string> insertedMediaFiles = new Dictionary<string, string>();
        /// <summary>
        /// Paths the user picked in the file dialog. LoadMedia serves a path only if it is listed
        /// here or is a stored path in insertedMediaFiles.
        /// </summary>
        private HashSet<string> selectedMediaFiles = new HashSet<string>();

        /// <summary>
        /// Holds keys of two kinds: a generated init URL, read by StartConversion, and a job id,
        /// read by CheckConversion and FinishConversion. The token stored under a job id is first a
        /// status token and is replaced by the finish token once progress reports one.
        /// </summary>
        private Dictionary<string, MediaConversionToken> pendingConversions =
            new Dictionary<string, MediaConversionToken>();

        /// <summary>
        /// Maps the unified URL of media uploaded online without conversion to the original local
        /// path, so the file can be served from disk before falling back to a download.
        /// </summary>
        private Dictionary<string, string> insertedNotConvertedOnlineMediaFiles = new Dictionary<string, string>();
        /// <summary>
        /// Maps the unified URL of each converted entry reported by FinishConversion to its entity,
        /// which is downloaded when first requested.
        /// </summary>
        private Dictionary<string, MediaEntity> insertedConvertedMediaFiles = new Dictionary<string, MediaEntity>();

        /// <summary>
        /// Unified URLs with a converted-media download in flight. A successful TryAdd gives one
        /// request the download, while concurrent requests for the same URL get an empty response.
        /// </summary>
        private ConcurrentDictionary<string, bool> convertedMediaFileIsDownloading =
            new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Stores the injected services; only the request/response factory goes to the base loader.
        /// </summary>
        public FlashMediaInserter(
            ICefRequestResponseFactory cefRequestResponseFactory,
            IFileManager fileManager,
            IConnectionHealthChecker connectionHealthChecker,
            ISerializationHelper serializationHelper,
            I18n i18n,
            IDummyEditorTokenGenerator editorTokenGenerator,
            IMediaStore mediaStore,
            IMediaManager mediaManager,
            IMediaUploaderService mediaUploaderService,
            IConversionService conversionService,
            IMediaUploadUtility mediaUploadUtility,
            IDialogDisplayer dialogDisplayer,
            IVideoThumbnailUrlProvider thumbnailProvider,
            IBinaryDownloaderService binaryDownloader,
            IMediaUploadFileProvider mediaUploadFileProvider)
            : base(cefRequestResponseFactory)
        {
            this.fileManager = fileManager;
            this.connectionHealthChecker = connectionHealthChecker;
            this.serializationHelper = serializationHelper;
            this.i18n = i18n;
            this.editorTokenGenerator = editorTokenGenerator;
            this.mediaStore = mediaStore;
            this.mediaManager = mediaManager;
            this.mediaUploaderService = mediaUploaderService;
            this.conversionService = conversionService;
            this.mediaUploadUtility = mediaUploadUtility;
            this.dialogDisplayer = dialogDisplayer;
            this.thumbnailProvider = thumbnailProvider;
            this.binaryDownloader = binaryDownloader;
            this.mediaUploadFileProvider = mediaUploadFileProvider;
        }

        /// <summary>
        /// Builds the routing table, pairing each URL matcher with its handler. Exact, prefix,
        /// substring and regex matchers hand over the request, and regex handlers also get the
        /// captured groups. The three custom matchers consult the dictionaries above, so they match
        /// only URLs this class has previously handed out or recorded.
        /// </summary>
        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
                       {
                           new CustomUrlActionMapping(
                               request => this.insertedMediaFiles.ContainsKey(request.Url),
                               request => this.fileManager.ReadAllBytes(this.insertedMediaFiles[request.Url]).ToResponse()),
                           new ExactUrlTaskMapping(
                               "https://interop_service/file_browse/",
                               this.BrowseForMediaAsync),
                           new ExactUrlTaskMapping(
                               "https://media.vendor.example/api/v1/job/",
                               this.InsertMediaFileInit),
                           new StartsWithUrlActionMapping(
                               "https://interop_service/file_load/",
                               req => this.LoadMedia(req)),
                           new StartsWithUrlTaskMapping(
                               "https://interop_service/insertion_allowed/",
                               this.CheckFileInsertionAllowedAsync),
                           new RegexUrlTaskMapping(
                               AppGeneratedRequestUrls.MediaUploadUrlRegex,
                               this.InsertMediaFile),
                           new RegexUrlTaskMapping(
                               AppGeneratedRequestUrls.MediaUploadSuccessUrlRegex,
                               this.InsertMediaFileSucceeded),
                           new CustomUrlTaskMapping(
                               request => this.pendingConversions.ContainsKey(request.Url),
                               this.StartConversion),
                           new RegexUrlTaskMapping(
                               AppGeneratedRequestUrls.MediaConversionProgressUrlRegex,
                               this.CheckConversion),
                           new RegexUrlTaskMapping(
                               AppGeneratedRequestUrls.MediaConversionFinishUrlRegex,
                               this.FinishConversion),
                           new ExactUrlTaskMapping(
                               "https://conversionservice.vendor.example/api/v1/job/init/",
                               this.InsertSearchImage),
                           new RegexUrlTaskMapping(
                               AppGeneratedRequestUrls.S3UploadProxyServerUrlForDragAndDrop,
                               this.DropFile),
                           new StartsWithUrlTaskMapping(
                               "https://interop_service/insertion_allowed/",
                               this.CheckFileInsertionAllowedAsync),
                           new PartialUrlTaskMapping(
                               ".ytimg.com",
                               this.HandleYoutubeRequest),
                           new CustomUrlTaskMapping(
                               this.IsInsertedOnlineMedia,
                               this.DownloadIfInsertedOnlineMedia)
                       };
        }

        /// <summary>
        /// Reads "filters" and "multiple" from the posted form, publishes a dialog request and
        /// waits for the user's choice. The response is a cancel JSON unless at least one file is
        /// chosen. Chosen paths are added to selectedMediaFiles, which is what later lets LoadMedia
        /// serve them.
        /// </summary>
        private async Task<CefRequestResponse> BrowseForMediaAsync(CefRequest request)
        {
            var formData = GetFormData(request.PostData);
            // Without a "filters" field this falls back to "*.*", which the Replace below turns
            // into ".*". For example, "*.jpg;*.png" becomes ".jpg;.png".
            string extensions = formData["filters"] ?? "*.*";
            bool isMultiple = formData["multiple"] == "1";

            string filter = i18n.GetTranslatedFileExtensionFilter(extensions.Replace("*.", "."));

            string jsonResult = "{\"status_code\": 200, \"action\": \"cancel\"}";

            var fileDialogInformation = new FileDialogInformation
            {
                Filter = filter,
                IsMultipleSelectionEnabled = isMultiple
            };

            fileDialogObserver.OnNext(fileDialogInformation);

            // ToTask yields the stream's last value when it completes, so the HTTP request stays
            // open until the subscriber completes SelectedFilesStream.
            var selectedFiles = await fileDialogInformation.SelectedFilesStream.ToTask();

            // A null or empty selection leaves the cancel JSON from above.
            if (selectedFiles != null && selectedFiles.Length > 0)
            {
                this.selectedMediaFiles.UnionWith(selectedFiles);
                var result =
                    new FlashFileBrowseResult(
                        selectedFiles.Select(fileName => new FlashFileReference(fileName, this.fileManager.GetFileSize(fileName))).ToArray());
                jsonResult = serializationHelper.Serialize(result);
            }

            return jsonResult.ToResponse();
        }

        /// <summary>
        /// Serves a file named by the "path" query value, but only if the path came from the dialog
        /// or is a stored media path. Any other path, or a missing one, gets an empty response.
        /// ContainsValue scans every entry.
        /// </summary>
        private CefRequestResponse LoadMedia(CefRequest request)
        {
            string url = request.Url;
            string path = this.GetQueryStringValue(url, "path");
            if (path != null && (this.selectedMediaFiles.Contains(path) || this.insertedMediaFiles.ContainsValue(path)))
            {
                return this.fileManager.ReadAllBytes(path).ToResponse();
            }
            else
            {
                return GetEmptyResponse();
            }
        }

        /// <summary>
        /// Decides insertion from three facts: whether the app is online, whether the extension is
        /// locally supported, and the document state. Offline with ".avi" is refused with "No
        /// connection" and an error dialog. Offline with ".png" is allowed. Online with ".avi" is
        /// allowed without a prompt if conversion was accepted before or the document is not
        /// currently local. Otherwise the user is asked.
        /// </summary>
        private async Task<CefRequestResponse> CheckFileInsertionAllowedAsync(CefRequest request)
        {
            string uri = request.Url;
            string fileName = this.GetQueryStringValue(uri, "fileName");
            if (fileName == null)
            {
                // A request without a fileName query value gets an empty response rather than a
                // JSON verdict.
                return GetEmptyResponse();
            }

            string extension = Path.GetExtension(fileName);
            bool isLocallySupportedExtension = LocallySupportedExtensions.Contains(extension);

            bool insertionAllowed = false;
            string errorMessage = "";
            // Supported extensions skip this branch even offline, because they need no conversion.
            if (!connectionHealthChecker.IsOnline && !isLocallySupportedExtension)
            {
                errorMessage = "No connection";
                dialogDisplayer.ShowInsertMediaWithConversionOfflineErrorMessage(this.LorvinoDescriptor.Lid);
            }
            else if (isLocallySupportedExtension || isOnlineConversionAllowed || !this.LorvinoDescriptor.IsCurrentlyLocal())
            {
                insertionAllowed = true;
            }
            else
            {
                // The prompt belongs to the document's window. Only the default (Allow) button
                // counts as consent; any other result leaves insertion refused with an empty error
                // message.
                MessageBoxResult result = await dialogDisplayer.ShowMessageBoxAsync(
                                              i18n.AllowInsertMediaWithConversionText,
                                              i18n.AllowInsertMediaWithConversionTitle)
                                              .WithParent(WindowId.CreateLorvinoWindowId(this.LorvinoDescriptor.Lid))
                                              .WithImage(CommonResources.DialogAllowConversion, 45, 38)
                                              .WithDefaultButton(i18n.AllowButton)
                                              .WithCancelButton(i18n.CancelButton);

                if (result.IsDefaultSelected)
                {
                    insertionAllowed = true;
                    // Remembering consent here suppresses the prompt for every later file.
                    isOnlineConversionAllowed = true;
                }
            }

            FlashFileInsertAllowedResult resultObject = new FlashFileInsertAllowedResult(insertionAllowed, errorMessage);
            return serializationHelper.Serialize(resultObject).ToResponse();
        }

        /// <summary>
        /// Registers a pending upload from the posted "filename", "size" and "logo" fields. It
        /// answers with a rewritten remote init token when a real upload is needed, and with a
        /// locally generated success token otherwise. An empty filename yields an empty JSON
        /// response and registers nothing.
        /// </summary>
        private async Task<CefRequestResponse> InsertMediaFileInit(CefRequest request)
        {
            var formData = GetFormData(request.PostData);
            string path = formData["filename"];
            string sizeAsString = formData["size"];
            bool isLogo = formData["logo"] == "1";

            if (string.IsNullOrEmpty(path))
            {
                return this.GetEmptyJsonResponse();
            }

            long fileSize;
            // TryParse sets fileSize to 0 on failure, so a missing or malformed size is recorded
            // as 0.
            long.TryParse(sizeAsString, out fileSize);
            string extension = Path.GetExtension(path);
            bool isLocallySupportedExtension = LocallySupportedExtensions.Contains(extension);
            string mimeType = MimeMappings.GetMimeType(path);

            var uploadFile = new EditorMediaUploadFile
                {
                    Path = path,
                    Name = Path.GetFileName(path),
                    Size = fileSize,
                    MimeType = mimeType,
                    IsConversionNeeded = !isLogo && !isLocallySupportedExtension
                };

            // Builds a local URL from the upload id and extension; for example, id abc and ".png"
            // give a URL ending in "/abc.png". InsertMediaFileWithUpload replaces this URL with
            // the remote location after a real upload.
            uploadFile.MediaUrl = string.Format("http://{0}/{1}{2}", "local.assets.example", uploadFile.Id, extension);
            // Registered before any remote call, so the upload, success and drag-and-drop handlers
            // can find the file by id.
            pendingUploads[uploadFile.Id] = uploadFile;
            // A remote upload happens only when conversion is needed or co-editing is enabled and
            // online; every other case stays local.
            if (uploadFile.IsConversionNeeded || this.LorvinoDescriptor.LorvinoState.IsCoeditEnabledAndOnline)
            {
                var uploadInitResult =
                    await this.mediaUploaderService.InitializeUploadAsync(uploadFile);
                if (uploadInitResult.Content != null)
                {
                    var content = uploadInitResult.Content;
                    uploadFile.UploadToken = content;

                    string realCompletionUrl = content.CompletionToken.Url;
                    string realUploadUrl = content.UploadUrl;
                    // The token returned to the editor points at app-generated URLs that carry the
                    // upload id. The real URLs are restored right after serialization, because the
                    // same object is kept as uploadFile.UploadToken and later calls to the
                    // uploader service use it.
                    content.CompletionToken.Url = string.Format(AppGeneratedRequestUrls.MediaUploadSuccessUrl, uploadFile.Id);
                    content.UploadUrl = string.Format(AppGeneratedRequestUrls.MediaUploadUrl, uploadFile.Id);
                    string response = this.serializationHelper.Serialize(content);
                    content.CompletionToken.Url = realCompletionUrl;
                    content.UploadUrl = realUploadUrl;

                    return response.ToResponse();
                }
                // Without parsed content, the service's raw body is passed through unchanged.
                return uploadInitResult.ContentAsString.ToResponse();
            }

            return this.editorTokenGenerator.GenerateMediaUploadSuccessTokenWithoutConversionJson(uploadFile).ToResponse();
        }

        /// <summary>
        /// Expects exactly one captured group holding the upload id. Any other group count, or an
        /// unknown id, yields an empty response.
        /// </summary>
        private async Task<CefRequestResponse> InsertMediaFile(CefRequest request, string[] matchedGroups)
        {
            EditorMediaUploadFile uploadFile;
            if (matchedGroups.Length != 1
                || !this.pendingUploads.TryGetValue(matchedGroups[0], out uploadFile))
            {
                return this.GetEmptyResponse();
            }

            return await this.InsertMediaFile(request, uploadFile);
        }

        /// <summary>
        /// Shared by the regex upload route and DropFile. It records chart uploads, may write a
        /// temporary file from the post body, and then uploads remotely or stores the file locally
        /// under the same rule used in InsertMediaFileInit.
        /// </summary>
        private async Task<CefRequestResponse> InsertMediaFile(CefRequest request, EditorMediaUploadFile uploadFile)
        {
            if (uploadFile.Path == "chart.pdf")
            {
                this.pendingChartUploads.Add(uploadFile.Id);
            }

            // A temporary file written here is deleted in InsertMediaFileSucceeded.
            this.mediaUploadFileProvider.CreateTemporaryFileIfPostDataContainsFileContent(request.PostData, uploadFile, this.LorvinoDescriptor.Lid);

            if (uploadFile.IsConversionNeeded || this.LorvinoDescriptor.LorvinoState.IsCoeditEnabledAndOnline)
            {
                return await this.InsertMediaFileWithUpload(uploadFile);
            }

            if (InsertMediaWithoutUpload(request, uploadFile))
            {
                string extension = Path.GetExtension(uploadFile.Path);
                // Answers with an XML post response whose Location is the local MediaUrl and whose
                // Key is the id plus extension; the bucket and tag values are fixed text.
                return
                    (@"<PostResponse><Location>" + uploadFile.MediaUrl
                     + @"</Location><Bucket>0103.static.vendor.example</Bucket><Key>"
                     + (uploadFile.Id + extension) + @"</Key><ETag>""e94d6cf5026f2d10d5b7afd07d99f20a""</ETag></PostResponse>")
                    .ToResponse();
            }

            // Reached when the local store gave no path, for example because the path was
            // relative.
            return this.GetEmptyResponse();
        }

        /// <summary>
        /// Creates a media entity for the local URL and stores the file. On success it maps the URL
        /// to the stored path for the first URL mapping. Dictionary.Add throws if the same MediaUrl
        /// is recorded twice.
        /// </summary>
        private bool InsertMediaWithoutUpload(CefRequest request, EditorMediaUploadFile uploadFile)
        {
            var mediaEntity = this.mediaManager.CreateMediaEntity(uploadFile.MediaUrl);
            string localFile = this.SaveMediaFileToLocalStore(request, uploadFile.Path, mediaEntity);
            if (localFile != null)
            {
                insertedMediaFiles.Add(uploadFile.MediaUrl, localFile);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uploads with the real token kept from init. A result that is not valid is passed through
        /// as raw content. Otherwise MediaUrl becomes the returned Location and the editor gets
        /// status 201 (Created).
        /// </summary>
        private async Task<CefRequestResponse> InsertMediaFileWithUpload(EditorMediaUploadFile uploadFile)
        {
            var uploadResult = await this.mediaUploaderService.UploadAsync(uploadFile, uploadFile.UploadToken, CancellationToken.None);
            if (!uploadResult.IsValidResult())
            {
                return uploadResult.ContentAsString.ToResponse();
            }

            uploadFile.MediaUrl = uploadResult.Content.Location;

            CefRequestResponseDetails userResponse = new CefRequestResponseDetails { StatusCode = HttpStatusCode.Created };
            return uploadResult.ContentAsString.ToResponse(userResponse);
        }

        /// <summary>
        /// Only rooted paths are copied into the media store. A relative path such as "chart.pdf"
        /// returns null, which makes the local insert fail.
        /// </summary>
        private string SaveMediaFileToLocalStore(CefRequest request, string mediaFile, MediaEntity mediaEntity)
        {
            if (Path.IsPathRooted(mediaFile))
            {
                return this.mediaStore.AddLocalMediaFile(this.LorvinoDescriptor.Lid, mediaFile, mediaEntity);
            }

            return null;
        }

        /// <summary>
        /// Finalizes an upload when its success URL arrives. The id is removed from both pending
        /// collections first, so a repeated success request for the same id gets an empty response.
        /// The temporary file is deleted in each branch. Branches are tried in order: conversion,
        /// then online co-editing, then offline.
        /// </summary>
        private async Task<CefRequestResponse> InsertMediaFileSucceeded(CefRequest ignored, string[] matchedGroups)
        {
            EditorMediaUploadFile uploadFile;

            if (matchedGroups.Length == 1
                && this.pendingUploads.TryGetValue(matchedGroups[0], out uploadFile))
            {
                this.pendingChartUploads.Remove(uploadFile.Id);
                this.pendingUploads.Remove(uploadFile.Id);

                if (uploadFile.IsConversionNeeded)
                {
                    this.mediaUploadFileProvider.DeleteTemporaryFileIfAny(uploadFile, this.LorvinoDescriptor.Lid);
                    return await this.FinalizeMediaUploadWithConversion(uploadFile);
                }

                if (this.LorvinoDescriptor.LorvinoState.IsCoeditEnabledAndOnline)
                {
                    this.mediaUploadFileProvider.DeleteTemporaryFileIfAny(uploadFile, this.LorvinoDescriptor.Lid);
                    return await this.FinalizeMediaUploadWithoutConversionOnline(uploadFile);
                }

                this.mediaUploadFileProvider.DeleteTemporaryFileIfAny(uploadFile, this.LorvinoDescriptor.Lid);
                return this.FinalizeMediaUploadWithoutConversionOffline(uploadFile);
            }

            return this.GetEmptyResponse();
        }

        /// <summary>
        /// Finalizes remotely without conversion and records the original local path under the
        /// media's unified URL. That lets DownloadIfInsertedOnlineMedia serve the bytes from disk.
        /// The raw service body is returned whether or not the result was valid.
        /// </summary>
        private async Task<CefRequestResponse> FinalizeMediaUploadWithoutConversionOnline(EditorMediaUploadFile uploadFile)
        {
            var finalizeUploadResult =
                await this.mediaUploaderService.FinalizeUploadAsync<MediaUploadResult>(uploadFile, uploadFile.UploadToken);

            if (finalizeUploadResult.IsValidResult())
            {
                var mediaEntity = mediaManager.CreateMediaEntity(finalizeUploadResult.Content.MediaUrl);
                if (mediaEntity != null)
                {
                    // signing the media sending for not converting will not be downloaded
                    mediaEntity.MediaState = MediaState.Converted;
                    insertedNotConvertedOnlineMediaFiles[mediaEntity.UnifiedUrl] = uploadFile.Path;
                }
            }

            return finalizeUploadResult.ContentAsString.ToResponse();
        }

        /// <summary>
        /// Builds a success result without any service call, using a fresh random id in "N" format
        /// (32 hex digits, no dashes) and the local MediaUrl.
        /// </summary>
        private CefRequestResponse FinalizeMediaUploadWithoutConversionOffline(EditorMediaUploadFile uploadFile)
        {
            var uploadResult = new MediaUploadResult
                               {
                                   IsSucceeded = true,
                                   StatusCode = (int)HttpStatusCode.OK,
                                   MediaId = Guid.NewGuid().ToString("N"),
                                   MediaUrl = uploadFile.MediaUrl,
                                   MimeType = uploadFile.MimeType,
                                   OriginalFileName = uploadFile.Name
                               };

            return this.serializationHelper.Serialize(uploadResult).ToResponse();
        }

        /// <summary>
        /// Finalizes remotely and expects a conversion token. When one comes back, the editor
        /// receives it rewritten to point at a generated init URL; otherwise the raw body is passed
        /// through.
        /// </summary>
        private async Task<CefRequestResponse> FinalizeMediaUploadWithConversion(EditorMediaUploadFile uploadFile)
        {
            var finalizeUploadResult =
                await this.mediaUploaderService.FinalizeUploadAsync<MediaUploadResultWithConversionToken>(
                    uploadFile,
                    uploadFile.UploadToken);

            if (finalizeUploadResult.Content != null)
            {
                return this.StoreConversionInitTokenAndSerializeWithGeneratedUrl(finalizeUploadResult.Content)
                               .ToResponse();
            }
            return finalizeUploadResult.ContentAsString.ToResponse();
        }

        /// <summary>
        /// The generated URL is the init base plus a new GUID, and it serves as the key in
        /// pendingConversions; this is what the custom StartConversion mapping matches. As with
        /// upload tokens, the real URL is restored after serialization because the token object
        /// stays stored.
        /// </summary>
        private string StoreConversionInitTokenAndSerializeWithGeneratedUrl(MediaUploadResultWithConversionToken result)
        {
            string generatedConversionStatusCheckUrl = "https://conversionservice.vendor.example/api/v1/job/init/" + Guid.NewGuid().ToString("N");

            string originalUrl = result.ConversionToken.Url;
            this.pendingConversions[generatedConversionStatusCheckUrl] = result.ConversionToken;
            result.ConversionToken.Url = generatedConversionStatusCheckUrl;

            string response = this.serializationHelper.Serialize(result);
            result.ConversionToken.Url = originalUrl;
            return response;
        }

        /// <summary>
        /// Starts a conversion directly from the posted bytes, with no prior token. A request
        /// without post content gets an empty response.
        /// </summary>
        private async Task<CefRequestResponse> InsertSearchImage(CefRequest request)
        {
            byte[] content = GetPostDataContent(request.PostData);
            if (content == null)
            {
                return this.GetEmptyResponse();
            }

            var initResult = await this.conversionService.StartConversionAsync(content);

            if (initResult.Content == null)
            {
                return initResult.ContentAsString.ToResponse();
            }

            return this.StoreConversionProgressTokenAndSerializeWithGeneratedUrl(initResult.Content)
                        .ToResponse();
        }

        /// <summary>
        /// Uses the request URL itself as the key to the stored init token, and starts the
        /// conversion with the posted bytes.
        /// </summary>
        private async Task<CefRequestResponse> StartConversion(CefRequest request)
        {
            string uri = request.Url;

            MediaConversionToken conversionToken;
            if (pendingConversions.TryGetValue(uri, out conversionToken))
            {
                byte[] content = GetPostDataContent(request.PostData);

                var initResult = await this.conversionService.StartConversionAsync(conversionToken, content);

                if (initResult.Content == null)
                {
                    return initResult.ContentAsString.ToResponse();
                }

                return this.StoreConversionProgressTokenAndSerializeWithGeneratedUrl(initResult.Content)
                        .ToResponse();
            }

            return GetEmptyResponse();
        }

        /// <summary>
        /// Stores the status token under the job id and rewrites its URL to the progress URL
        /// containing that id. For example, job 42 yields a progress URL whose captured group is
        /// "42", and CheckConversion looks that up.
        /// </summary>
        private string StoreConversionProgressTokenAndSerializeWithGeneratedUrl(MediaConversionInitResult result)
        {
            this.pendingConversions[result.JobId] = result.ConversionStatusToken;
            string generatedConversionStatusCheckUrl = string.Format(AppGeneratedRequestUrls.MediaConversionProgressUrl, result.JobId);

            string originalUrl = result.ConversionStatusToken.Url;
            result.ConversionStatusToken.Url = generatedConversionStatusCheckUrl;

            string response = this.serializationHelper.Serialize(result);
            result.ConversionStatusToken.Url = originalUrl;
            return response;
        }

        /// <summary>
        /// Polls conversion status with the stored token. When the service returns a finish token,
        /// that token replaces the status token and the editor gets a finish URL; otherwise the raw
        /// status body is returned. Both cases are labelled as JSON.
        /// </summary>
        private async Task<CefRequestResponse> CheckConversion(CefRequest request, string[] matchedGroups)
        {
            if (matchedGroups.Length != 0)
            {
                string jobId = matchedGroups[0];
                MediaConversionToken conversionToken;
                if (pendingConversions.TryGetValue(jobId, out conversionToken))
                {
                    var details = new CefRequestResponseDetails { MimeType = "application/json" };
                    var result = await this.conversionService.CheckConversionAsync(conversionToken, CancellationToken.None);
                    if (result.Content != null)
                    {
                        string content = result.Content.ConversionFinishedToken != null
                                             ? this.StoreConversionFinishTokenAndSerializeWithGeneratedUrl(jobId, result.Content)
                                             : result.ContentAsString;
                        return content.ToResponse(details);
                    }
                    return result.ContentAsString.ToResponse(details);
                }
            }
            return this.GetEmptyResponse();
        }

        /// <summary>
        /// Overwrites the job id's entry, so FinishConversion for the same job uses the finish
        /// token. The URL is swapped only for serialization, as in the other token rewrites.
        /// </summary>
        private string StoreConversionFinishTokenAndSerializeWithGeneratedUrl(
            string jobId, MediaConversionProgressResult result)
        {
            this.pendingConversions[jobId] = result.ConversionFinishedToken;
            string generatedConversionFinishCheckUrl = string.Format(AppGeneratedRequestUrls.MediaConversionFinishUrl, jobId);

            string originalUrl = result.ConversionFinishedToken.Url;
            result.ConversionFinishedToken.Url = generatedConversionFinishCheckUrl;

            string response = this.serializationHelper.Serialize(result);
            result.ConversionFinishedToken.Url = originalUrl;

            return response;
        }

        /// <summary>
        /// Passes the posted form as a dictionary to the finish call. On a valid result, each media
        /// entry with a recognizable URL is marked Converted and recorded for download by the last
        /// URL mapping. Any result's raw body goes back to the editor.
        /// </summary>
        private async Task<CefRequestResponse> FinishConversion(CefRequest request, string[] matchedGroups)
        {
            if (matchedGroups.Length == 1)
            {
                string jobId = matchedGroups[0];
                MediaConversionToken conversionToken;
                if (pendingConversions.TryGetValue(jobId, out conversionToken))
                {
                    var formData = this.GetFormDataAsDictionary(request.PostData);
                    var initResult = await this.conversionService.FinishConversionAsync(conversionToken, formData);

                    if (initResult.IsValidResult())
                    {
                        foreach (var uploadResult in initResult.Content.MediaEntries)
                        {
                            var mediaEntity = mediaManager.CreateMediaEntity(uploadResult.MediaUrl);
                            if (mediaEntity != null)
                            {
                                mediaEntity.MediaState = MediaState.Converted;
                                insertedConvertedMediaFiles[mediaEntity.UnifiedUrl] = mediaEntity;
                            }
                        }
                    }

                    return initResult.ContentAsString.ToResponse();
                }
            }
            return this.GetEmptyResponse();
        }

        /// <summary>
        /// Matcher for the last mapping. It normalizes the URL through CreateMediaEntity, so
        /// different spellings of the same media compare by unified URL. An unrecognized URL never
        /// matches.
        /// </summary>
        private bool IsInsertedOnlineMedia(CefRequest request)
        {
            string url = request.Url;

            var mediaEntity = this.mediaManager.CreateMediaEntity(url);

            if (mediaEntity == null)
            {
                return false;
            }

            return insertedConvertedMediaFiles.ContainsKey(mediaEntity.UnifiedUrl)
                   || insertedNotConvertedOnlineMediaFiles.ContainsKey(mediaEntity.UnifiedUrl);
        }

        /// <summary>
        /// Serves media recorded online. Converted media is downloaded into the store, with at most
        /// one download per unified URL at a time. Unconverted media is first read from its
        /// original local path and copied into the store, and is downloaded only if that read
        /// returns null.
        /// </summary>
        private async Task<CefRequestResponse> DownloadIfInsertedOnlineMedia(CefRequest request)
        {
            string url = request.Url;
            var mediaEntity = this.mediaManager.CreateMediaEntity(url);

            if (mediaEntity == null)
            {
                return null;
            }

            MediaEntity convertedMediaEntity;
            if (insertedConvertedMediaFiles.TryGetValue(mediaEntity.UnifiedUrl, out convertedMediaEntity))
            {
                if (convertedMediaFileIsDownloading.TryAdd(mediaEntity.UnifiedUrl, true))
                {
                    var fileContent = await this.DownloadAndSaveMedia(convertedMediaEntity);

                    bool result;
                    // Clears the in-flight flag once the download ends, so later requests may
                    // download again.
                    convertedMediaFileIsDownloading.TryRemove(mediaEntity.UnifiedUrl, out result);

                    return fileContent.ToResponse();
                }

                return this.GetEmptyResponse();
            }

            string tempFilePath;
            if (insertedNotConvertedOnlineMediaFiles.TryGetValue(mediaEntity.UnifiedUrl, out tempFilePath))
            {
                var fileContent = fileManager.ReadAllBytes(tempFilePath);
                if (fileContent != null)
                {
                    // Awaited before responding, so the store holds the bytes by the time the
                    // editor receives them.
                    await this.mediaStore.AddLocalMediaBytes(this.LorvinoDescriptor.Lid, fileContent, mediaEntity);
                }
                else
                {
                    // no local file -> online source
                    fileContent = await this.DownloadAndSaveMedia(mediaEntity);
                    return fileContent.ToResponse();
                }

                return fileContent.ToResponse();
            }

            return null;
        }

        /// <summary>
        /// Downloads the media for this document and then returns the bytes from the store. It
        /// returns null when the download did not succeed.
        /// </summary>
        private async Task<byte[]> DownloadAndSaveMedia(MediaEntity mediaEntity)
        {
            MediaDownloadResult downloadResult = await this.mediaManager.DownloadMediaAsync(this.LorvinoDescriptor.Lid, mediaEntity);

            if (downloadResult.Succeeded())
            {
                return this.mediaStore.LoadIfDownloadedMedia(this.LorvinoDescriptor.Lid, mediaEntity);
            }

            return null;
        }

        /// <summary>
        /// Handles a drag-and-drop upload. It needs a GUID-shaped id in the first group, a file
        /// path from the request and a pending upload for that id; otherwise it returns an empty
        /// response. The path replaces the one given at init, and the file then goes through the
        /// shared insert.
        /// </summary>
        private async Task<CefRequestResponse> DropFile(CefRequest request, string[] args)
        {
            string uploadFileId = GetMediaUploadFileId(args);
            if (string.IsNullOrEmpty(uploadFileId))
            {
                return this.GetEmptyResponse();
            }

            string path = GetFilePath(request);
            if (string.IsNullOrEmpty(path))
            {
                return this.GetEmptyResponse();
            }

            EditorMediaUploadFile uploadFile;
            if (!this.pendingUploads.TryGetValue(uploadFileId, out uploadFile))
            {
                return this.GetEmptyResponse();
            }

            uploadFile.Path = path;

            return await this.InsertMediaFile(request, uploadFile);
        }

        /// <summary>
        /// Proxies a request on the thumbnail host by downloading its bytes. For URLs ending in
        /// "/0.jpg", it also starts an unawaited store download of the matching thumbnail;
        /// exceptions while preparing that step are swallowed. The editor always gets the proxied
        /// bytes, or an empty response if the download returned null.
        /// </summary>
        private async Task<CefRequestResponse> HandleYoutubeRequest(CefRequest request)
        {
            byte[] fileContents = await this.binaryDownloader.DownloadBytesAsync(request.Url);
            if (fileContents == null)
            {
                return this.GetEmptyResponse();
            }

            if (request.Url.EndsWith("/0.jpg", StringComparison.InvariantCultureIgnoreCase))
            {
                //youtube request for thumbnails
                try
                {
                    var thumbnailMedia = this.mediaManager.CreateMediaEntity(
                        this.thumbnailProvider.GetYoutubeThumbnailUrl(this.GetOnlineAssetId(request.Url)));

                    if (thumbnailMedia != null)
                    {
                        this.mediaManager.DownloadMediaAsync(LorvinoDescriptor.Lid, thumbnailMedia).Forget();
                    }
                }
                catch
                {
                    //Ignored
                }
            }

            return fileContents.ToResponse();
        }

        private string GetOnlineAssetId(string url)
        {
            // Group 2 is the text between "vi/" and "/0.jpg"; for example, ".../vi/abc123/0.jpg"
            // gives "abc123". The greedy first group means the last "vi/" wins, and a URL that
            // does not match gives an empty string.
            var regex = new Regex("(.*)vi/(.*)/0.jpg");
            return regex.Match(url).Groups[2].Value;
        }

        /// <summary>
        /// Parses the first argument as a GUID and returns it in "N" format, so dashed and undashed
        /// forms give the same key. An empty or non-GUID value returns null.
        /// </summary>
        private static string GetMediaUploadFileId(IList<string> args)
        {
            if (string.IsNullOrEmpty(args[0]))
            {
                return null;
            }

            var guid = new Guid();
            if (Guid.TryParse(args[0], out guid))
            {
                return guid.ToString("N");
            }

            return null;
        }

        /// <summary>
        /// Each subscriber receives every dialog request published from now on.
        /// </summary>
        public IDisposable Subscribe(IObserver<FileDialogInformation> observer)
        {
            return this.fileDialogObserver.Subscribe(observer);
        }

        /// <summary>
        /// Completes the dialog stream before the base disposal, so subscribers learn that no more
        /// requests will come.
        /// </summary>
        public override void Dispose()
        {
            this.fileDialogObserver.OnCompleted();
            base.Dispose();
        }
    }
}
