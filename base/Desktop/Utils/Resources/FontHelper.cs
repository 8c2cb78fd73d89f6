/*
 * Finds a font file by checking the cached copy first and the installed copy second. It returns
 * the first path that exists, or null when neither does. The two public methods differ only in
 * which pair of locator methods supplies the paths: regular fonts or the Flash user interface
 * fonts.
 */
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Desktop.Utils.Resources
{
    public class FontHelper : IFontHelper
    {
        private readonly ICachedResourceLocator cachedResourceLocator;
        private readonly IInstalledResourceLocator installedResourceLocator;
        private readonly IFileManager fileManager;

        public FontHelper(ICachedResourceLocator cachedResourceLocator, IInstalledResourceLocator installedResourceLocator, IFileManager fileManager)
        {
            this.cachedResourceLocator = cachedResourceLocator;
            this.installedResourceLocator = installedResourceLocator;
            this.fileManager = fileManager;
        }

        public string GetFontFilePath(string fontFileName)
        {
            // Both candidate paths are computed before either is checked, so both locators are
            // called even when the cached file exists.
            return this.FirstExisting(this.cachedResourceLocator.GetFontPath(fontFileName), this.installedResourceLocator.GetFontPath(fontFileName));
        }

        public string GetFlashUiFontFilePath(string fontFileName)
        {
            return this.FirstExisting(this.cachedResourceLocator.GetFlashUiFontPath(fontFileName), this.installedResourceLocator.GetFlashUiFontPath(fontFileName));
        }

        private string FirstExisting(string cachedPath, string installedPath)
        {
            if (this.fileManager.FileExists(cachedPath))
            {
                return cachedPath;
            }

            // Null means neither location has the file, and callers must handle it.
            return this.fileManager.FileExists(installedPath) ? installedPath : null;
        }
    }
}
