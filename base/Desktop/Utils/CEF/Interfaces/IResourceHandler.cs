using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// A loader that answers some of the requests the hosted editor page makes.
    /// </summary>
    [InheritedExport]
    public interface IResourceHandler
    {
    }
}
