using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// A screen that a conductor view model shows as one of its pages.
    /// </summary>
    public abstract class ConductorItemBase : ScreenBase, IConductorItemViewModel
    {
    }
}
