/*
 * Answers the embedded browser's personal-library and frame-search requests through the library
 * service, and keeps a disk cache of the images and object files those answers reference. List,
 * search and recommendation responses are parsed for URLs, which are added to two in-memory sets.
 * The last two URL mappings test requests against those sets and serve matches from the cache,
 * downloading on a miss. Every harvest also prunes the matching cache subfolder of files whose
 * name is not the hash of a known URL. As a result, a URL is cached only after some JSON response
 * has named it, and the sets only grow for the handler's lifetime.
 */
namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    using Caliburn.Micro;
    using JalleRio.Windows.Common.Interfaces;
    using JalleRio.Windows.Common.Interfaces.IO;
    using JalleRio.Windows.Common.Logging.Interfaces;
    using JalleRio.Windows.Common.Models;
    using JalleRio.Windows.Common.Services;
    using JalleRio.Windows.Common.Services.Interfaces;
    using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
    using JalleRio.Windows.Core.Interfaces.Lorvino;
    using JalleRio.Windows.Desktop.Utils.CEF;
    using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
    using JalleRio.Windows.Desktop.Utils.CEF.Models;
    using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
    using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Xilium.CefGlue;
    using JalleRio.Windows.Common.Services.Utils;
    using Newtonsoft.Json.Linq;

    public class FlashPersonalLibraryHandler : BaseResourceLoaderWithUrlMapping, IFlashPersonalLibraryHandler
    {
        /// <summary>
        /// Subfolders of the cache root for object files and frame thumbnails. Both the cache
        /// lookup path and the pruning path are built from these names, so they stay aligned.
        /// </summary>
        public const string PersonalLibraryObjectsFolderName = "objects";
        public const string FrameRecommendationsFolderName = "frames";

        private readonly IFileManager fileManager;
        private readonly IPersonalLibraryService personalLibraryService;
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly IHashProvider hashProvider;
        private readonly IStructuredLogging structuredLogging;
        /// <summary>
        /// Cache root, resolved once in the constructor.
        /// </summary>
        private readonly String cacheFolderPath;

        /// <summary>
        /// URLs named by earlier JSON responses. Entries are never removed, so a URL keeps routing
        /// to the cache, and its file is kept during pruning, even after a later response stops
        /// listing it.
        /// </summary>
        private readonly HashSet<String> personalObjects;
        private readonly HashSet<String> frameThumbnails;

        public FlashPersonalLibraryHandler(ICefRequestResponseFactory cefRequestResponseFactory,
            IFileManager fileManager,
            IPersonalLibraryService personalLibraryService,
            IBinaryDownloaderService binaryDownloaderService,
            IHashProvider hashProvider,
            IStructuredLogging structuredLogging,
            IUserStoragePathProvider userStoragePathProvider)
            : base(cefRequestResponseFactory)
        {
            this.fileManager = fileManager;
            this.personalLibraryService = personalLibraryService;
            this.binaryDownloaderService = binaryDownloaderService;
            this.hashProvider = hashProvider;
            this.structuredLogging = structuredLogging;
            this.personalObjects = new HashSet<String>();
            this.frameThumbnails = new HashSet<String>();
            this.cacheFolderPath = userStoragePathProvider.GetPersonalLibraryCacheFolder();
        }

        /// <summary>
        /// The first four rules match exact service endpoints, and the delete regex passes its
        /// captured groups to DeleteObject. The custom predicates read the live sets at match time,
        /// so the last two rules only catch URLs harvested earlier.
        /// </summary>
        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
                  {
                      new ExactUrlTaskMapping("https://objectlibrary.lorvino.com/object/create/", this.AddObject),
                      new ExactUrlTaskMapping("https://search.lorvino.com/snippet/", this.SearchForFrames),
                      new ExactUrlTaskMapping("https://objectlibrary.lorvino.com/object/user/", this.GetObjectList),
                      new ExactUrlTaskMapping("https://search.lorvino.com/recommend/frame/", this.GetFrameRecommendations),
                      new RegexUrlTaskMapping(AppGeneratedRequestUrls.DeleteObjectFromPersonalLibraryUrlRegex, this.DeleteObject),
                      new CustomUrlTaskMapping(request => Regex.IsMatch(request.Url, AppGeneratedRequestUrls.InsertFrameUrlRegex), this.DownloadContent),
                      new CustomUrlTaskMapping(request => this.personalObjects.Contains(request.Url), request => this.LoadCachedOrDownloadContent(request.Url, PersonalLibraryObjectsFolderName)),
                      new CustomUrlTaskMapping(request => this.frameThumbnails.Contains(request.Url), request => this.LoadCachedOrDownloadContent(request.Url, FrameRecommendationsFolderName))
                   };
        }

        private async Task<CefRequestResponse> DownloadContent(CefRequest request)
        {
            var content = await this.binaryDownloaderService.DownloadBytesAsync(request.Url);
            return content.ToResponse();
        }

        /// <summary>
        /// The cache key is the hash of the full URL, giving a path such as objects/&lt;hash of
        /// url&gt;. The same URL always maps to the same file, while a different query string gives
        /// a different file.
        /// </summary>
        private async Task<CefRequestResponse> LoadCachedOrDownloadContent(String url, String cacheTypeFolderName)
        {
            var cacheFileName = this.hashProvider.CalculateHash(url);
            var cachedFilePath = Path.Combine(this.cacheFolderPath, cacheTypeFolderName, cacheFileName);

            Byte[] content;

            if (this.fileManager.FileExists(cachedFilePath))
            {
                content = this.fileManager.ReadAllBytes(cachedFilePath);
            }
            else
            {
                // On a miss the write is awaited before responding. The response waits for it, and
                // the next request for that URL is then read from disk.
                content = await this.binaryDownloaderService.DownloadBytesAsync(url);
                await this.fileManager.WriteFileAsync(cachedFilePath, content);
            }

            return content.ToResponse();
        }

        private async Task<CefRequestResponse> GetObjectList(CefRequest ignored)
        {
            var responseString = await this.personalLibraryService.GetObjectsJson();

            // A null from the service becomes an empty JSON reply, and nothing is collected or
            // pruned.
            if (responseString == null)
            {
                return this.GetEmptyJsonResponse();
            }

            // URLs are harvested before the response is returned, so the page's follow-up requests
            // for thumbnails and object files already match the set-based mappings.
            this.CollectPersonalObjectUrls(responseString);

            return responseString.ToResponse();
        }

        private async Task<CefRequestResponse> AddObject(CefRequest request)
        {
            // GetPostDataContent is inherited from the base class. A null body returns empty JSON
            // without calling the service.
            var postData = base.GetPostDataContent(request.PostData);

            if (postData == null)
            {
                return this.GetEmptyJsonResponse();
            }

            var response = await this.personalLibraryService.AddObject(postData);

            return response != null ? response.ToResponse() : this.GetEmptyJsonResponse();
        }

        private async Task<CefRequestResponse> DeleteObject(CefRequest ignored, String[] matchedGroups)
        {
            // Exactly one captured group is required, and it is used as the object id. Any other
            // count, or a null service reply, yields empty JSON.
            if (matchedGroups.Length == 1)
            {
                var objectId = matchedGroups[0];

                var response = await this.personalLibraryService.DeleteObject(objectId);

                if (response != null)
                {
                    return response.ToResponse();
                }
            }

            return this.GetEmptyJsonResponse();
        }
        private async Task<CefRequestResponse> GetFrameRecommendations(CefRequest ignored)
        {
            var responseString = await this.personalLibraryService.GetFrameRecommendationsJson();

            if (responseString == null)
            {
                return this.GetEmptyJsonResponse();
            }

            // Recommendations and search results share one frame set and one cache subfolder.
            this.CollectFrameThumbnails(responseString);

            return responseString.ToResponse();
        }

        private async Task<CefRequestResponse> SearchForFrames(CefRequest request)
        {
            var postData = base.GetPostDataContent(request.PostData);

            if (postData == null)
            {
                return this.GetEmptyJsonResponse();
            }

            var frames = await this.personalLibraryService.SearchForFrames(postData);

            if (frames == null)
            {
                return this.GetEmptyJsonResponse();
            }

            // Search results feed the same frame set, so their thumbnails are cached too.
            this.CollectFrameThumbnails(frames);

            return frames.ToResponse();
        }

        private void CollectPersonalObjectUrls(String json)
        {
            try
            {
                // Expects {"user_objects": [{"content_access_urls": {"object_thumbnail": ...,
                // "object_xml": ...}}]}, and each object contributes both URLs, which SelectMany
                // flattens. Select is lazy, so a missing key throws during UnionWith, which is
                // still inside the try.
                var personalObjects = JObject.Parse(json)["user_objects"].Children().Select(o => new[] { (String)o["content_access_urls"]["object_thumbnail"], (String)o["content_access_urls"]["object_xml"] });
                this.personalObjects.UnionWith(personalObjects.SelectMany(p => p));
                this.CleanUpCacheFolder(PersonalLibraryObjectsFolderName, this.personalObjects);
            }
            catch (Exception ex)
            {
                this.structuredLogging.LogException(ex);
            }
        }

        private void CollectFrameThumbnails(String json)
        {
            try
            {
                // Expects a top-level "frames" array whose items carry thumbnail_url.
                var frameThumbnails = JObject.Parse(json)["frames"].Children().Select(o => (String)o["thumbnail_url"]);
                this.frameThumbnails.UnionWith(frameThumbnails);
                this.CleanUpCacheFolder(FrameRecommendationsFolderName, this.frameThumbnails);
            }
            catch (Exception ex)
            {
                this.structuredLogging.LogException(ex);
            }
        }

        /// <summary>
        /// Lists every file in the subfolder, keeps those named by the hash of an active URL and
        /// deletes the rest. For example, active {A, B} and files {hash(A), hash(C)} keep hash(A)
        /// and delete hash(C).
        /// </summary>
        private void CleanUpCacheFolder(String cacheSubDirectoryName, IEnumerable<String> activePersonalLibraryResources)
        {
            var cacheSubDirectoryPath = Path.Combine(this.cacheFolderPath, cacheSubDirectoryName);
            // Files are matched by exact string comparison, so GetFiles must return paths in the
            // same form Path.Combine builds in FilterOutResourcesInUse.
            var cachedPersonalObjectsToDelete = new HashSet<String>(this.fileManager.GetFiles(cacheSubDirectoryPath, "*"));

            this.FilterOutResourcesInUse(cachedPersonalObjectsToDelete, activePersonalLibraryResources, cacheSubDirectoryPath);

            cachedPersonalObjectsToDelete.Apply(p =>
            {
                this.fileManager.DeleteFile(p);
            });
        }

        private void FilterOutResourcesInUse(HashSet<String> cachedPersonalObjectsToDelete, IEnumerable<String> personalLibraryResourcesInUse, String cacheSubDirectoryPath)
        {
            foreach (var resource in personalLibraryResourcesInUse)
            {
                var cacheFileName = this.hashProvider.CalculateHash(resource);
                var cachedFilePath = Path.Combine(cacheSubDirectoryPath, cacheFileName);

                // Removing a path that is not present does nothing, so a URL that was never cached
                // costs only one hash.
                cachedPersonalObjectsToDelete.Remove(cachedFilePath);
            }
        }
    }
}
