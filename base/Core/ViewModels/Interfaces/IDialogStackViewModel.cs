using System.ComponentModel.Composition;
using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The dialogs shown inside a window, one over the other; the window's view hosts it.
    /// </summary>
    [InheritedExport]
    public interface IDialogStackViewModel : IScreen
    {
    }
}
