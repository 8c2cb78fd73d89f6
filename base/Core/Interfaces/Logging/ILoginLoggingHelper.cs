using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Logging.Models.LogFields;

namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// Writes the structured log entries of signing in.
    /// </summary>
    [InheritedExport]
    public interface ILoginLoggingHelper
    {
        void LogLoginButtonPress();

        void LogFacebookLoginButtonPress();

        /// <summary>
        /// A step of a sign-in of the type, with its status.
        /// </summary>
        void LogLoginProcess(AuthTypeLogFieldValues authType, StatusLogFieldValues status);
    }
}
