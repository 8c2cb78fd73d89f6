/*
 * Extends the editor state machine with two asynchronous steps for a given editor view model:
 * downloading, and uploading co-edit changes made offline.
 */
using JalleRio.Windows.Core.Interfaces.Lorvino;
using Lorvino.Desktop.ViewModels.Interfaces;
using System.Threading.Tasks;

namespace Lorvino.Desktop.Interfaces
{
    public interface ICoreEditorStateMachine : IEditorStateMachine
    {
        Task StartDownloading(ICoreEditorViewModel editorViewModel);

        Task StartUploadingCoeditOfflineChanges(ICoreEditorViewModel editorViewModel);
    }
}
