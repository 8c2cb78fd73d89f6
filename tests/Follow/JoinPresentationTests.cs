/*
 * Tests joining a remote presentation by its follow link. A folder-backed meeting service knows
 * one presentation, oid-talk. A valid link, with http upgraded to https, makes the view model open
 * a follow view whose HTML carries the presentation title and injected full-screen scripts. A
 * follow loader built on the same fake view manager then turns an enter-full-screen request into a
 * full-screen call for the follow window. Links without a scheme, with a foreign host or with an
 * unknown oid set the invalid-link error and open nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models;
using Lorvino.Desktop.Tests.Store;
using Lorvino.Desktop.Utils.Cef.RequestHandling.Follow;
using Lorvino.Desktop.ViewModels;
using OnlineService;
using Xilium.CefGlue;
using Xunit;

namespace Lorvino.Desktop.Tests.Follow
{
    public class JoinPresentationTests
    {
        [Fact]
        public async Task JoinLink_OfAStartedPresentation_OpensItsFollowPageWhoseFullScreenCallsAreAnswered()
        {
            using (var world = new StoreWorld())
            {
                JoinPresentationViewModel join = CreateJoin(world, out ICoreViewManager viewManager);

                // Given as http, yet the opened follow page is expected at the same path over
                // https.
                join.RemotePresentationLink = "http://lorvino.com/oid-talk/follow/";
                await join.JoinRemotePresentationAsync();

                Assert.True(join.IsRemotePresentationLinkValid);
                Assert.Equal(JoinPresentationErrorType.None, join.ErrorType);
                var followHtml = (FollowHtml)StoreFake.Behind(viewManager).CallsOf("OpenFollowLorvinoView").Single()[0];
                Assert.Equal("https://lorvino.com/oid-talk/follow/", followHtml.Url);
                Assert.Equal("Quarterly review", followHtml.Title);
                // The enter script must come right after the charset declaration; removing \r
                // keeps the check independent of line endings.
                Assert.Contains("charset=\"utf-8\">\nwindow.enterFullScreen", followHtml.Content.Replace("\r", ""));
                Assert.Contains("\"https://presenter.example/fullscreen/leave\"", followHtml.Content);

                var followLoader = new FlashFollowLorvinoLoader(viewManager);
                followLoader.SetFollowHtml(followHtml);
                CefRequest enterFullScreen = CefRequest.Create();
                enterFullScreen.Url = "https://presenter.example/fullscreen/enter";
                Assert.True(followLoader.IsProcessingRequest(enterFullScreen));
                await followLoader.ProcessRequestAsync(enterFullScreen);
                // The full-screen call can arrive after ProcessRequestAsync returns, so the test
                // polls up to 100 times 20 ms, about two seconds.
                for (int i = 0; i < 100 && !StoreFake.Behind(viewManager).CallsOf("ShowLorvinoEditorWindowInFullScreen").Any(); i++)
                {
                    await Task.Delay(20);
                }

                // The full-screen window is identified by the id derived from the follow HTML.
                Assert.Equal(WindowId.CreateFollowWindowId(followHtml), StoreFake.Behind(viewManager).CallsOf("ShowLorvinoEditorWindowInFullScreen").Single()[0]);

                // Parsing a page's scripts also sets Title from its title element.
                var pageTitledFirst = new FollowHtml { Content = "<title>First</title>" };
                join.ParseAndUpdateFollowHtmlScripts(pageTitledFirst);
                Assert.Equal("First", pageTitledFirst.Title);
            }
        }

        [Fact]
        public async Task MalformedOrUnknownLink_IsRefusedWithoutOpeningAWindow()
        {
            using (var world = new StoreWorld())
            {
                JoinPresentationViewModel join = CreateJoin(world, out ICoreViewManager viewManager);

                // A link without a scheme, one on a foreign host, and one whose oid the service
                // does not know.
                foreach (string link in new[] { "lorvino.com/oid-talk/follow", "https://example.com/oid-talk/follow/", "https://lorvino.com/oid-gone/follow/" })
                {
                    join.RemotePresentationLink = link;
                    await join.JoinRemotePresentationAsync();

                    Assert.Equal(JoinPresentationErrorType.InvalidRemotePresentationLink, join.ErrorType);
                }

                Assert.Empty(StoreFake.Behind(viewManager).CallsOf("OpenFollowLorvinoView"));
            }
        }

        private static JoinPresentationViewModel CreateJoin(StoreWorld world, out ICoreViewManager viewManager)
        {
            string serviceRoot = Path.Combine(world.Root, "online");
            // Adds the only presentation record the meeting service in this folder holds, oid-talk
            // with its title.
            PresentationRecord.Change(serviceRoot, records =>
            {
                records.Add(new PresentationRecord { Oid = Oid.Create("oid-talk"), Title = "Quarterly review" });
                return records;
            });
            viewManager = StoreFake.Of<ICoreViewManager>();
            return new JoinPresentationViewModel(new UrlValidator(), viewManager, OnlineServiceAt.Folder<MeetingService>(serviceRoot), StoreFake.Of<IClipboard>(),
                new EmbeddedResourceManager(), StoreFake.Of<IStructuredLogging>(), StoreFake.Of<ILorvinoDescriptorFilter>(), StoreFake.Of<ILorvinoOpener>());
        }
    }
}
