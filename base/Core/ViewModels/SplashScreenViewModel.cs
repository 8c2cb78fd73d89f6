using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The window shown while the program starts; its view hosts the dialogs shown over it.
    /// </summary>
    public abstract class SplashScreenViewModel : ScreenBase, ISplashScreenViewModel
    {
        protected SplashScreenViewModel(IDialogStackViewModel dialogStackViewModel, IDialogDisplayer dialogDisplayer)
        {
            this.DialogStack = dialogStackViewModel;
            this.DialogDisplayer = dialogDisplayer;
        }

        /// <summary>
        /// The dialogs shown over the splash screen.
        /// </summary>
        public IDialogStackViewModel DialogStack { get; }

        protected IDialogDisplayer DialogDisplayer { get; }
    }
}
