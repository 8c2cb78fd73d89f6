/*
 * Keeps a per-culture file that maps unified media URLs to file names inside that culture's styles
 * folder. SaveStylesLogosMappings serializes media entities into the file, and
 * GetStylesLogosMappings reads it back as a dictionary from URL to full local path. Both methods
 * find the file the same way, in the folder that the cached resource locator gives for the
 * culture. A save for one culture is therefore what a later read for that culture sees.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Utils;
using Lorvino.Desktop.Interfaces;
using System.IO;

namespace Lorvino.Desktop.Utils
{
    public class CoreMediaStore : MediaStore, ICoreMediaStore
    {
        private const string LorvinoMediaMappingFileName = "mappings";
        private readonly ISerializationHelper serializationHelper;

        public CoreMediaStore(IFileManager fileManager, ISerializationHelper serializationHelper, ICachedResourceLocator cachedResourceLocator, IUserStoragePathProvider userStoragePathProvider) : base(fileManager, cachedResourceLocator, userStoragePathProvider)
        {
            this.serializationHelper = serializationHelper;
        }

        /// <summary>
        /// The lid parameter is unused here.
        /// </summary>
        public IDictionary<string, string> GetStylesLogosMappings(CultureInfo stylesCulture, Lid lid)
        {
            var stylesMediaFolderPath = this.cachedResourceLocator.GetStylesFolderPath(stylesCulture);
            var mediaMappingPath = Path.Combine(stylesMediaFolderPath, LorvinoMediaMappingFileName);
            var jsonContent = fileManager.ReadTextFile(mediaMappingPath);
            // A file that deserializes to null yields an empty list, so the method then returns an
            // empty dictionary rather than failing.
            var mediaEntities = serializationHelper.Deserialize<List<MediaEntity>>(jsonContent) ?? new List<MediaEntity>();
            var mappings = new Dictionary<string, string>();
            foreach (var mediaEntity in mediaEntities)
            {
                // Null entries are skipped and the first entry for a URL wins. For example, two
                // entries sharing one URL with files a.png and b.png map that URL to the styles
                // folder joined with a.png.
                if (mediaEntity != null && !mappings.ContainsKey(mediaEntity.UnifiedUrl))
                {
                    mappings.Add(mediaEntity.UnifiedUrl, Path.Combine(stylesMediaFolderPath, mediaEntity.FileName));
                }
            }
            return mappings;
        }
        public async Task<Boolean> SaveStylesLogosMappings(IEnumerable<MediaEntity> mediaEntities, CultureInfo culture)
        {
            // Either null argument throws an ArgumentException with no message before anything is
            // written.
            if (mediaEntities == null || culture == null)
            {
                throw new ArgumentException();
            }

            var localizedStylesFolder = this.cachedResourceLocator.GetStylesFolderPath(culture);
            var mediaMappingPath = Path.Combine(localizedStylesFolder, LorvinoMediaMappingFileName);
            var jsonContent = serializationHelper.Serialize(mediaEntities);
            // The returned Boolean is the file manager's write result, passed on unchanged.
            return await fileManager.WriteTextFileAsync(mediaMappingPath, jsonContent);
        }
    }
}
