using Caliburn.Micro;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// A view model shown in a window of its own.
    /// </summary>
    public interface IChildViewModel : IScreen
    {
        /// <summary>
        /// Names the window the view model is shown in.
        /// </summary>
        WindowId WindowId { get; }
    }
}
