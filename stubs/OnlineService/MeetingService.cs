// Stand-in for the online service's co-editing calls (IMeetingService), on the presentations in its folder.
using System;
using System.Net;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace OnlineService
{
    /// <summary>
    /// A presentation's editors meet at collab.lorvino.com; the policy's token is its Oid. A notice of an
    /// upload is counted in its record.
    /// </summary>
    public class MeetingService : IMeetingService
    {
        public const string CollabHostname = "collab.lorvino.com";

        private const string FollowPage = "<!DOCTYPE html>\n<html><head><title>{0}</title></head>\n<body><h1>{0}</h1>\n"
            + "<button onclick=\"enterFullScreen()\">Full screen</button> <button onclick=\"exitFullScreen()\">Leave full screen</button>\n"
            + "<script type=\"text/javascript\" charset=\"utf-8\">\n</script></body></html>\n";

        private readonly string root;

        public MeetingService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<ServiceRequestResult<CollabPolicy>> GetCollabPolicy(Oid oid)
        {
            var record = PresentationRecord.Change(this.root, records => PresentationRecord.Find(records, oid));
            return Task.FromResult(record == null
                ? ServiceResult.Failed<CollabPolicy>(LorvinoXmlService.NotFoundErrorCode)
                : ServiceResult.Of(new CollabPolicy { Hostname = CollabHostname, Token = oid.Value }));
        }

        public Task NotifyOnlineEditorsAboutTheUpload(CollabPolicy collabPolicy)
        {
            PresentationRecord.Change(this.root, records =>
            {
                var record = PresentationRecord.Find(records, Oid.Create(collabPolicy.Token));
                if (record != null)
                {
                    record.UploadNotifications++;
                }

                return record;
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// The page of a presentation of the account, for a link whose path starts with its Oid.
        /// </summary>
        public Task<FollowHtml> DownloadFollowHtml(string url)
        {
            Uri uri;
            string oid = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsolutePath.Trim('/').Split('/')[0] : null;
            var record = PresentationRecord.Change(this.root, records => PresentationRecord.Find(records, Oid.Create(oid)));
            return Task.FromResult(new FollowHtml
            {
                Url = url,
                Content = record == null ? null : string.Format(FollowPage, WebUtility.HtmlEncode(record.Title))
            });
        }
    }
}
