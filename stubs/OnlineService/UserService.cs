// Stand-in for the online service's sign-in calls (IUserService), answering from the accounts in its folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Services.Fluent;

namespace OnlineService
{
    /// <summary>
    /// Checks the credentials against accounts.json and keeps the open sessions in sessions.json (token to
    /// e-mail address), both in the stand-in's folder. A failure carries the server's error code:
    /// "invalid_credentials", "1001" for a Facebook token tied to no account, "invalid_session". While
    /// HealthCheckService finds the "offline" file, it answers as an unreachable server: no result, nothing changed.
    /// </summary>
    public class UserService : IUserService
    {
        public const string AccountsFileName = "accounts.json";
        public const string SessionsFileName = "sessions.json";
        public const string InvalidCredentialsErrorCode = "invalid_credentials";
        public const string FacebookUserNotAssociatedErrorCode = "1001";
        public const string InvalidSessionErrorCode = "invalid_session";

        private readonly string root;
        private readonly HealthCheckService healthCheckService;

        public UserService()
        {
            this.root = OnlineServiceFolder.Root;
            this.healthCheckService = new HealthCheckService();
        }

        public Task<LoginResult> LoginAsync(string email, string password, string version)
        {
            if (!this.healthCheckService.PingAsync().Result)
            {
                return Task.FromResult<LoginResult>(null);
            }

            var account = ReadAccounts().FirstOrDefault(candidate =>
                string.Equals(candidate.Email, email, StringComparison.OrdinalIgnoreCase) && candidate.Password == password);

            return Task.FromResult(account == null ? LoginResult.Failed(InvalidCredentialsErrorCode) : OpenSession(account));
        }

        public Task<LoginResult> LoginWithFacebookAsync(string facebookAccessToken, string version)
        {
            if (!this.healthCheckService.PingAsync().Result)
            {
                return Task.FromResult<LoginResult>(null);
            }

            var account = ReadAccounts().FirstOrDefault(candidate =>
                !string.IsNullOrEmpty(facebookAccessToken) && candidate.FacebookTokens != null && candidate.FacebookTokens.Contains(facebookAccessToken));

            return Task.FromResult(account == null ? LoginResult.Failed(FacebookUserNotAssociatedErrorCode) : OpenSession(account));
        }

        /// <summary>
        /// The session goes on with a new anti-forgery token and the account as accounts.json has it now.
        /// </summary>
        public Task<LoginResult> RefreshSessionAsync(string sessionToken)
        {
            if (!this.healthCheckService.PingAsync().Result)
            {
                return Task.FromResult<LoginResult>(null);
            }

            var sessions = ReadSessions();
            string email;
            AccountRecord account = null;
            if (sessionToken != null && sessions.TryGetValue(sessionToken, out email))
            {
                account = ReadAccounts().FirstOrDefault(candidate => string.Equals(candidate.Email, email, StringComparison.OrdinalIgnoreCase));
            }

            if (account == null)
            {
                return Task.FromResult(LoginResult.Failed(InvalidSessionErrorCode));
            }

            return Task.FromResult(LoginResult.Succeeded(CreateSessionData(account, sessionToken)));
        }

        public Task LogoutAsync(string sessionToken)
        {
            var sessions = ReadSessions();
            if (this.healthCheckService.PingAsync().Result && sessionToken != null && sessions.Remove(sessionToken))
            {
                OnlineServiceFolder.Write(this.root, SessionsFileName, sessions);
            }

            return Task.CompletedTask;
        }

        private LoginResult OpenSession(AccountRecord account)
        {
            string sessionToken = Guid.NewGuid().ToString("N");
            var sessions = ReadSessions();
            sessions[sessionToken] = account.Email;
            OnlineServiceFolder.Write(this.root, SessionsFileName, sessions);

            return LoginResult.Succeeded(CreateSessionData(account, sessionToken));
        }

        private static LoggedInSessionData CreateSessionData(AccountRecord account, string sessionToken)
        {
            var core = Licenses.ExpiredCoreLicense();
            var userAccount = new UserAccount
            {
                UserId = UserId.Create(account.UserId),
                UserName = account.Email,
                FirstName = account.FirstName,
                LastName = account.LastName,
                CoreLicenseName = "Lorvino Classic",
                Core = core,
                Pitch = account.HasOtherAppLicense ? Licenses.OtherAppLicense() : null,
                EffectiveLicenseInformation = core
            };

            return new LoggedInSessionData
            {
                UserAccount = userAccount,
                SessionToken = sessionToken,
                CsrfToken = Guid.NewGuid().ToString("N")
            };
        }

        private List<AccountRecord> ReadAccounts()
        {
            return OnlineServiceFolder.Read<List<AccountRecord>>(this.root, AccountsFileName);
        }

        private Dictionary<string, string> ReadSessions()
        {
            return OnlineServiceFolder.Read<Dictionary<string, string>>(this.root, SessionsFileName);
        }
    }
}
