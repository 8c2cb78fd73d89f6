// Stand-in for the online service's presentation calls (ILorvinoService), kept in a file in its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;

namespace OnlineService
{
    /// <summary>
    /// The account's online presentations are the list in lorvinos.json in the stand-in's folder (see PresentationRecord).
    /// </summary>
    public class LorvinoService : ILorvinoService
    {
        public const string LorvinosFileName = "lorvinos.json";

        private readonly string root;

        public LorvinoService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<RemoteLorvino> GetRemoteLorvinoAsync(Oid oid)
        {
            return Task.FromResult<RemoteLorvino>(PresentationRecord.Change(this.root, records => PresentationRecord.Find(records, oid)));
        }

        public Task<ServiceRequestResult<List<RemoteLorvinoInFolder>>> GetRemoteLorvinosAsync()
        {
            return Task.FromResult(ServiceResult.Of(PresentationRecord.Change(this.root, records => records.Cast<RemoteLorvinoInFolder>().ToList())));
        }

        public Task<ServiceRequestResult<RemoteLorvinoInFolder>> CreateRemoteLorvinoAsync(string title, string schemaVersion, DesktopPrivacyLevel privacyLevel)
        {
            var record = new PresentationRecord
            {
                Oid = Oid.Create(Guid.NewGuid().ToString("N").Substring(0, 12)),
                Title = title,
                Schema = schemaVersion,
                PrivacyLevel = privacyLevel,
                LastModifiedAt = DateTime.UtcNow
            };
            PresentationRecord.Change(this.root, records => { records.Add(record); return record; });
            return Task.FromResult(ServiceResult.Of<RemoteLorvinoInFolder>(record));
        }

        public Task<bool> RenameRemoteLorvinoAsync(Oid oid, string title)
        {
            return Task.FromResult(Change(oid, record => record.Title = title));
        }

        public Task<bool> MoveToFolderAsync(Oid oid, string fid)
        {
            return Task.FromResult(Change(oid, record => record.Fid = fid));
        }

        public Task<bool> DeleteRemoteLorvinoAsync(Oid oid)
        {
            bool deleted = PresentationRecord.Change(this.root, records => records.Remove(PresentationRecord.Find(records, oid)));
            if (deleted && Directory.Exists(PresentationRecord.FolderOf(this.root, oid)))
            {
                Directory.Delete(PresentationRecord.FolderOf(this.root, oid), true);
            }

            return Task.FromResult(deleted);
        }

        /// <summary>
        /// False when the account has no presentation with the Oid.
        /// </summary>
        private bool Change(Oid oid, Action<PresentationRecord> change)
        {
            return PresentationRecord.Change(this.root, records =>
            {
                var record = PresentationRecord.Find(records, oid);
                if (record != null)
                {
                    change(record);
                }

                return record != null;
            });
        }
    }
}
