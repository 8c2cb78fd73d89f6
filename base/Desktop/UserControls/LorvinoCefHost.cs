using System.Windows.Forms.Integration;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// Hosts the editor's browser control in a WPF view.
    /// </summary>
    public class LorvinoCefHost : WindowsFormsHost
    {
    }
}
