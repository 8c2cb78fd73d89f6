// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
namespace Xilium.CefGlue
{
    /// <summary>
    /// A browser: a page with its main frame.
    /// </summary>
    public sealed class CefBrowser
    {
        private readonly CefFrame mainFrame = new CefFrame();

        public CefFrame GetMainFrame()
        {
            return this.mainFrame;
        }
    }
}
