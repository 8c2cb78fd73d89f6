/*
 * Reads and writes a language's style files: the style list, CSS files and binary assets. Every
 * read goes through FindStyleFile, which prefers the copy in the cached styles folder for the
 * culture and falls back to the installed one. Every save writes only to the cached folder, so
 * from then on a saved file takes precedence over an installed file of the same name. Reads return
 * null when neither copy exists. The class also copies the installed portable player files for a
 * target into a given folder.
 */
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Desktop.Utils.Resources
{
    /// <summary>
    /// Styles are read from the cached resources first, then from the installed ones; they are
    /// saved to the cached resources.
    /// </summary>
    public class LocalResourceManager : ILocalResourceManager
    {
        /// <summary>
        /// The style list is kept under this name in the same per-language folder as the CSS and
        /// asset files.
        /// </summary>
        private const string StyleListFileName = "styles.json";

        private readonly ICachedResourceLocator cachedResourceLocator;
        private readonly IInstalledResourceLocator installedResourceLocator;
        private readonly IFileManager fileManager;

        public LocalResourceManager(ICachedResourceLocator cachedResourceLocator, IInstalledResourceLocator installedResourceLocator, IFileManager fileManager)
        {
            this.cachedResourceLocator = cachedResourceLocator;
            this.installedResourceLocator = installedResourceLocator;
            this.fileManager = fileManager;
        }

        public string LoadStyleList(CultureInfo culture)
        {
            return this.LoadStyleText(culture, StyleListFileName);
        }

        public Task<bool> SaveStyleListAsync(CultureInfo culture, string styleListJson)
        {
            // Saves never touch the installed resources; the bool result comes from the file
            // manager.
            return this.fileManager.WriteTextFileAsync(this.GetCachedStylePath(culture, StyleListFileName), styleListJson);
        }

        public string LoadStyleCss(CultureInfo culture, string fileName)
        {
            return this.LoadStyleText(culture, fileName);
        }

        public Task<bool> SaveStyleCssAsync(CultureInfo culture, string fileName, string cssContent)
        {
            return this.fileManager.WriteTextFileAsync(this.GetCachedStylePath(culture, fileName), cssContent);
        }

        public bool IsStyleAssetAvailable(CultureInfo culture, string fileName)
        {
            // True when either the cached or the installed copy exists; a cached file is enough,
            // even if nothing is installed.
            return this.FindStyleFile(culture, fileName) != null;
        }

        public byte[] LoadStyleAsset(CultureInfo culture, string fileName)
        {
            var path = this.FindStyleFile(culture, fileName);
            // Returns null, not an exception, when neither copy exists.
            return path == null ? null : this.fileManager.ReadAllBytes(path);
        }

        public Task<bool> SaveStyleAssetAsync(CultureInfo culture, string fileName, byte[] content)
        {
            return this.fileManager.WriteFileAsync(this.GetCachedStylePath(culture, fileName), content);
        }

        public void CopyPortablePlayerFiles(PortableTargetType targetType, string folderPath)
        {
            // The portable player files come only from the installed resources, never from the
            // cached ones.
            this.fileManager.CopyFolderContentWithExceptions(this.installedResourceLocator.GetPortablePlayerFolderPath(targetType), folderPath);
        }

        private string LoadStyleText(CultureInfo culture, string fileName)
        {
            var path = this.FindStyleFile(culture, fileName);
            return path == null ? null : this.fileManager.ReadTextFile(path);
        }

        private string GetCachedStylePath(CultureInfo culture, string fileName)
        {
            return Path.Combine(this.cachedResourceLocator.GetStylesFolderPath(culture), fileName);
        }

        private string FindStyleFile(CultureInfo culture, string fileName)
        {
            // Example: for "main.css" the cached path is tried first, then the installed one; if
            // both are absent the result is null.
            var cachedPath = this.GetCachedStylePath(culture, fileName);
            if (this.fileManager.FileExists(cachedPath))
            {
                return cachedPath;
            }

            var installedPath = Path.Combine(this.installedResourceLocator.GetStylesFolderPath(culture), fileName);
            // The callers pass a null result on as null content or false.
            return this.fileManager.FileExists(installedPath) ? installedPath : null;
        }
    }
}
