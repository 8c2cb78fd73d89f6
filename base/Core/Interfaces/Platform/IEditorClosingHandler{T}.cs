using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// The closing handler of one editor.
    /// </summary>
    [InheritedExport]
    public interface IEditorClosingHandler<T> : IEditorClosingHandler
    {
        void SetEditorViewModel(T editorViewModel);
    }
}
