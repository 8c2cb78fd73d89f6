using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The editor of one presentation, hosted in the browser engine.
    /// </summary>
    public interface ICefEditorViewModel : IScreen
    {
    }
}
