using System.ComponentModel.Composition;
using System.Globalization;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Finds the folders where downloaded styles and fonts are kept in the user's storage.
    /// </summary>
    [InheritedExport]
    public interface ICachedResourceLocator
    {
        string GetStylesFolderPath(CultureInfo culture);

        string GetFontPath(string fontFileName);

        string GetFlashUiFontPath(string fontFileName);
    }
}
