using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// A view model shown in a window of its own.
    /// </summary>
    public interface IChildViewModel : IScreen
    {
    }
}
