using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Opens the product's other app when it is installed, else its web dashboard.
    /// </summary>
    [InheritedExport]
    public interface IOtherProductLauncher
    {
        void OpenOtherAppOrWebDashboard(string url);
    }
}
