/*
 * A MEF-exported present dialog view model that returns a PresentDialogResult. It is initialized
 * asynchronously with the descriptor, the hosting window choice, and whether the dialog was opened
 * from sharing.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Dialog;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels.Interfaces
{
    [InheritedExport]
    public interface IPresentDialogViewModel : IDialogViewModelBaseWithResult<PresentDialogResult>
    {
        Task InitializePresentDialog(LorvinoDescriptor lorvinoDescriptor, bool showInEditorWindow, bool fromShare);
    }
}
