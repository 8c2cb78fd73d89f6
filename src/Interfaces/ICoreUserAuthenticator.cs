/*
 * A disposable authenticator that can also log in with a Facebook access token and a version
 * string.
 */
using JalleRio.Windows.Common.Interfaces;
using System.Threading.Tasks;
using System;

namespace Lorvino.Desktop.Interfaces
{
    public interface ICoreUserAuthenticator : IUserAuthenticator, IDisposable
    {
        Task LoginWithFacebookAccessTokenAsync(string facebookAccessToken, string version);
    }
}
