// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
namespace Xilium.CefGlue
{
    /// <summary>
    /// How much the engine writes to its log file.
    /// </summary>
    public enum CefLogSeverity
    {
        Warning = 3
    }
}
