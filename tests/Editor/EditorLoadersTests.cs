/*
 * Checks that CoreFlashLorvinoLoader, in the first slot of a FlashResourceHandler whose other
 * slots take no request, answers the page's content request with the stored XML. It also checks
 * that the opening-mode request is answered with JSON. The descriptor and opening mode are set on
 * the resource handler before any request goes through FlashRequestHandler.
 */
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils.Cef.RequestHandling;
using Xilium.CefGlue;
using Xunit;

namespace Lorvino.Desktop.Tests.Editor
{
    public class EditorLoadersTests
    {
        [Fact]
        public async Task LorvinoLoader_ServesTheStoredXmlOfTheOpenPresentationAndTheOpeningMode()
        {
            // The store answers with XML only for Lid "lid-1" and with null for any other Lid, so
            // the XML comes back only if the loader asks for the open presentation.
            var store = StoreFake.Of<ILorvinoStore>(f => f.Answer("GetLorvinoXmlContent", args => Task.FromResult(((Lid)args[0]).Value == "lid-1" ? "<zui-table/>" : null)));
            var other = new RequestHandlingTests.LoaderTakingNothing();
            var responseFactory = new CefRequestResponseFactory(null, null);
            var resourceHandler = new FlashResourceHandler(
                new CoreFlashLorvinoLoader(responseFactory, store), other, other, new FlashStaticResourceLoader(responseFactory), other,
                other, other, other, other, other, other, other, other, other, other, other, other, other, other, other);
            resourceHandler.SetLorvinoDescriptor(new LorvinoDescriptor { Lid = Lid.Create("lid-1") });
            resourceHandler.SetOpeningMode(LorvinoOpeningMode.Present);
            var requestHandler = new FlashRequestHandler(resourceHandler, new KeyGenerator());

            CefResponse response = CefResponse.Create();
            byte[] xml = await requestHandler.LoadResourceAsync(null, null, Request("https://lorvino.com/api/presentations/lid-1/content/"), response);
            // A separate response object is used here, because only the MIME type set for the XML
            // request is checked.
            byte[] mode = await requestHandler.LoadResourceAsync(null, null, Request(AppGeneratedRequestUrls.OpeningModeUrl), CefResponse.Create());

            Assert.Equal("<zui-table/>", Encoding.UTF8.GetString(xml));
            Assert.Equal("application/xml", response.MimeType);
            // Present mode comes back in lower case as the value of "mode".
            Assert.Equal("{\"mode\":\"present\"}", Encoding.UTF8.GetString(mode));
        }

        private static CefRequest Request(string url)
        {
            CefRequest request = CefRequest.Create();
            request.Url = url;
            return request;
        }
    }
}
