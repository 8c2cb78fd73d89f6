using System;
using System.Globalization;
using System.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Desktop.Utils.Resources
{
    /// <summary>
    /// The layout of a resources folder: styles per language, fonts and the editor's own fonts. By
    /// default the folder is "Resources" in the program's folder.
    /// </summary>
    public abstract class ResourceLocatorBase
    {
        protected readonly IUserStoragePathProvider userStoragePathProvider;

        protected ResourceLocatorBase(IUserStoragePathProvider userStoragePathProvider)
        {
            this.userStoragePathProvider = userStoragePathProvider;
        }

        /// <summary>
        /// One folder per language, named by its two-letter code as the style service's "lang" is.
        /// </summary>
        public string GetStylesFolderPath(CultureInfo culture)
        {
            return Path.Combine(GetStylesFolderPath(), culture.TwoLetterISOLanguageName);
        }

        public string GetFontPath(string fontFileName)
        {
            return Path.Combine(GetBaseResourcesFolderPath(), "Fonts", fontFileName);
        }

        public string GetFlashUiFontPath(string fontFileName)
        {
            return Path.Combine(GetFlashUiFontsFolderPath(), fontFileName);
        }

        public string GetPortablePlayerFolderPath(PortableTargetType targetType)
        {
            return Path.Combine(GetBaseResourcesFolderPath(), "Portable", targetType.ToString());
        }

        protected virtual string GetBaseResourcesFolderPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
        }

        protected virtual string GetStylesFolderPath()
        {
            return Path.Combine(GetBaseResourcesFolderPath(), "Styles");
        }

        protected virtual string GetFlashUiFontsFolderPath()
        {
            return Path.Combine(GetBaseResourcesFolderPath(), "ui-fonts");
        }
    }
}
