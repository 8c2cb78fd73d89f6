using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Opens the program's windows, views and file pickers.
    /// </summary>
    [InheritedExport]
    public interface IViewManager
    {
    }
}
