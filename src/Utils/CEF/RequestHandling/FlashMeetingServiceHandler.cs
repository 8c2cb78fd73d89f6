/*
 * Serves the embedded browser's meeting and collaboration requests from inside the app rather than
 * sending them to the network. The base class receives an ordered list of URL mappings, each
 * pairing a match rule with a handler that builds a CefRequestResponse. A successful collab policy
 * fetch records the returned host as http and https base addresses in a shared set, and
 * IsUrlValidForOnlineOperation checks that set, so the check can only succeed after a successful
 * policy call. Asset-added and save-needed requests are signals from the page: they start a
 * background download or raise a save flag, and each answers with an empty response.
 */
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Utils;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    public class FlashMeetingServiceHandler : BaseResourceLoaderWithUrlMapping, IFlashMeetingServiceHandler
    {
        /// <summary>
        /// Base addresses taken from collab policy results and compared case-insensitively. The set
        /// is empty until GetCollabPolicyTokenAsync succeeds, and entries are only ever added.
        /// </summary>
        private readonly HashSet<String> meetingServiceHostNames;
        private readonly IMeetingService meetingService;
        private readonly ISerializationHelper serializationHelper;
        private readonly IBinaryDownloaderService binaryDownloaderService;
        private readonly IMediaManager mediaManager;
        private readonly ILorvinoXmlService lorvinoXmlService;
        private readonly IShareService shareService;

        public FlashMeetingServiceHandler(ICefRequestResponseFactory cefRequestResponseFactory,
            IMeetingService meetingService,
            ISerializationHelper serializationHelper,
            IBinaryDownloaderService binaryDownloaderService,
            IMediaManager mediaManager,
            ILorvinoXmlService lorvinoXmlService,
            IShareService shareService)
            : base(cefRequestResponseFactory)
        {
            this.meetingService = meetingService;
            this.serializationHelper = serializationHelper;
            this.binaryDownloaderService = binaryDownloaderService;
            this.mediaManager = mediaManager;
            this.lorvinoXmlService = lorvinoXmlService;
            this.shareService = shareService;
            this.meetingServiceHostNames = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
        }

        public override Boolean IsUrlValidForOnlineOperation(String url)
        {
            return this.meetingServiceHostNames.Contains(url);
        }

        /// <summary>
        /// The array order is the order handed to the base class. The three asset rules share
        /// GetMeetingAssetAsync, which passes each image through the binary downloader.
        /// </summary>
        protected override UrlMappingBase[] CreateOrderedUrlMappings()
        {
            return new UrlMappingBase[]
                   {
                       new ExactUrlTaskMapping("https://meetingservice.lorvino.com/api/meeting/collab-policy/", this.GetCollabPolicyTokenAsync),
                       new PartialUrlTaskMapping("://lorvino.com/assets/meeting/img/", this.GetMeetingAssetAsync),
                       new StartsWithUrlTaskMapping("https://graph.facebook.com/", this.GetMeetingAssetAsync),
                       new StartsWithUrlTaskMapping("https://media.licdn.com/", this.GetMeetingAssetAsync),
                       new StartsWithUrlActionMapping("https://interop_service/collab_asset_added/", this.DownloadAsset),
                       new StartsWithUrlActionMapping("https://interop_service/collab_save_needed/", this.CollabSaveNeeded),
                       new PartialUrlTaskMapping("://lorvino.com/lorvino/backend/action/collab/", this.GetFollowUrlAsync),
                       new RegexUrlTaskMapping(AppGeneratedRequestUrls.PresentationServiceVersionUrlRegex, this.GetLorvinoVersionAsync),
                   };
        }

        /// <summary>
        /// Handles the version-URL regex match. The captured groups are ignored, and only the
        /// descriptor's Oid is sent to the XML service.
        /// </summary>
        private async Task<CefRequestResponse> GetLorvinoVersionAsync(CefRequest request, String[] matchedGroups)
        {
            var result = await this.lorvinoXmlService.GetOnlineLorvinoXmlVersionAsync(LorvinoDescriptor.Oid);
            return result.ContentAsString.ToResponse();
        }

        private async Task<CefRequestResponse> GetCollabPolicyTokenAsync(CefRequest request)
        {
            var result = await this.meetingService.GetCollabPolicy(LorvinoDescriptor.Oid);

            // Hosts are recorded only for a valid result, but the raw content string goes back to
            // the page either way.
            if (result.IsValidResult())
            {
                this.meetingServiceHostNames.Add("https://" + result.Content.Hostname + "/");
                this.meetingServiceHostNames.Add("http://" + result.Content.Hostname + "/");
            }

            return result.ContentAsString.ToResponse();
        }

        private async Task<CefRequestResponse> GetMeetingAssetAsync(CefRequest request)
        {
            var assetBytes = await this.binaryDownloaderService.DownloadBytesAsync(request.Url);
            return assetBytes.ToResponse();
        }

        private CefRequestResponse DownloadAsset(CefRequest request)
        {
            // The POST body carries the media URL as UTF-8 text.
            var mediaUrl = System.Text.Encoding.UTF8.GetString(request.PostData.GetPostDataContent());
            var media = this.mediaManager.CreateMediaEntity(mediaUrl);

            // When the entity is null nothing is downloaded, but the page still receives the empty
            // response.
            if (media != null)
            {
                // Forget starts the download without awaiting it, so the reply does not wait for
                // the download to finish.
                this.mediaManager.DownloadMediaIfNotExistingAsync(this.LorvinoDescriptor.Lid, media).Forget();
            }

            return this.GetEmptyResponse();
        }

        private CefRequestResponse CollabSaveNeeded(CefRequest request)
        {
            // Only raises the flag on the shared state. Acting on it is left to whatever reads
            // SaveNeededByCollabCommand.
            this.LorvinoDescriptor.LorvinoState.SaveNeededByCollabCommand = true;
            return this.GetEmptyResponse();
        }

        private async Task<CefRequestResponse> GetFollowUrlAsync(CefRequest request)
        {
            var result = await this.shareService.GetFollowUrlAsync(this.LorvinoDescriptor.Oid);

            return result.ToResponse();
        }
    }
}
