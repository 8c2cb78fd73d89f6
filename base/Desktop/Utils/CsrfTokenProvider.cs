using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Services.Interfaces;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Holds the current session's anti-forgery token for this run; a renewed session brings a new one.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CsrfTokenProvider : ICsrfTokenProvider
    {
        public string CsrfToken { get; set; }
    }
}
