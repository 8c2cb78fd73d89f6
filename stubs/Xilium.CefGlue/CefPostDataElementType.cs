// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
namespace Xilium.CefGlue
{
    /// <summary>
    /// What a part of a request body holds.
    /// </summary>
    public enum CefPostDataElementType
    {
        Empty,
        Bytes,
        File
    }
}
