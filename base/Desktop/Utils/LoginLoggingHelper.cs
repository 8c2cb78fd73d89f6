/*
 * Logs sign-in activity as structured entries. Each button press is a Click action on no object,
 * carrying the button's name. Each finished sign-in is a Completed action carrying the process
 * name, the kind of authentication and a status, and the status sets the entry's level.
 */
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Core.Interfaces.Logging;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Writes the sign-in's structured log entries: the buttons pressed, and each step of a sign-in with its
    /// status.
    /// </summary>
    public class LoginLoggingHelper : ILoginLoggingHelper
    {
        private readonly IStructuredLogging structuredLogging;

        public LoginLoggingHelper(IStructuredLogging structuredLogging)
        {
            this.structuredLogging = structuredLogging;
        }

        public void LogLoginButtonPress()
        {
            LogButtonPress("login");
        }

        public void LogFacebookLoginButtonPress()
        {
            LogButtonPress("login_with_facebook");
        }

        public void LogLoginProcess(AuthTypeLogFieldValues authType, StatusLogFieldValues status)
        {
            // A Fail status writes at error level; any other status writes at info.
            this.structuredLogging.Create(ActionLogFieldValues.Completed, ObjectLogFieldValues.None, TriggerLogFieldValues.User)
                                  .WithField("process", "login")
                                  .WithField("auth_type", authType)
                                  .LogWithStatus(status);
        }

        /// <summary>
        /// Both buttons share this path and differ only in the button field, "login" or
        /// "login_with_facebook".
        /// </summary>
        private void LogButtonPress(string button)
        {
            this.structuredLogging.Create(ActionLogFieldValues.Click, ObjectLogFieldValues.None, TriggerLogFieldValues.ButtonClick)
                                  .WithField("button", button)
                                  .Log();
        }
    }
}
