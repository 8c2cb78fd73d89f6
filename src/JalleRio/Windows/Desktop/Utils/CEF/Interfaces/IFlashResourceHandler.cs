/*
 * A MEF-exported, disposable CEF resource handler for the flash editor. It is bound to an editor
 * view model and given a process id, which is write-only.
 */
using System;
using Lorvino.Desktop.ViewModels.Interfaces;
using Xilium.CefGlue;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    [InheritedExport]
    public interface IFlashResourceHandler : 
        ICefResourceHandler,
        IDisposable
    {
        void SetEditorViewModel(ICoreEditorViewModel editorViewModel);

        string ProcessId { set; }
    }
}
