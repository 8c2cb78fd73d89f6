// Stand-in for the online service's sharing calls (IShareService), on the presentations in its folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Common.Utils;

namespace OnlineService
{
    /// <summary>
    /// A presentation's collaborators are kept in presentations/&lt;oid&gt;/collaborators.json, its privacy in
    /// its record; the signed-in account (the last session) owns what it first asks about.
    /// </summary>
    public class ShareService : IShareService
    {
        public const string CollaboratorsFileName = "collaborators.json";

        private readonly string root;

        public ShareService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        /// <summary>
        /// "OK &lt;url&gt;"; null when the account has no presentation with the Oid.
        /// </summary>
        public Task<string> GetFollowUrlAsync(Oid oid)
        {
            var record = PresentationRecord.Change(this.root, records => PresentationRecord.Find(records, oid));
            return Task.FromResult(record == null ? null : "OK https://lorvino.com/" + oid.Value + "/follow/");
        }

        public Task<SharingInformation> GetSharingInformationAsync(Oid oid)
        {
            var record = PresentationRecord.Change(this.root, records => PresentationRecord.Find(records, oid));
            var collaborators = ChangeCollaborators(oid, list => list);
            if (record == null || collaborators == null)
            {
                return Task.FromResult<SharingInformation>(null);
            }

            string me = CurrentAccount()?.UserId;
            bool isOwner = collaborators.Any(c => c.IsOwner && c.UserId == me);
            bool isEditor = collaborators.Any(c => c.IsEditor && c.UserId == me);
            return Task.FromResult(new SharingInformation
            {
                Editors = collaborators.Where(c => c.IsEditor || c.IsOwner).Select(c => c.ToCollaborator()).ToArray(),
                Viewers = collaborators.Where(c => !c.IsEditor && !c.IsOwner).Select(c => c.ToCollaborator()).ToArray(),
                IsOwner = isOwner,
                CanInviteForEdit = isOwner || isEditor,
                CanRemoveCollaborator = isOwner,
                Privacy = record.PrivacyLevel.ToPezPrivacyLevelString(),
                Copyright = record.PrivacyLevel == DesktopPrivacyLevel.PublicReusable
            });
        }

        public Task<bool> SetPrivacyAsync(Oid oid, OnlinePrivacyLevels privacy, bool copyright)
        {
            return Task.FromResult(PresentationRecord.Change(this.root, records =>
            {
                var record = PresentationRecord.Find(records, oid);
                if (record != null)
                {
                    record.PrivacyLevel = privacy.ToDesktopPrivacyLevel(copyright);
                }

                return record != null;
            }));
        }

        /// <summary>
        /// The answer gives an address without an account the invalid id: the program takes a valid one for an account's.
        /// </summary>
        public Task<SetSharePermissionResult> SetCollaboratorPermissionsAsync(Oid oid, string email, LorvinoSharePermissions permissions, bool isNew)
        {
            var account = Accounts().Find(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
            var changed = ChangeCollaborators(oid, list =>
            {
                var collaborator = list.Find(c => string.Equals(c.Email, email, StringComparison.OrdinalIgnoreCase));
                if (collaborator == null && !isNew || collaborator != null && isNew)
                {
                    return null;
                }

                if (collaborator == null)
                {
                    collaborator = new Collaborator { Email = email, UserId = account?.UserId, Name = account == null ? null : (account.FirstName + " " + account.LastName).Trim() };
                    list.Add(collaborator);
                }

                collaborator.IsEditor = permissions.CanEdit;
                return collaborator;
            });

            return Task.FromResult(new SetSharePermissionResult
            {
                Collaborator = changed == null ? null : new SetSharePermissionResult.LorvinoCollaborator
                {
                    Id = string.IsNullOrEmpty(changed.UserId) ? UserId.Invalid : changed.Id(),
                    Name = changed.Name
                }
            });
        }

        public Task<bool> RemoveCollaboratorAsync(Oid oid, UserId userId)
        {
            return Task.FromResult(ChangeCollaborators(oid, list => list.RemoveAll(c => !c.IsOwner && c.Id() == userId) > 0));
        }

        /// <summary>
        /// The other accounts the stand-in knows.
        /// </summary>
        public Task<LorvinoUserContactList> GetLorvinoUserContactListAsync(bool includeGroups, bool includePending)
        {
            string me = CurrentAccount()?.UserId;
            return Task.FromResult(new LorvinoUserContactList
            {
                Contacts = Accounts().Where(a => a.UserId != me)
                    .Select(a => new LorvinoContact { Id = UserId.Create(a.UserId), Email = a.Email, Name = (a.FirstName + " " + a.LastName).Trim() }).ToList()
            });
        }

        /// <summary>
        /// Runs the change on the presentation's collaborators and stores them; a presentation without any gets the
        /// signed-in account as owner. Default when the presentation is unknown.
        /// </summary>
        private T ChangeCollaborators<T>(Oid oid, Func<List<Collaborator>, T> change)
        {
            if (PresentationRecord.Change(this.root, records => PresentationRecord.Find(records, oid)) == null)
            {
                return default(T);
            }

            string folder = PresentationRecord.FolderOf(this.root, oid);
            var list = OnlineServiceFolder.Read<List<Collaborator>>(folder, CollaboratorsFileName);
            var me = CurrentAccount();
            if (list.Count == 0 && me != null)
            {
                list.Add(new Collaborator { UserId = me.UserId, Email = me.Email, Name = (me.FirstName + " " + me.LastName).Trim(), IsOwner = true, IsEditor = true });
            }

            T result = change(list);
            OnlineServiceFolder.Write(folder, CollaboratorsFileName, list);
            return result;
        }

        private List<AccountRecord> Accounts()
        {
            return OnlineServiceFolder.Read<List<AccountRecord>>(this.root, UserService.AccountsFileName);
        }

        private AccountRecord CurrentAccount()
        {
            string email = OnlineServiceFolder.Read<Dictionary<string, string>>(this.root, UserService.SessionsFileName).Values.LastOrDefault();
            return Accounts().Find(a => a.Email == email);
        }

        /// <summary>
        /// A collaborator as the stand-in keeps it; UserId is null for an address without an account.
        /// </summary>
        public class Collaborator
        {
            public string UserId { get; set; }

            public string Email { get; set; }

            public string Name { get; set; }

            public bool IsOwner { get; set; }

            public bool IsEditor { get; set; }

            /// <summary>
            /// The account's id; an address without an account has the id of its invitation, "invitation-" and the
            /// address, so that each invitee is told apart.
            /// </summary>
            public UserId Id()
            {
                return JalleRio.Windows.Common.Models.UserId.Create(string.IsNullOrEmpty(UserId) ? "invitation-" + Email : UserId);
            }

            public SharingInformation.LorvinoCollaborator ToCollaborator()
            {
                return new SharingInformation.LorvinoCollaborator { Id = Id(), Email = Email, Name = Name, IsOwner = IsOwner, IsEditor = IsEditor };
            }
        }
    }
}
