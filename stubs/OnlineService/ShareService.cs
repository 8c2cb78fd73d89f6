// Stand-in for the online service's sharing calls (IShareService), on the presentations in its folder.
using System;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;

namespace OnlineService
{
    public class ShareService : IShareService
    {
        private readonly string root;

        public ShareService()
            : this(OnlineServiceFolder.Root)
        {
        }

        public ShareService(string root)
        {
            this.root = root ?? throw new ArgumentNullException(nameof(root));
        }

        /// <summary>
        /// Null when the account has no presentation with the Oid.
        /// </summary>
        public Task<string> GetFollowUrlAsync(Oid oid)
        {
            var record = PresentationRecord.Change(this.root, records => PresentationRecord.Find(records, oid));
            return Task.FromResult(record == null ? null : "https://lorvino.com/" + oid.Value + "/follow/");
        }
    }
}
