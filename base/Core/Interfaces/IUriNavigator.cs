using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Opens the product's web pages in the user's browser.
    /// </summary>
    [InheritedExport]
    public interface IUriNavigator
    {
        /// <summary>
        /// Opens the other app's dashboard; false when it could not be opened.
        /// </summary>
        bool TryNavigateToPitchDashboard();
    }
}
