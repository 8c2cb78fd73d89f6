using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The editor's context menu handler: the page draws its own menus, the engine adds none.
    /// </summary>
    public class LorvinoCefContextMenuHandler : CefContextMenuHandler
    {
        public LorvinoCefContextMenuHandler(bool isEditor = true)
        {
            IsEditor = isEditor;
        }

        /// <summary>
        /// False for a page that is not the editor, such as a followed presentation.
        /// </summary>
        public bool IsEditor { get; }
    }
}
