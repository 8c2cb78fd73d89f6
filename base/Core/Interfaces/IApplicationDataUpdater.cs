using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Brings the program's downloaded data (fonts, styles) up to date.
    /// </summary>
    [InheritedExport]
    public interface IApplicationDataUpdater
    {
        Task UpdateDataAsync();

        /// <summary>
        /// The part that needs a signed-in user.
        /// </summary>
        Task UpdateDataThatRequiresAuthenticationAsync();
    }
}
