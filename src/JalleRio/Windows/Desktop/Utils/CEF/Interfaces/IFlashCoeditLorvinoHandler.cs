using System;
using System.ComponentModel.Composition;
using Lorvino.Desktop.ViewModels.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Answers the editor's co-editing calls.
    /// </summary>
    [InheritedExport]
    public interface IFlashCoeditLorvinoHandler : IResourceHandler<ICoreEditorViewModel>, IDisposable
    {
    }
}
