/*
 * Serves media bytes to the embedded browser. It first tries the base loader's downloaded media
 * and then falls back to a local style-logo file looked up by the media's unified URL.
 * SetLorvinoDescriptor has to run with a descriptor whose Lid is valid before the fallback can
 * find anything. It loads the logo mappings for the current UI culture and that Lid, and
 * LoadIfDownloadedMedia reads them later.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorvino.Desktop.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    public class CoreMediaResourceLoader : MediaResourceLoader
    {
        private readonly IFileManager fileManager;
        private readonly ICoreMediaStore mediaStore;
        private readonly ILocalizationManager localizationManager;
        /// <summary>
        /// Unified media URL to local logo file path; stays null until a descriptor with a valid
        /// Lid arrives, and a later null or invalid descriptor leaves the previous mappings in
        /// place.
        /// </summary>
        private IDictionary<string, string> logoMappings;

        public CoreMediaResourceLoader(IMediaManager mediaManager, 
			IFileManager fileManager, 
			ICoreMediaStore mediaStore, 
			ILocalizationManager localizationManager,
			IGeneratedResourceLoader generatedResourceLoader, 
			IConnectionHealthChecker connectionHealthChecker) : base(mediaManager, mediaStore, generatedResourceLoader, connectionHealthChecker)
        {
            this.fileManager = fileManager;
            this.mediaStore = mediaStore;
            this.localizationManager = localizationManager;
        }

        public override void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
            base.SetLorvinoDescriptor(lorvinoDescriptor);
            // The base call runs first regardless, so the base loader sees every descriptor even
            // when no logo lookup is possible.
            if (lorvinoDescriptor != null && lorvinoDescriptor.Lid.IsValid())
            {
                logoMappings = mediaStore.GetStylesLogosMappings(localizationManager.CurrentUICulture, lorvinoDescriptor.Lid);
            }
        }

        public override async Task<byte[]> LoadIfDownloadedMedia(MediaEntity mediaEntity)
        {
            var downloaded = await base.LoadIfDownloadedMedia(mediaEntity);
            // An empty array counts as not downloaded too, so a zero-length result still falls
            // through to the logo lookup.
            if (!downloaded.IsNullOrEmpty())
            {
                return downloaded;
            }

            return LoadIfStyleLogo(mediaEntity);
        }

        /// <summary>
        /// Returns null when no mappings are loaded or the URL has no entry, which the caller
        /// passes on unchanged.
        /// </summary>
        private byte[] LoadIfStyleLogo(MediaEntity mediaEntity)
        {
            string logoPath;
            if (logoMappings != null && logoMappings.TryGetValue(mediaEntity.UnifiedUrl, out logoPath))
            {
                return fileManager.ReadAllBytes(logoPath);
            }

            return null;
        }
    }
}
