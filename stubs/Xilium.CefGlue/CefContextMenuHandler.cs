// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
namespace Xilium.CefGlue
{
    /// <summary>
    /// A browser's hook into the context menu of its pages; the stand-in shows no menus.
    /// </summary>
    public abstract class CefContextMenuHandler
    {
    }
}
