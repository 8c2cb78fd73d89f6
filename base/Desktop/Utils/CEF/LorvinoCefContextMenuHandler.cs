using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The editor's context menu handler: the page draws its own menus, the engine adds none.
    /// </summary>
    public class LorvinoCefContextMenuHandler : CefContextMenuHandler
    {
    }
}
