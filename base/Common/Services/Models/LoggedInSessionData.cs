namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A session the server opened: the signed-in account with its licences, and the session's tokens.
    /// </summary>
    public class LoggedInSessionData
    {
        public UserAccount UserAccount { get; set; }

        /// <summary>
        /// Identifies the session in later calls; the session is renewed with it.
        /// </summary>
        public string SessionToken { get; set; }

        public string CsrfToken { get; set; }
    }
}
