using System.Windows.Forms.Integration;
using JalleRio.Windows.Desktop.Utils.CEF;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// Hosts the editor's browser control in a WPF view.
    /// </summary>
    public class LorvinoCefHost : WindowsFormsHost
    {
        public LorvinoCefWebBrowser LorvinoCefBrowser
        {
            get { return Child as LorvinoCefWebBrowser; }
            set { Child = value; }
        }
    }
}
