using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Does the program's start-time work while the splash screen shows.
    /// </summary>
    [InheritedExport]
    public interface IApplicationInitializer
    {
        /// <summary>
        /// Prepares the program and signs in the user stored from an earlier run; true when that user
        /// may go on to the home screen.
        /// </summary>
        Task<bool> InitializeAsync();
    }
}
