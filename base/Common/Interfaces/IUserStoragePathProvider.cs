using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Models;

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

        /// <summary>
        /// The folder that holds one folder per presentation of the signed-in user.
        /// </summary>
        string GetLorvinosRootPath();

        /// <summary>
        /// The folder of one presentation of the signed-in user: its content, descriptor and media.
        /// </summary>
        string GetLorvinoFilesRootPath(Lid lid);

        /// <summary>
        /// The signed-in user's cache folder (thumbnails, downloads).
        /// </summary>
        string GetCachePath();

        /// <summary>
        /// The signed-in user's copies of the personal library's files.
        /// </summary>
        string GetPersonalLibraryCacheFolder();

        /// <summary>
        /// A new empty folder in the signed-in user's cache, deleted when disposed.
        /// </summary>
        ITemporaryDirectory GetTemporaryDirectory();
    }
}
