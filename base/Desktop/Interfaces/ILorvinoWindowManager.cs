using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Opens and tracks the presentation windows.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoWindowManager
    {
    }
}
