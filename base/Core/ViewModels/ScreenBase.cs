using Caliburn.Micro;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The framework's screen: Caliburn.Micro's screen with the synchronous close the view models call.
    /// </summary>
    public class ScreenBase : Screen
    {
        public void TryClose(bool? dialogResult = null)
        {
            TryCloseAsync(dialogResult);
        }
    }
}
