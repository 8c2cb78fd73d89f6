/*
 * Splash screen view model for the Core app that adds nothing to the shared splash screen and
 * passes its dialog dependencies to the base.
 */
using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels
{
    /// <summary>
    /// Shared creation policy gives one splash screen instance per container.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreSplashScreenViewModel : SplashScreenViewModel
    {
        public CoreSplashScreenViewModel(IDialogStackViewModel dialogStackViewModel, IDialogDisplayer dialogDisplayer) 
            : base(dialogStackViewModel, dialogDisplayer)
        {
        }
    }
}
