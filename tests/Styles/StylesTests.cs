/*
 * Drives the editor's request handlers and its style updater against files on disk rather than a
 * network. Each test gets its own temporary root: the service folder holds the canned answers that
 * the services made by OnlineServiceAt.Folder give back, and the storage folder receives whatever
 * the code under test caches. Request builds a CEF request, adding a UTF-8 POST body when one is
 * given. Ask passes it to a handler's ProcessRequestAsync and decodes the reply as UTF-8. The
 * handler factories build a fresh handler on each call, so a second instance shows what outlives
 * the first handler's memory. Dispose deletes the root once the test ends.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.Resources;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils;
using Lorvino.Desktop.Utils.Cef.RequestHandling;
using Lorvino.Desktop.Utils.Resources;
using Newtonsoft.Json.Linq;
using OnlineService;
using Xilium.CefGlue;
using Xunit;

namespace Lorvino.Desktop.Tests.Styles
{
    /// <summary>
    /// The editor's personal library and themes, and the style download, over the online-service stand-in in a
    /// temporary folder (Service) and the user's storage in another (Storage).
    /// </summary>
    public sealed class StylesTests : IDisposable
    {
        /// <summary>
        /// The GUID gives every instance its own root. xUnit builds a new instance for each test,
        /// so no two tests, run in parallel or one after another, share files.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "lorvino-styles-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Service and Storage are only computed paths. Neither folder exists until Write, a
        /// handler or the updater creates something inside it.
        /// </summary>
        private string Service => Path.Combine(this.root, "service");

        private string Storage => Path.Combine(this.root, "storage");

        public void Dispose()
        {
            // A test that writes nothing leaves no root behind, so the folder's existence is
            // checked before the recursive delete.
            if (Directory.Exists(this.root))
            {
                Directory.Delete(this.root, true);
            }
        }

        [Fact]
        public async Task PersonalLibrary_ASavedObjectIsListedByTheNextListRequestAndServedFromTheCache()
        {
            var handler = CreateLibraryHandler();
            // The thumbnail is sent as Base64 inside the JSON, like the XML, so the whole object
            // travels as one text body.
            var posted = new JObject { ["name"] = "Arrow", ["object_xml"] = "<object/>", ["object_thumbnail"] = Convert.ToBase64String(new byte[] { 1, 2 }) };

            // Because a body is given, Request makes this a POST carrying the JSON. The list
            // request on the next line has no body, so it keeps CEF's default method.
            await Ask(handler, "https://objectlibrary.lorvino.com/object/create/", posted.ToString());
            var list = JObject.Parse(await Ask(handler, "https://objectlibrary.lorvino.com/object/user/"));

            var saved = Assert.Single(list["user_objects"]);
            Assert.Equal("Arrow", (string)saved["name"]);
            // The list reply hands out the XML through an access URL rather than inline. Asking
            // for that URL must return exactly the text that was posted.
            var xmlUrl = (string)saved["content_access_urls"]["object_xml"];
            Assert.Equal("<object/>", await Ask(handler, xmlUrl));
            // The cached copy is named by the hash of its access URL, computed here by a separate
            // HashProvider. The test therefore relies on that hash coming out the same for every
            // instance.
            Assert.True(File.Exists(Path.Combine(Storage, "library", FlashPersonalLibraryHandler.PersonalLibraryObjectsFolderName, new HashProvider().CalculateHash(xmlUrl))));
        }

        [Fact]
        public async Task PersonalLibrary_ADeletedObjectGoesFromTheListAndItsFilesFromTheService()
        {
            var handler = CreateLibraryHandler();
            // No name is posted. The test only needs the id that the create reply returns.
            var posted = new JObject { ["object_xml"] = "<object/>", ["object_thumbnail"] = Convert.ToBase64String(new byte[] { 1, 2 }) };
            var saved = JObject.Parse(await Ask(handler, "https://objectlibrary.lorvino.com/object/create/", posted.ToString()));

            // The id goes into the path, followed by a trailing slash, and the request has no
            // body.
            var deleted = JObject.Parse(await Ask(handler, "https://objectlibrary.lorvino.com/object/delete/" + (string)saved["id"] + "/"));

            Assert.Equal((string)saved["id"], (string)deleted["id"]);
            Assert.Empty(JObject.Parse(await Ask(handler, "https://objectlibrary.lorvino.com/object/user/"))["user_objects"]);
            // Checking the service's objects folder under its host-name directory shows that the
            // delete removed the stored files, not just the list entry.
            Assert.Empty(Directory.GetFiles(Path.Combine(Service, "objectlibrary.lorvino.com", "objects")));
        }

        [Fact]
        public async Task FrameSuggestions_TheirThumbnailsAreServedOnceListed()
        {
            const string thumbnailUrl = "https://search.lorvino.com/thumbnails/circle.png";
            // The canned frame list names a single suggestion. Its thumbnail file sits at a path
            // made of the URL's host and path under the service folder.
            Write("frames.json", "[{\"name\": \"Circle\", \"thumbnail_url\": \"" + thumbnailUrl + "\"}]");
            Write("search.lorvino.com/thumbnails/circle.png", "png");
            var handler = CreateLibraryHandler();

            // Before any listing, the handler does not claim the thumbnail URL as its own.
            Assert.False(handler.IsProcessingRequest(Request(thumbnailUrl)));
            // Once the suggestion list has been requested, the same URL is answered with the
            // stored file's content.
            await Ask(handler, "https://search.lorvino.com/recommend/frame/");

            Assert.Equal("png", await Ask(handler, thumbnailUrl));
        }

        [Fact]
        public async Task Theme_ASavedThemeComesBackInTheThemeListWithItsCss()
        {
            const string css = "body { color: #123456; }";
            // The theme travels as a form body. The CSS is Base64 of its UTF-8 bytes, then
            // URL-escaped, because Base64 can contain '+', '/' and '='.
            var form = "name=Mine&theme_asset_content=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(css)));

            await Ask(CreateStylesHandler(), "https://themeservice.lorvino.com/theme/create", form);
            // A second handler that was never given the theme must still list it. It can only find
            // the theme through the service folder.
            var nextRun = CreateStylesHandler();
            var theme = Assert.Single(JObject.Parse(await Ask(nextRun, "https://themeservice.lorvino.com/theme/list"))["user_themes"]);

            Assert.Equal("Mine", (string)theme["name"]);
            // The asset URL answers with the decoded CSS text, not with the Base64 form that was
            // posted.
            Assert.Equal(css, await Ask(nextRun, (string)theme["content_access_urls"]["theme_asset"]));
        }

        [Fact]
        public async Task Theme_ListWithNoAnswerFromTheService_IsEmpty()
        {
            // Apart from the file manager and serializer, the style service is a fake with no
            // answer set up, and every other dependency is null. The list request still yields an
            // empty JSON object instead of an exception.
            var handler = new FlashStylesHandler(null, new FileManager(), null, null, StoreFake.Of<IUserStyleService>(), null, new SerializationHelper(), null, null, null);

            Assert.Equal("{}", await Ask(handler, "https://themeservice.lorvino.com/theme/list"));
        }

        [Fact]
        public async Task StyleUpdater_FetchesOnlyTheStylesMissingFromTheCacheWithTheirFonts()
        {
            // The service lists two styles. Style 1 is already cached further down. Style 2 exists
            // only on the service, and its CSS declares a font face that loads Bold.ttf.
            Write("styles/en/styles.json", "[{\"id\": 1, \"swf\": \"https://static.lorvino.com/styles/1.swf\", \"name\": \"Classic\"}, {\"id\": 2, \"swf\": \"https://static.lorvino.com/styles/2.swf\", \"name\": \"Bold\"}]");
            Write("styles/en/1.css", "body {}");
            Write("styles/en/2.css", "@font-face { font-family: Bold; src: url('Bold.ttf'); }");
            Write("static.lorvino.com/styles/2.swf", "swf 2");
            Write("static.lorvino.com/fonts/Bold.ttf", "font");
            // StoreFake matches members by name, so a property getter is configured through its
            // get_ accessor name. Here it points the storage root at Storage.
            var paths = StoreFake.Of<IUserStoragePathProvider>(fake => fake.Returns("get_LorvinoStorageRoot", Storage));
            var cached = new CachedResourceLocator(paths);
            var installed = new InstalledResourceLocator(paths);
            var culture = new CultureInfo("en-US");
            // The cache folder comes from the locator for en-US, the same culture the faked
            // localization manager reports below. The pre-seeded files land where the updater will
            // look.
            var stylesFolder = cached.GetStylesFolderPath(culture);
            Directory.CreateDirectory(stylesFolder);
            File.WriteAllText(Path.Combine(stylesFolder, "1.css"), "body {}");
            File.WriteAllText(Path.Combine(stylesFolder, "1.swf"), "swf 1");
            var service = OnlineServiceAt.Folder<StyleService>(Service);
            // The style service fake forwards both download calls to the folder-backed
            // StyleService. It also records every call, which is what the assertion on
            // DownloadStyleCss inspects.
            var styleService = StoreFake.Of<IStyleService>(fake => fake
                .Answer("DownloadStyleListJson", arguments => service.DownloadStyleListJson((CultureInfo)arguments[0], CancellationToken.None))
                .Answer("DownloadStyleCss", arguments => service.DownloadStyleCss((CultureInfo)arguments[0], (int)arguments[1], CancellationToken.None)));
            var fileManager = new FileManager();
            var downloader = OnlineServiceAt.Folder<BinaryDownloaderService>(Service);
            var fontUpdater = new FontUpdater(OnlineServiceAt.Folder<FontService>(Service), downloader, new FontHelper(cached, installed, fileManager), cached, fileManager);
            var updater = new StyleUpdater(styleService, fileManager, new SerializationHelper(), downloader,
                                           StoreFake.Of<ILocalizationManager>(fake => fake.Returns("get_CurrentUICulture", culture)),
                                           new LocalResourceManager(cached, installed, fileManager), StoreFake.Of<ILocalCancellationCoordinatorFactory>(),
                                           fontUpdater, StoreFake.Of<IMediaManager>(), StoreFake.Of<ICoreMediaStore>(), StoreFake.Of<ICoreLorvinoXmlProcessor>());

            // The updater works out which listed styles have no cached files and fetches only
            // those, together with the fonts their CSS needs.
            await updater.DownloadMissingStylesAsync(CancellationToken.None);

            // Argument 1 of DownloadStyleCss is the style id. Exactly one call, for id 2, shows
            // that the cached style 1 was skipped.
            Assert.Equal(new object[] { 2 }, StoreFake.Behind(styleService).CallsOf("DownloadStyleCss").Select(arguments => arguments[1]));
            Assert.Equal("swf 2", File.ReadAllText(Path.Combine(stylesFolder, "2.swf")));
            // Bold.ttf is named only inside style 2's CSS, so finding it in the font cache shows
            // that fonts are read out of the downloaded CSS.
            Assert.True(File.Exists(cached.GetFontPath("Bold.ttf")));
            var savedList = JArray.Parse(File.ReadAllText(Path.Combine(stylesFolder, "styles.json")));
            // The saved list keeps both styles in the service's order, including the one that was
            // not downloaded.
            Assert.Equal(new[] { "Classic", "Bold" }, savedList.Select(style => (string)style["name"]));
        }

        private FlashPersonalLibraryHandler CreateLibraryHandler()
        {
            // The path fake answers GetPersonalLibraryCacheFolder with the library folder under
            // Storage. That is where the first test looks for the cached XML. The first
            // constructor argument is passed as null.
            return new FlashPersonalLibraryHandler(null, new FileManager(), OnlineServiceAt.Folder<PersonalLibraryService>(Service), OnlineServiceAt.Folder<BinaryDownloaderService>(Service), new HashProvider(),
                                                   StoreFake.Of<IStructuredLogging>(),
                                                   StoreFake.Of<IUserStoragePathProvider>(fake => fake.Returns("GetPersonalLibraryCacheFolder", Path.Combine(Storage, "library"))));
        }

        private FlashStylesHandler CreateStylesHandler()
        {
            // Several dependencies are null here. The tests that use this factory only create
            // themes, list them and fetch their assets.
            return new FlashStylesHandler(null, new FileManager(), null, null, OnlineServiceAt.Folder<UserStyleService>(Service), OnlineServiceAt.Folder<BinaryDownloaderService>(Service),
                                          new SerializationHelper(), StoreFake.Of<IMediaManager>(), null, null);
        }

        private void Write(string relativePath, string content)
        {
            // Relative paths are written with forward slashes. Path.Combine accepts these on
            // Windows, so a URL-shaped path mirrors the same host and path on disk.
            var path = Path.Combine(Service, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        private static async Task<string> Ask(IResourceHandler handler, string url, string body = null)
        {
            // The reply's Data bytes are decoded as UTF-8, so each assertion compares text.
            var response = await handler.ProcessRequestAsync(Request(url, body));
            return Encoding.UTF8.GetString(response.Data);
        }

        private static CefRequest Request(string url, string body = null)
        {
            CefRequest request = CefRequest.Create();
            request.Url = url;
            // Without a body the request keeps CEF's default method and has no post data. With a
            // body, a single element carries the UTF-8 bytes and the method becomes POST.
            if (body != null)
            {
                CefPostDataElement element = CefPostDataElement.Create();
                element.SetToBytes(Encoding.UTF8.GetBytes(body));
                request.PostData = CefPostData.Create();
                request.PostData.Add(element);
                request.Method = "POST";
            }

            return request;
        }
    }
}
