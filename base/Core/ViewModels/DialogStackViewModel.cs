using Caliburn.Micro;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The dialogs shown inside a window, one over the other.
    /// </summary>
    public class DialogStackViewModel : Screen, IDialogStackViewModel
    {
    }
}
