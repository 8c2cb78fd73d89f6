// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
namespace Xilium.CefGlue
{
    /// <summary>
    /// The body of a request, as the elements it is made of.
    /// </summary>
    public class CefPostData
    {
    }
}
