using System.ComponentModel.Composition;
using System.Globalization;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Reads the styles of a language from the downloaded copies, else from the installed ones, and
    /// saves downloaded styles.
    /// </summary>
    [InheritedExport]
    public interface ILocalResourceManager
    {
        /// <summary>
        /// The style list as JSON; null when there is none.
        /// </summary>
        string LoadStyleList(CultureInfo culture);

        Task<bool> SaveStyleListAsync(CultureInfo culture, string styleListJson);

        /// <summary>
        /// Null when the file is not there.
        /// </summary>
        string LoadStyleCss(CultureInfo culture, string fileName);

        Task<bool> SaveStyleCssAsync(CultureInfo culture, string fileName, string cssContent);

        bool IsStyleAssetAvailable(CultureInfo culture, string fileName);

        /// <summary>
        /// Null when the file is not there.
        /// </summary>
        byte[] LoadStyleAsset(CultureInfo culture, string fileName);

        Task<bool> SaveStyleAssetAsync(CultureInfo culture, string fileName, byte[] content);

        /// <summary>
        /// Copies the files of the portable package's player, installed with the program, into the folder.
        /// </summary>
        void CopyPortablePlayerFiles(PortableTargetType targetType, string folderPath);
    }
}
