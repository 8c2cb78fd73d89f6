namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// A page that a conductor view model shows one at a time.
    /// </summary>
    public interface IConductorItemViewModel
    {
    }
}
