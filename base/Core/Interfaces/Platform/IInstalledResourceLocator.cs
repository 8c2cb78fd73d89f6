using System.ComponentModel.Composition;
using System.Globalization;
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Finds the styles and fonts installed with the program.
    /// </summary>
    [InheritedExport]
    public interface IInstalledResourceLocator
    {
        string GetStylesFolderPath(CultureInfo culture);

        string GetFontPath(string fontFileName);

        string GetFlashUiFontPath(string fontFileName);

        /// <summary>
        /// The folder of the files of the portable package's player for the target.
        /// </summary>
        string GetPortablePlayerFolderPath(PortableTargetType targetType);
    }
}
