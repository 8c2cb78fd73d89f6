using System;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels.Interfaces
{
    /// <summary>
    /// Login page that also logs in with Facebook; it is disposable, so the owner must dispose it.
    /// </summary>
    public interface ICoreLoginViewModel : ILoginViewModel, IDisposable
    {
        /// <summary>
        /// Opens the Facebook login dialog, or shows the offline failure when there is no connection.
        /// </summary>
        void LoginWithFacebook();
    }
}
