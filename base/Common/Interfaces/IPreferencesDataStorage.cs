using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Keeps the user's account and preferences between runs.
    /// </summary>
    [InheritedExport]
    public interface IPreferencesDataStorage
    {
        /// <summary>
        /// Reads the account stored by an earlier run; null when none is stored.
        /// </summary>
        UserAccount InitializeUserAccount();
    }
}
