/*
 * A MEF-exported Caliburn screen and conductor item for joining a presentation. It has a flag for
 * showing the additional links.
 */
using Caliburn.Micro;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.ViewModels.Interfaces
{
    [InheritedExport]
    public interface IJoinPresentationViewModel : 
        IScreen,
        IConductorItemViewModel
    {
        bool IsDisplayingAdditionalLinks { get; set; }
    }
}
