using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Holds the anti-forgery token of the current session, which the service calls send along.
    /// </summary>
    [InheritedExport]
    public interface ICsrfTokenProvider
    {
        /// <summary>
        /// The token of the current session; null while there is no session.
        /// </summary>
        string CsrfToken { get; set; }
    }
}
