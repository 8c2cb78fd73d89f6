/*
 * Exercises the editor page's request handling: FlashRequestHandler passes each request to a
 * FlashResourceHandler whose slots hold specific loaders, and the tests check what answers and
 * with what. Most tests fill unused slots with LoaderTakingNothing, so a request can only reach
 * the loader under test. Other tests call a single loader directly, such as the cross-domain
 * policy loader, the interop handler and the static resource loader's URL mappings. The save test
 * follows the page's XML and previews into the store and thumbnail cache, and the coedit test uses
 * a handler from the program container. CreateRequest builds requests with the default method, or
 * POST with a UTF-8 form body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using JalleRio.Windows.Desktop.Utils.Logging;
using Lorvino.Desktop.Tests.App;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils;
using Lorvino.Desktop.Utils.Cef.RequestHandling;
using Lorvino.Desktop.ViewModels.Interfaces;
using Xilium.CefGlue;
using Xunit;

namespace Lorvino.Desktop.Tests.Editor
{
    public class RequestHandlingTests
    {
        [Fact]
        public async Task AssetRequest_IsAnsweredFromTheEmbeddedResourcesThroughTheRequestHandler()
        {
            var responseFactory = new CefRequestResponseFactory(new EmbeddedResourceManager(), new FileManager());
            var otherLoader = new LoaderTakingNothing();
            var resourceHandler = new FlashResourceHandler(
                otherLoader, otherLoader, otherLoader, new FlashStaticResourceLoader(responseFactory), otherLoader,
                otherLoader, otherLoader, otherLoader, otherLoader, otherLoader,
                otherLoader, otherLoader, otherLoader, otherLoader, otherLoader,
                otherLoader, otherLoader, otherLoader, otherLoader, otherLoader);
            var requestHandler = new FlashRequestHandler(resourceHandler, new KeyGenerator());
            CefResponse response = CefResponse.Create();

            // The static resource loader in the fourth slot answers this path with an embedded
            // script, compared byte for byte with the resource.
            byte[] body = await requestHandler.LoadResourceAsync(null, null, CreateRequest("https://lorvino.com/jsi18n/"), response);

            Assert.Equal(200, response.Status);
            Assert.Equal("application/javascript", response.MimeType);
            Assert.Equal(new EmbeddedResourceManager().ReadBinaryResourceFile("Assets.Editor.flash.js.jsi18n.js"), body);
            Assert.Contains("gettext", Encoding.UTF8.GetString(body));
        }

        [Fact]
        public async Task CrossDomainRequest_GetsTheEmbeddedPolicyOfTheHostOrTheExternalDummy()
        {
            var embeddedResourceManager = new EmbeddedResourceManager();
            // The downloader gives null for every URL, and the unknown host's policy comes out as
            // the embedded external dummy.
            var loader = new FlashCrossDomainXmlLoader(embeddedResourceManager, new DownloaderFailing());
            CefRequest staticHostRequest = CreateRequest("https://static.lorvino.com/crossdomain.xml");
            CefRequest unknownHostRequest = CreateRequest("https://media.example.net/crossdomain.xml");

            // Only the static host's request is checked with IsProcessingRequest; the unknown
            // host's request is processed directly.
            Assert.True(loader.IsProcessingRequest(staticHostRequest));
            CefRequestResponse staticHostPolicy = await loader.ProcessRequestAsync(staticHostRequest);
            CefRequestResponse unknownHostPolicy = await loader.ProcessRequestAsync(unknownHostRequest);

            Assert.Equal(embeddedResourceManager.ReadBinaryResourceFile("Assets.Editor.flash.crossdomain.static.lorvino.com.xml"), staticHostPolicy.Data);
            Assert.Equal(embeddedResourceManager.ReadBinaryResourceFile("Assets.Editor.flash.crossdomain.dummy.external.xml"), unknownHostPolicy.Data);
            Assert.Contains("<cross-domain-policy>", Encoding.UTF8.GetString(unknownHostPolicy.Data));
        }

        [Fact]
        public async Task InteropHandler_RefusesToOpenALinkThatIsNotHttpHttpsOrMailto()
        {
            // A fresh folder per run, removed in finally even when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), "cef-interop-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // A script that would leave a marker file if the handler started it.
                string marker = Path.Combine(folder, "started");
                string script = Path.Combine(folder, "open.sh");
                File.WriteAllText(script, "#!/bin/sh\ntouch \"" + marker + "\"\n");
                // Outside Windows the script needs the execute bit, or the missing marker would
                // prove nothing.
                if (!OperatingSystem.IsWindows())
                {
                    File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
                }

                // All dependencies are null; the URL check is expected to answer before any of
                // them is used.
                var handler = new FlashInteropServiceHandler(null, null, null, null, null, null, null);
                // The "url" form field carries a plain file path, which uses none of the schemes
                // http, https or mailto.
                CefRequest request = CreateRequest("https://interop_service/open_url_in_browser/", "url=" + Uri.EscapeDataString(script));

                Assert.True(handler.IsProcessingRequest(request));
                CefRequestResponse response = await handler.ProcessRequestAsync(request);

                // The handler still answers with an empty JSON object.
                Assert.Equal("{}", Encoding.UTF8.GetString(response.Data));
                // Waits half a second, long enough for a started process to have left the marker.
                await Task.Delay(500);
                Assert.False(File.Exists(marker));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task SaveRequestsOfThePage_StoreTheXmlAndTheLargestPreviewOfThePresentation()
        {
            using (var world = new StoreWorld())
            {
                var store = world.CreateStore();
                var compressionLibrary = new CompressionLibrary();
                var xmlProcessor = new CoreLorvinoXmlProcessor(compressionLibrary, new StructuredLogging(new LoggingManager()), StoreFake.Of<IMediaManager>(), new HashProvider(), new KeyGenerator());
                var responseFactory = new CefRequestResponseFactory(new EmbeddedResourceManager(), new FileManager());
                var saver = new FlashLorvinoSaver(
                    responseFactory, StoreFake.Of<ILorvinoDescriptorFilter>(), xmlProcessor, store,
                    world.Thumbnails, StoreFake.Of<ISyncManager>(), StoreFake.Of<IConnectionHealthChecker>(), StoreFake.Of<ILorvinoDescriptorSyncManager>(),
                    StoreFake.Of<ILorvinoXmlService>(), StoreFake.Of<IPreviewUploaderService>());
                var otherLoader = new LoaderTakingNothing();
                var requestHandler = new FlashRequestHandler(new FlashResourceHandler(
                    otherLoader, otherLoader, otherLoader, new FlashStaticResourceLoader(responseFactory), otherLoader, saver, otherLoader, otherLoader, otherLoader, otherLoader,
                    otherLoader, otherLoader, otherLoader, otherLoader, otherLoader, otherLoader, otherLoader, otherLoader, otherLoader, otherLoader), new KeyGenerator());
                LorvinoDescriptor lorvinoDescriptor = world.SyncedDescriptor("lid-1", "Talk");
                await store.AddAndSaveLorvinoDescriptorAsync(lorvinoDescriptor);
                requestHandler.SetLorvinoDescriptor(lorvinoDescriptor);
                // The hash inside the XML is what the saver writes onto the descriptor.
                string xml = "<zuiprezi><hash>page-hash</hash><zui-table><object id=\"t1\" type=\"text\"><p>Hi</p></object></zui-table></zuiprezi>";
                // The page sends the XML zlib-compressed and Base64-encoded in the
                // b64_zipped_xml_content field.
                string content = compressionLibrary.CompressWithZlibAndConvertToBase64(xml);
                byte[] smallPreview = { 1, 2, 3 };
                // Two previews of different lengths, three and six bytes; the thumbnail cache is
                // expected to keep data1, the larger one.
                byte[] largePreview = { 4, 5, 6, 7, 8, 9 };

                // The descriptor was set on the request handler first, which tells the saver which
                // presentation the save and preview requests belong to.
                byte[] saveAnswer = await requestHandler.LoadResourceAsync(null, null, CreateRequest("https://lorvino.com/api/presentations/oid-lid-1/", "b64_zipped_xml_content=" + Uri.EscapeDataString(content)), CefResponse.Create());
                await requestHandler.LoadResourceAsync(null, null, CreateRequest("https://lorvino.com/api/presentations/oid-lid-1/preview/",
                    "data0=" + Uri.EscapeDataString(Convert.ToBase64String(smallPreview)) + "&data1=" + Uri.EscapeDataString(Convert.ToBase64String(largePreview))), CefResponse.Create());

                // The saver reports version 4, and the stored XML must equal what CreateLorvinoXml
                // builds from the same content for that version.
                Assert.Equal("{\"status_code\": 200, \"version\": 4}", Encoding.UTF8.GetString(saveAnswer));
                Assert.Equal(xmlProcessor.CreateLorvinoXml(content, 4).Xml, await store.GetLorvinoXmlContent(lorvinoDescriptor.Lid));
                Assert.Equal("page-hash", lorvinoDescriptor.Hash);
                // Only the larger preview's bytes end up in the latest cached thumbnail file.
                Assert.Equal(largePreview, File.ReadAllBytes(world.Thumbnails.GetLatestCachedPreviewThumbnail(lorvinoDescriptor.Lid).LocalPath));
            }
        }

        [Fact]
        public async Task CoeditCallsOfThePage_TurnCoeditingOnAndReachTheEditor()
        {
            // The handler comes from the program's own container, so its slots hold the program's
            // loaders; a user account is set before the handler is taken.
            var container = ContainerTests.CreateProgramContainer();
            container.GetExportedValue<IPreferencesDataStorage>().UserAccount = new UserAccount { UserId = UserId.Create("user-1"), UserName = "ada@example.com" };
            var requestHandler = (FlashRequestHandler)ContainerTests.IoCGet(container, typeof(IEditorCefRequestHandler<ICoreEditorViewModel>));
            var lorvinoDescriptor = new LorvinoDescriptor { Lid = Lid.Create("lid-1"), Title = "Budget" };
            var editor = StoreFake.Of<ICoreEditorViewModel>();
            requestHandler.SetLorvinoDescriptor(lorvinoDescriptor);
            requestHandler.SetEditorViewModel(editor);

            // Coedit is turned on in the descriptor's state as soon as the online call returns,
            // before any delay.
            await requestHandler.LoadResourceAsync(null, null, CreateRequest("https://interop_service/collab_connection_online/"), CefResponse.Create());
            Assert.True(lorvinoDescriptor.LorvinoState.IsCoeditEnabled);
            CefResponse offlineResponse = CefResponse.Create();
            // The offline call carries the body "1", and its response status is checked as 200.
            await requestHandler.LoadResourceAsync(null, null, CreateRequest("https://interop_service/collab_connection_offline/", "1"), offlineResponse);
            await requestHandler.LoadResourceAsync(null, null, CreateRequest("https://interop_service/discard_my_changes/"), CefResponse.Create());
            // The editor calls are not all done when the requests return, so the test waits one
            // second before reading them.
            await Task.Delay(1000);

            Assert.Equal(200, offlineResponse.Status);
            // Exactly these three editor calls are expected, in this order.
            Assert.Equal(new[] { "SaveLorvinoIfNeeded", "ShowCoeditOfflineSidebar", "DiscardLocalChangesOfCoeditLorvinoAsync" }, StoreFake.Behind(editor).Calls.Select(call => call.Key));
        }

        [Fact]
        public async Task UrlMappings_TheFirstMatchingMappingWins()
        {
            var responseFactory = new RecordingResponseFactory();
            // RecordingResponseFactory returns empty data and keeps each requested resource name,
            // which shows which mapping chose the resource.
            var loader = new FlashStaticResourceLoader(responseFactory);

            // The layout rule comes before the general "/js/name.js" rule, which matches this URL too.
            await loader.ProcessRequestAsync(CreateRequest("https://lorvino.com/static/js/layout-js-flash-5f3a9c.js"));

            // The hash suffix of the file name is not part of the chosen resource name.
            Assert.Equal(new[] { "flash.js.layout-js-flash.js" }, responseFactory.ResourceNames);
        }

        private static CefRequest CreateRequest(string url, string formBody = null)
        {
            CefRequest request = CefRequest.Create();
            request.Url = url;
            if (formBody != null)
            {
                // The form body is sent as a single bytes element, UTF-8 encoded.
                CefPostDataElement element = CefPostDataElement.Create();
                element.SetToBytes(Encoding.UTF8.GetBytes(formBody));
                CefPostData postData = CefPostData.Create();
                postData.Add(element);
                // Only requests with a body are switched to POST; without a body the request keeps
                // its default method.
                request.Method = "POST";
                request.PostData = postData;
            }

            return request;
        }

        private sealed class RecordingResponseFactory : ICefRequestResponseFactory
        {
            public List<string> ResourceNames { get; } = new List<string>();

            public CefRequestResponse CreateResourceResponse(string resourceName, ResourceType resourceType)
            {
                this.ResourceNames.Add(resourceName);
                return new CefRequestResponse(new byte[0]);
            }
        }

        private sealed class DownloaderFailing : IBinaryDownloaderService
        {
            /// <summary>
            /// Always yields null, as if every download failed.
            /// </summary>
            public Task<byte[]> DownloadBytesAsync(string url)
            {
                return Task.FromResult<byte[]>(null);
            }

            public Task<ServiceRequestResult<string>> DownloadMediaAsync(string url, string filePath, CancellationToken cancellationToken, Action<DownloadProgress> progressCallback, bool overwrite)
            {
                return Task.FromResult(new ServiceRequestResult<string>());
            }
        }

        /// <summary>
        /// Stands for the loaders the test does not need: it takes no request.
        /// </summary>
        internal sealed class LoaderTakingNothing :
            IFlashLorvinoLoader, IFlashLegacyLogHandler, IFontResourceLoader, IFlashTokenGenerator, IFlashLorvinoSaver,
            ILorvinoMediaLoader, IFlashPersonalLibraryHandler, IFlashCrossDomainXmlLoader, IGeneratedResourceLoader,
            IFlashStylesHandler, IFlashMediaInserter, IFlashFullScreenHandler, IFlashUserSettingsHandler,
            IFlashClipboardProcessor, IFlashImageSearcher, IFlashAviaryResourceLoader, IFlashInteropServiceHandler,
            IFlashMeetingServiceHandler, IFlashCoeditLorvinoHandler
        {
            public string ProcessId { get; set; }

            /// <summary>
            /// Returns false for every request, so this loader never takes one.
            /// </summary>
            public bool IsProcessingRequest(CefRequest request)
            {
                return false;
            }

            /// <summary>
            /// Answers null; a caller that checks IsProcessingRequest first never gets here.
            /// </summary>
            public Task<CefRequestResponse> ProcessRequestAsync(CefRequest request)
            {
                return Task.FromResult<CefRequestResponse>(null);
            }

            /// <summary>
            /// No URL counts as valid for online operation.
            /// </summary>
            public bool IsUrlValidForOnlineOperation(string url)
            {
                return false;
            }

            /// <summary>
            /// The setters and Dispose do nothing, so state passed to every slot has no effect on
            /// this loader.
            /// </summary>
            public void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
            {
            }

            public void SetOpeningMode(LorvinoOpeningMode openingMode)
            {
            }

            public void SetLorvinoViewModel(ICoreEditorViewModel viewModel)
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
