/*
 * Answers requests that the CEF browser sends to a fixed set of interop_service URLs, each tied to
 * one handler that returns a response. The base class matches the request URL against the mappings
 * and calls the matching handler with the CefRequest. Dialog handlers queue their work on the UI
 * thread and reply with an empty response at once. The save handler instead parses a binary post
 * body, asks the user for a path, writes the file and reports the result as JSON. Several handlers
 * use the inherited LorvinoDescriptor as the target of the dialog or signal.
 */
using System;
using System.Diagnostics;
using System.Text;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces.IO;
using Lorvino.Desktop.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using JalleRio.Windows.Desktop.Utils.CEF.Wrappers;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    public class FlashInteropServiceHandler : BaseResourceLoaderWithUrlMapping, IFlashInteropServiceHandler
    {
        private readonly ICoreDialogDisplayer dialogDisplayer;
        private readonly IViewManager viewManager;
        private readonly IFileManager fileManager;
        private readonly I18n i18n;
        private readonly IEmbeddedResourceManager embeddedResourceManager;
        private readonly ILorvinoShareFunctionality lorvinoShareFunctionality;

        public FlashInteropServiceHandler(
            ICefRequestResponseFactory cefRequestResponseFactory,
            ICoreDialogDisplayer dialogDisplayer,
            IViewManager viewManager,
            IFileManager fileManager,
            I18n i18n,
            IEmbeddedResourceManager embeddedResourceManager,
            ILorvinoShareFunctionality lorvinoShareFunctionality)
            : base(cefRequestResponseFactory)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.viewManager = viewManager;
            this.fileManager = fileManager;
            this.i18n = i18n;
            this.embeddedResourceManager = embeddedResourceManager;
            this.lorvinoShareFunctionality = lorvinoShareFunctionality;
        }

        /// <summary>
        /// Each entry ties one exact URL to a handler, so the collab share URL and the plain share
        /// URL are separate entries that open the Collaborators and Privacy sections.
        /// </summary>
        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
            {
                new ExactUrlActionMapping("https://interop_service/crossdomain.xml", LoadCrossDomainXml),
                new ExactUrlActionMapping("https://interop_service/simple_share/collab/", ShowShareDialogOnCollab),
                new ExactUrlActionMapping("https://interop_service/simple_share/", ShowShareDialog),
                new ExactUrlActionMapping("https://interop_service/present/", ShowPresentDialog),
                new ExactUrlActionMapping("https://interop_service/file_browse_and_save/", SaveFileWithDialog),
                new ExactUrlActionMapping("https://interop_service/lorvino_reload/", HandleLorvinoReload),
                new ExactUrlActionMapping("https://interop_service/open_url_in_browser/", OpenUrl),
            };
        }

        private CefRequestResponse LoadCrossDomainXml(CefRequest request)
        {
            // The request contents are ignored, and the same embedded XML resource is served every
            // time.
            return embeddedResourceManager.ReadResourceFile("Assets.Editor.flash.crossdomain.dummy.external.xml").ToResponse();
        }

        private CefRequestResponse OpenUrl(CefRequest request)
        {
            // The url comes from a posted form field; a null or non-browsable value skips the
            // launch, but the caller still gets an empty JSON reply.
            string url = GetFormData(request.PostData)["url"];
            if (url != null && IsBrowsableUrl(url))
            {
                try
                {
                    // Shell execute hands the URL to the system's default handler, and any failure
                    // is swallowed so a reply is still returned.
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                catch
                {
                    // inappropriate URI - we do nothing
                }
            }

            return GetEmptyJsonResponse();
        }

        private static bool IsBrowsableUrl(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return false;
            }

            return uri.Scheme == Uri.UriSchemeHttp
                || uri.Scheme == Uri.UriSchemeHttps
                || uri.Scheme == Uri.UriSchemeMailto;
        }

        private CefRequestResponse SaveFileWithDialog(CefRequest request)
        {
            try
            {
                byte[] data = request.PostData.GetPostDataContent();
                // The body holds a 2-byte big-endian name length, the UTF-8 name, a 2-byte
                // big-endian filter length, the UTF-8 filter, and then the file content; for
                // example 00 03 'a' 'b' 'c' 00 01 '*' gives nameSize 3, filterSize 1 (read at
                // index 5-6), filterStart 7 and contentStart 8.
                int nameSize = data[0] << 8 | data[1];
                int filterSize = data[2 + nameSize] << 8 | data[2 + nameSize + 1];

                byte[] name = new byte[nameSize];
                Buffer.BlockCopy(data, 2, name, 0, nameSize);

                int filterStart = 2 + nameSize + 2;
                byte[] filter = new byte[filterSize];

                Buffer.BlockCopy(data, filterStart, filter, 0, filterSize);

                string filename = Encoding.UTF8.GetString(name);
                string filterString = Encoding.UTF8.GetString(filter);

                int contentStart = filterStart + filterSize;
                // The content is whatever follows the filter and can be zero-length.
                byte[] content = new byte[data.Length - contentStart];
                Buffer.BlockCopy(data, contentStart, content, 0, content.Length);

                return SaveFile(filename, filterString, content);
            }
            catch
            {
                // A body too short for the lengths it declares throws while being read, lands
                // here, and returns an empty response without showing a save prompt.
                return GetEmptyResponse();
            }
        }

        private CefRequestResponse SaveFile(string filename, string filter, byte[] data)
        {
            // The filter is translated before the prompt, and the window id built from
            // LorvinoDescriptor.Lid ties the dialog to this Lorvino's window.
            string saveFilter = this.i18n.GetTranslatedFileExtensionFilter(filter);
            string path = viewManager.PromptUserFileSaveSelection(WindowId.CreateLorvinoWindowId(this.LorvinoDescriptor.Lid), saveFilter, filename);
            // A null path means the prompt returned no selection, so the reply reports a cancel
            // and nothing is written.
            if (path == null)
            {
                return "{\"action\": \"cancel\"}".ToResponse();
            }

            bool success = fileManager.WriteFile(path, data);
            // The bool is lowercased to form a JSON literal, for example {"action": "save",
            // "success": true}.
            return string.Format("{{\"action\": \"save\", \"success\": {0}}}", success.ToString().ToLower()).ToResponse();
        }

        private CefRequestResponse ShowShareDialogOnCollab(CefRequest request)
        {
            // The dialog is queued asynchronously, so this response returns without waiting for
            // the dialog to open or close.
            this.ExecuteOnUIThreadAsync(this.ShowCollaboratorsInShareDialog);
            return GetEmptyResponse();
        }

        public void ShowCollaboratorsInShareDialog()
        {
            this.lorvinoShareFunctionality.ShareLorvinoInEditor(this.LorvinoDescriptor, ShareSection.Collaborators);
        }

        private CefRequestResponse ShowShareDialog(CefRequest request)
        {
            this.ExecuteOnUIThreadAsync(this.ShowPrivacyInShareDialog);
            return GetEmptyResponse();
        }

        public void ShowPrivacyInShareDialog()
        {
            this.lorvinoShareFunctionality.ShareLorvinoInEditor(this.LorvinoDescriptor, ShareSection.Privacy);
        }

        private CefRequestResponse ShowPresentDialog(CefRequest request)
        {
            this.ExecuteOnUIThreadAsync(
                () =>
                {
                    dialogDisplayer.ShowPresentDialogInEditor(LorvinoDescriptor, fromShare: false);
                });

            return GetEmptyResponse();
        }

        private CefRequestResponse HandleLorvinoReload(CefRequest request)
        {
            // Without a descriptor there is no state to signal, and the request still gets an
            // empty reply.
            if (LorvinoDescriptor != null)
            {
                // Only raises the reload flag; subscribers on LorvinoReloadNeeded do the reload.
                LorvinoDescriptor.LorvinoState.LorvinoReloadNeeded.OnNext(System.Reactive.Unit.Default);
            }

            return GetEmptyResponse();
        }
    }
}
