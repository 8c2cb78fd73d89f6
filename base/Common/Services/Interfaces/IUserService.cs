using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Services.Fluent;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// The online service's sign-in calls. A null result means the server gave no answer.
    /// </summary>
    [InheritedExport]
    public interface IUserService
    {
        /// <summary>
        /// Opens a session for the e-mail address and password; version is the program's version.
        /// </summary>
        Task<LoginResult> LoginAsync(string email, string password, string version);

        /// <summary>
        /// Opens a session for the account the Facebook access token is tied to.
        /// </summary>
        Task<LoginResult> LoginWithFacebookAsync(string facebookAccessToken, string version);

        /// <summary>
        /// Renews the session of the token, with the account as the server knows it now.
        /// </summary>
        Task<LoginResult> RefreshSessionAsync(string sessionToken);

        /// <summary>
        /// Ends the session of the token on the server.
        /// </summary>
        Task LogoutAsync(string sessionToken);
    }
}
