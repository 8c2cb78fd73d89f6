using JalleRio.Windows.Common.Logging.Models.LogFields;

namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// The end of one sign-in, as the authenticator reports it to the sign-in page.
    /// </summary>
    public class AuthenticationResult
    {
        public AuthenticationResult(AuthenticationEvent authenticationEvent, AuthTypeLogFieldValues authType)
        {
            AuthenticationEvent = authenticationEvent;
            AuthType = authType;
        }

        public AuthenticationEvent AuthenticationEvent { get; }

        /// <summary>
        /// How the user signed in.
        /// </summary>
        public AuthTypeLogFieldValues AuthType { get; }

        /// <summary>
        /// The message the sign-in page shows for this failure; null when the page's own message fits.
        /// </summary>
        public string UserFriendlyErrorMessage { get; set; }
    }
}
