/*
 * Answers font requests with the bytes of font files on this machine, read through the file
 * manager, using two regex mappings with the ui-font pattern listed first. A font requested under
 * the general path that has no local file is first fetched by the font updater and then looked up
 * again. When no path can be found, the request gets a null response.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Serves the editor's fonts from this machine; a presentation font that is missing is downloaded
    /// first.
    /// </summary>
    public class FontResourceLoader : BaseResourceLoaderWithUrlMapping, IFontResourceLoader
    {
        private readonly IFontHelper fontHelper;
        private readonly IFontUpdater fontUpdater;
        private readonly IFileManager fileManager;

        public FontResourceLoader(ICefRequestResponseFactory cefRequestResponseFactory, IFontHelper fontHelper, IFontUpdater fontUpdater, IFileManager fileManager)
            : base(cefRequestResponseFactory)
        {
            this.fontHelper = fontHelper;
            this.fontUpdater = fontUpdater;
            this.fileManager = fileManager;
        }

        /// <summary>
        /// Keep the ui pattern first, because the general pattern also matches a ui URL: for
        /// .../fonts/ui/x.woff it captures "ui" as names[0]. If the general pattern were tried
        /// first, that request would be looked up as a font called "ui".
        /// </summary>
        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
            {
                new RegexUrlTaskMapping(@"^https:\/\/lorvino\.com\/fonts\/ui\/([^\/\?]+)", (request, names) => Task.FromResult(this.ReadFont(this.fontHelper.GetFlashUiFontFilePath(names[0])))),
                new RegexUrlTaskMapping(@"^https:\/\/lorvino\.com\/fonts\/([^\/\?]+)", this.LoadFontAsync)
            };
        }

        private async Task<CefRequestResponse> LoadFontAsync(CefRequest request, string[] names)
        {
            // A null path means the font has no local file. The updater gets every captured name,
            // which here is just the single font name.
            if (this.fontHelper.GetFontFilePath(names[0]) == null)
            {
                await this.fontUpdater.DownloadMissingFontsAsync(names);
            }

            // The path is looked up again because the download may have added the file; if it is
            // still missing, ReadFont returns null.
            return this.ReadFont(this.fontHelper.GetFontFilePath(names[0]));
        }

        private CefRequestResponse ReadFont(string path)
        {
            // A missing path gives a null response and no file is read.
            return path == null ? null : this.fileManager.ReadAllBytes(path).ToResponse();
        }
    }
}
