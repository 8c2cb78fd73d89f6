using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Gives the folders where the signed-in user's data is kept.
    /// </summary>
    [InheritedExport]
    public interface IUserStoragePathProvider
    {
        /// <summary>
        /// The folder all of the program's data on this machine is kept under.
        /// </summary>
        string LorvinoStorageRoot { get; }
    }
}
