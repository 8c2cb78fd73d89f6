using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Signs the user in and out.
    /// </summary>
    [InheritedExport]
    public interface IUserAuthenticator
    {
        /// <summary>
        /// True when the signed-in account's licence lets it run this program.
        /// </summary>
        bool IsUserAllowedToRunDesktop { get; }

        /// <summary>
        /// True while the user stored from an earlier run is being signed in at start.
        /// </summary>
        bool IsStartupAuthentication { get; }

        /// <summary>
        /// True when a user has signed in, false when the user has signed out.
        /// </summary>
        IObservable<bool> LoginStateChanged { get; }

        /// <summary>
        /// The account each time its licences have been read from the server.
        /// </summary>
        IObservable<UserAccount> LicenseUpdated { get; }

        LicenseData GetLicenseData(LicenseInformation licenseInformation);

        /// <summary>
        /// Signs in the user stored from an earlier run; true when that user is signed in and may run
        /// the program.
        /// </summary>
        Task<bool> AuthenticateAtStartupAsync(UserAccount storedUserAccount);

        /// <summary>
        /// How each sign-in ended; failures are reported here rather than thrown.
        /// </summary>
        IObservable<AuthenticationResult> AuthenticationResults { get; }

        /// <summary>
        /// Signs in with the e-mail address and password; the end comes through AuthenticationResults.
        /// </summary>
        Task LoginAsync(string email, string password);

        /// <summary>
        /// Ends the session and forgets the stored account.
        /// </summary>
        Task LogoutAsync();
    }
}
