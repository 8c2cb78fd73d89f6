using System.Threading;
using System.Threading.Tasks;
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

        /// <summary>
        /// Called when the screen is deactivated; close tells that it is also being closed.
        /// </summary>
        protected virtual void OnDeactivate(bool close)
        {
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            OnDeactivate(close);

            await base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}
