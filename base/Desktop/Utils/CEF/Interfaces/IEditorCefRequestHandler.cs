using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// The request handler of an editor browser, which also passes the editor's view model to its loaders.
    /// </summary>
    [InheritedExport]
    public interface IEditorCefRequestHandler<T> : ICefRequestHandler
    {
        void SetEditorViewModel(T editorViewModel);
    }
}
