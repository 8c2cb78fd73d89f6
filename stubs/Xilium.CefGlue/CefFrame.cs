// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
namespace Xilium.CefGlue
{
    /// <summary>
    /// A frame of a browser. There is no script engine behind the stand-in: the scripts a frame is
    /// asked to run are dropped.
    /// </summary>
    public sealed class CefFrame
    {
        internal CefFrame()
        {
        }

        public void ExecuteJavaScript(string code, string url, int line)
        {
        }
    }
}
