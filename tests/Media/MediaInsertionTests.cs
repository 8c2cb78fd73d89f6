/*
 * Drives the editor's media request handlers with CEF requests built in memory. Presentation
 * files, the cache, styles and every online service live under one per-test temporary folder,
 * which Dispose deletes. The shared fields build one CoreMediaStore and one CoreMediaManager over
 * that folder, and each test builds the handler it needs on top of them. Requests go through
 * Answer, which also asserts that the handler claims the URL. The tests follow media from the
 * request that brings it in, into the media store, and back out through the handler that serves
 * it. The connection checker is given no answers, and the conversion test shows the handlers then
 * treat the machine as offline.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.Logging;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils;
using Lorvino.Desktop.Utils.Cef.RequestHandling;
using Lorvino.Desktop.Utils.IO;
using Lorvino.Desktop.Utils.Lorvino;
using Newtonsoft.Json.Linq;
using OnlineService;
using Xilium.CefGlue;
using Xunit;

namespace Lorvino.Desktop.Tests.Media
{
    /// <summary>
    /// The editor's media requests over a presentation whose storage and online service are temporary folders.
    /// </summary>
    public sealed class MediaInsertionTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so a fresh GUID folder gives each test its
        /// own root and its own cleanup in Dispose.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "lorvino-media-tests", Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every handler here is bound to this descriptor. Media saved by one handler is therefore
        /// looked up under the same Lid by the others.
        /// </summary>
        private readonly LorvinoDescriptor descriptor = new LorvinoDescriptor { Lid = Lid.Create("lorvino-1") };
        private readonly IUserStoragePathProvider paths;
        private readonly ICachedResourceLocator resourceLocator;
        private readonly IConnectionHealthChecker offline = StoreFake.Of<IConnectionHealthChecker>();
        private readonly IDialogDisplayer dialogDisplayer = StoreFake.Of<IDialogDisplayer>();
        private readonly FileManager fileManager = new FileManager();
        private readonly CoreMediaStore mediaStore;
        private readonly CoreMediaManager mediaManager;

        public MediaInsertionTests()
        {
            // Each presentation's files go under root/lorvinos/<Lid value>, taken from the Lid
            // argument of each call. There is one cache folder at root/cache for all
            // presentations.
            paths = StoreFake.Of<IUserStoragePathProvider>(fake => fake
                .Answer("GetLorvinoFilesRootPath", arguments => Path.Combine(root, "lorvinos", ((Lid)arguments[0]).Value))
                .Answer("GetCachePath", arguments => Path.Combine(root, "cache")));
            resourceLocator = StoreFake.Of<ICachedResourceLocator>(fake => fake.Returns("GetStylesFolderPath", Path.Combine(root, "styles")));
            mediaStore = new CoreMediaStore(fileManager, new SerializationHelper(), resourceLocator, paths);
            // The manager's download service is rooted at ServiceRoot, the same folder the other
            // services in these tests are given.
            mediaManager = new CoreMediaManager(mediaStore, new HashProvider(), OnlineServiceAt.Folder<BinaryDownloaderService>(ServiceRoot), offline);
        }

        /// <summary>
        /// Every OnlineServiceAt.Folder service in these tests is given this folder. The
        /// image-search test places its images under it.
        /// </summary>
        private string ServiceRoot => Path.Combine(root, "service");

        [Fact]
        public async Task LocalImage_ChosenInTheFileDialog_GoesIntoThePresentationsMediaAndIsServedBack()
        {
            // The byte values only need to come back unchanged from every stage: the file dialog,
            // the upload, the media store and the resource loader.
            byte[] image = { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 1, 2, 3 };
            string imagePath = Path.Combine(root, "photo.png");
            Directory.CreateDirectory(root);
            File.WriteAllBytes(imagePath, image);
            FlashMediaInserter inserter = CreateInserter();
            // Whenever the inserter raises a dialog, this handler selects imagePath and completes
            // the stream. The browse request below therefore returns without anyone choosing a
            // file.
            inserter.Subscribe(dialog =>
            {
                dialog.SelectedFilesStream.OnNext(new[] { imagePath });
                dialog.SelectedFilesStream.OnCompleted();
            });

            // notes.txt exists on disk but was never chosen in a dialog. The empty answer shows
            // that file_load does not serve such a path.
            File.WriteAllText(Path.Combine(root, "notes.txt"), "not chosen");
            Assert.Empty(await Answer(inserter, "https://interop_service/file_load/?path=" + Uri.EscapeDataString(Path.Combine(root, "notes.txt")), null));
            // The browse answer is JSON with a files array, and its first path is compared with
            // imagePath further down.
            JObject browsed = JObject.Parse(await Answer(inserter, "https://interop_service/file_browse/", Form("filters=*.png&multiple=0")));
            Assert.Equal(image, (await inserter.ProcessRequestAsync(Request("https://interop_service/file_load/?path=" + Uri.EscapeDataString(imagePath), null))).Data);
            // The job request gives the file name and size. Its answer supplies an upload URL and
            // a completion-token URL, which the next two requests use in that order.
            JObject upload = JObject.Parse(await Answer(inserter, "https://media.vendor.example/api/v1/job/",
                Form("filename=" + Uri.EscapeDataString(imagePath) + "&size=" + image.Length + "&logo=0")));
            // The multipart body carries the image bytes. The reply text contains a Location
            // element holding the media URL that the completion step returns.
            string posted = await Answer(inserter, (string)upload["uploadUrl"], Multipart("photo.png", image));
            JObject finished = JObject.Parse(await Answer(inserter, (string)upload["completionToken"]["url"], null));

            Assert.Equal(imagePath, (string)browsed["files"][0]["path"]);
            string mediaUrl = (string)finished["mediaUrl"];
            // The final URL must be a local media URL, and the bytes stored under it for this
            // presentation must equal the original file.
            Assert.True(mediaManager.IsLocalUrl(mediaUrl));
            Assert.Contains("<Location>" + mediaUrl + "</Location>", posted);
            Assert.Equal(image, mediaStore.LoadIfDownloadedMedia(descriptor.Lid, mediaManager.CreateMediaEntity(mediaUrl)));

            // Serving the URL is a separate handler from inserting it. It reads the same
            // mediaStore, so the bytes that were uploaded are the bytes served.
            var loader = new CoreMediaResourceLoader(mediaManager, fileManager, mediaStore,
                StoreFake.Of<ILocalizationManager>(fake => fake.Returns("get_CurrentUICulture", CultureInfo.InvariantCulture)),
                StoreFake.Of<IGeneratedResourceLoader>(), offline);
            loader.SetLorvinoDescriptor(descriptor);
            CefRequest mediaRequest = Request(mediaUrl, null);
            Assert.True(loader.IsProcessingRequest(mediaRequest));
            Assert.Equal(image, (await loader.ProcessRequestAsync(mediaRequest)).Data);
        }

        [Fact]
        public async Task FileNeedingConversion_IsRefusedOfflineWithTheOfflineMessage_WhileAnImageIsAllowed()
        {
            FlashMediaInserter inserter = CreateInserter();

            // The .avi needs conversion and there is no connection, so it is refused with the
            // offline message. The dialog displayer is told once, with this presentation's Lid.
            // The .jpg needs no conversion and is allowed.
            JObject video = JObject.Parse(await Answer(inserter, "https://interop_service/insertion_allowed/?fileName=clip.avi", null));
            JObject image = JObject.Parse(await Answer(inserter, "https://interop_service/insertion_allowed/?fileName=photo.jpg", null));

            Assert.False((bool)video["allowed"]);
            Assert.Equal("No connection", (string)video["errorMessage"]);
            Assert.True((bool)image["allowed"]);
            object[] shown = Assert.Single(StoreFake.Behind(dialogDisplayer).CallsOf("ShowInsertMediaWithConversionOfflineErrorMessage"));
            Assert.Equal(descriptor.Lid, shown[0]);
        }

        [Fact]
        public async Task FlvVideo_IsConvertedOnceByTheServiceAndTheMp4KeptInThePresentationsMedia()
        {
            const string FlvUrl = "http://local.assets.example/clip.flv";
            byte[] video = Encoding.ASCII.GetBytes("FLV video");
            // The FLV bytes are stored as local media first, so the converter finds a file for the
            // URL in the XML.
            Assert.NotNull(await mediaStore.AddLocalMediaBytes(descriptor.Lid, video, mediaManager.CreateMediaEntity(FlvUrl)));
            string videoObject = "<source>res1<url>" + FlvUrl + "</url></source><resource><id>res1</id><url>" + FlvUrl + "</url></resource></object>";
            // Two video objects share one source URL and the resource id res1. The result holds a
            // single entry keyed by that URL, so the shared video is converted once.
            string lorvinoXml = "<zuiprezi><zui-table><object id=\"v1\" type=\"video\">" + videoObject + "<object id=\"v2\" type=\"video\">" + videoObject + "</zui-table></zuiprezi>";
            var xmlProcessor = new CoreLorvinoXmlProcessor(new CompressionLibrary(), new StructuredLogging(new LoggingManager()), mediaManager, new HashProvider(), new KeyGenerator());
            var converter = new CoreFlvConverter(OnlineServiceAt.Folder<FlvConverter>(ServiceRoot), xmlProcessor, mediaStore, OnlineServiceAt.Folder<BinaryDownloaderService>(ServiceRoot), mediaManager);
            var progress = new List<double>();

            // Every progress value is collected, so the last one can be checked to be 1 once the
            // conversion ends.
            Dictionary<string, UploadMediaEntity> converted = await converter.ConvertAllToMp4Async(descriptor, lorvinoXml, CancellationToken.None, Observer.Create<double>(progress.Add));

            Assert.Equal(FlvUrl, Assert.Single(converted.Keys));
            UploadMediaEntity mp4 = converted[FlvUrl];
            Assert.True(mediaManager.IsLocalUrl(mp4.Url));
            Assert.EndsWith(".mp4", mp4.FileName);
            Assert.Equal("res1", mp4.ResourceId);
            // The MP4 kept for the presentation loads to the same bytes as the FLV that was sent.
            Assert.Equal(video, mediaStore.LoadIfDownloadedMedia(descriptor.Lid, mp4));
            Assert.Equal(1, progress.Last());
        }

        [Fact]
        public async Task ImageSearch_AnswersWithTheMatchingImagesInThePagesFormat_AndLetsTheirThumbnailsThrough()
        {
            // Three one-byte images are placed in the search service's folder. A query matches
            // them by file name: apple finds two of them and pear finds one.
            string images = Path.Combine(ServiceRoot, ImageSearchService.ImagesFolderName);
            Directory.CreateDirectory(images);
            foreach (string name in new[] { "red-apple.jpg", "green-apple.png", "pear.jpg" })
            {
                File.WriteAllBytes(Path.Combine(images, name), new byte[] { 1 });
            }

            // One searcher claims both the JSON search address and the XML REST search address
            // used below.
            var searcher = new FlashImageSearcher(null, OnlineServiceAt.Folder<ImageSearchService>(ServiceRoot), StoreFake.Of<IStructuredLogging>());

            JObject google = JObject.Parse(await Answer(searcher, "http://ajax.googleapis.com/ajax/services/search/images?v=1.0&q=apple", null));
            var flickr = new XmlDocument();
            flickr.LoadXml(await Answer(searcher, "https://api.flickr.com/services/rest/?method=flickr.photos.search&text=pear", null));

            // The thumbnail URLs arrive escaped in tbUrl, so they are unescaped before their file
            // names are compared. The two matches come back in name order, green before red.
            string[] appleThumbnails = google["responseData"]["results"].Select(result => Uri.UnescapeDataString((string)result["tbUrl"])).ToArray();
            Assert.Equal(new[] { "green-apple.png", "red-apple.jpg" }, appleThumbnails.Select(Path.GetFileName));
            string pearThumbnail = Assert.Single(flickr.SelectNodes("/rsp/photos/photo").Cast<XmlNode>()).Attributes["url_s"].Value;
            Assert.EndsWith("pear.jpg", pearThumbnail);
            // Every thumbnail URL the searcher handed out passes IsUrlValidForOnlineOperation. A
            // file URL in the same folder that was never returned does not pass.
            Assert.All(appleThumbnails.Append(pearThumbnail), thumbnail => Assert.True(searcher.IsUrlValidForOnlineOperation(thumbnail)));
            Assert.False(searcher.IsUrlValidForOnlineOperation(new Uri(Path.Combine(images, "other.jpg")).AbsoluteUri));
        }

        [Fact]
        public async Task PhotoEditor_GetsItsVersionedFilesAndTheImageToEdit()
        {
            const string ImageUrl = "http://local.assets.example/photo.jpg";
            // Three bytes keep the expected base64 short and fixed: the bytes 1, 2, 3 encode to
            // AQID.
            await mediaStore.AddLocalMediaBytes(descriptor.Lid, new byte[] { 1, 2, 3 }, mediaManager.CreateMediaEntity(ImageUrl));
            var loader = new FlashAviaryResourceLoader(new CefRequestResponseFactory(new EmbeddedResourceManager(), fileManager), mediaStore, mediaManager);
            loader.SetLorvinoDescriptor(descriptor);

            // Each versioned editor file is claimed by the loader and answered with an empty body.
            foreach (string file in new[] { "js/codec.js", "css/feather.css", "images/feather_logo.svg" })
            {
                Assert.Empty(await Answer(loader, "https://dme0ih8comzn4.cloudfront.net/5.5.2047.8.8.aviary/" + file + "?v=5.5.2047", null));
            }

            // The request names a JSONP callback. The loader calls that callback with the stored
            // bytes as a JPEG data URL.
            string image = await Answer(loader, "https://featherservices.aviary.com/imgjsonpserver.aspx?callback=feather.load&url=" + Uri.EscapeDataString(ImageUrl) + "&_=1", null);
            Assert.Equal("feather.load({\"data\":\"data:image/jpeg;base64,AQID\"})", image);
        }

        [Fact]
        public async Task CopiedImage_IsPastedIntoAnotherPresentationFromTheCache_AndTextThatIsNoMediaIsPassedOver()
        {
            const string ImageUrl = "http://local.assets.example/photo.jpg";
            await mediaStore.AddLocalMediaBytes(descriptor.Lid, new byte[] { 1, 2, 3 }, mediaManager.CreateMediaEntity(ImageUrl));
            var clipboard = new FlashClipboardProcessor(null, new SerializationHelper(), StoreFake.Of<IStructuredLogging>(), mediaManager, fileManager, mediaStore);
            clipboard.SetLorvinoDescriptor(descriptor);
            // The clipboard body is a JSON array that mixes one media URL with plain text; only
            // the URL refers to stored media.
            byte[] copied = Form("[\"" + ImageUrl + "\", \"some text\"]");

            // Staging fills the cache in the background. The loop below polls up to 100 times at
            // 20 ms, about 2 seconds in all, until the cached file appears.
            await Answer(clipboard, "https://interop_service/clipboard_stage/", copied);
            string cached = mediaStore.GetCachedFilePath(mediaManager.CreateMediaEntity(ImageUrl));
            for (int wait = 0; wait < 100 && !File.Exists(cached); wait++)
            {
                await Task.Delay(20);
            }

            // Switching to a second presentation's Lid shows that the paste is answered from the
            // cache, not from the first presentation's media.
            clipboard.SetLorvinoDescriptor(new LorvinoDescriptor { Lid = Lid.Create("lorvino-2") });
            // Only one entry comes back for the two clipboard items, so the text was passed over.
            // The entry's path is the cache file and its size is the 3 stored bytes.
            JToken pasted = Assert.Single(JArray.Parse(await Answer(clipboard, "https://interop_service/clipboard_refs/", copied)));
            Assert.Equal(cached, (string)pasted["path"]);
            Assert.Equal(3, (long)pasted["size"]);
        }

        /// <summary>
        /// Removes the whole per-test root, including everything the stores and services wrote
        /// under it.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Builds an inserter over the shared store, manager and connection checker, with every
        /// service under ServiceRoot, and binds it to descriptor before any request is made.
        /// </summary>
        private FlashMediaInserter CreateInserter()
        {
            var inserter = new FlashMediaInserter(null, fileManager, offline, new SerializationHelper(), new I18n(), new DummyEditorTokenGenerator(),
                mediaStore, mediaManager, OnlineServiceAt.Folder<MediaUploaderService>(ServiceRoot), OnlineServiceAt.Folder<ConversionService>(ServiceRoot), new MediaUploadUtility(),
                dialogDisplayer, new VideoThumbnailUrlProvider(), OnlineServiceAt.Folder<BinaryDownloaderService>(ServiceRoot),
                new MediaUploadFileProvider(fileManager, paths, new ContentFromMultipartUpload()));
            inserter.SetLorvinoDescriptor(descriptor);
            return inserter;
        }

        /// <summary>
        /// Asserts that the handler claims the request before processing it, then decodes the
        /// answer body as UTF-8 text.
        /// </summary>
        private static async Task<string> Answer(IResourceHandler handler, string url, byte[] body)
        {
            CefRequest request = Request(url, body);
            Assert.True(handler.IsProcessingRequest(request));
            return Encoding.UTF8.GetString((await handler.ProcessRequestAsync(request)).Data);
        }

        /// <summary>
        /// A body turns the request into a POST with one byte element. Without a body, the method
        /// is left as CefRequest.Create sets it.
        /// </summary>
        private static CefRequest Request(string url, byte[] body)
        {
            CefRequest request = CefRequest.Create();
            request.Url = url;
            if (body != null)
            {
                CefPostDataElement element = CefPostDataElement.Create();
                element.SetToBytes(body);
                request.PostData = CefPostData.Create();
                request.PostData.Add(element);
                request.Method = "POST";
            }

            return request;
        }

        /// <summary>
        /// Fields are sent as raw UTF-8 bytes, so callers escape values themselves.
        /// </summary>
        private static byte[] Form(string fields)
        {
            return Encoding.UTF8.GetBytes(fields);
        }

        /// <summary>
        /// The body the page posts to upload a file.
        /// </summary>
        private static byte[] Multipart(string fileName, byte[] content)
        {
            // The head holds a Filename field and a file part under the given name. The raw
            // content follows, and the closing boundary ends the body.
            byte[] head = Encoding.ASCII.GetBytes("--b0undary\r\nContent-Disposition: form-data; name=\"Filename\"\r\n\r\n" + fileName
                + "\r\n--b0undary\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            return head.Concat(content).Concat(Encoding.ASCII.GetBytes("\r\n--b0undary--\r\n")).ToArray();
        }
    }
}
