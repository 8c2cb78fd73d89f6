using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Services.Fluent
{
    /// <summary>
    /// The server's answer to a sign-in call: the session, or the error code of the failure.
    /// </summary>
    public class LoginResult
    {
        public bool Success { get; set; }

        /// <summary>
        /// The server's code of the failure; null on success.
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// The session opened; set only on success.
        /// </summary>
        public LoggedInSessionData ValidLoggedInSessionData { get; set; }

        public static LoginResult Succeeded(LoggedInSessionData loggedInSessionData)
        {
            return new LoginResult { Success = true, ValidLoggedInSessionData = loggedInSessionData };
        }

        public static LoginResult Failed(string errorCode)
        {
            return new LoginResult { Success = false, ErrorCode = errorCode };
        }
    }
}
