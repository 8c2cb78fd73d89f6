using System;
using Caliburn.Micro;
using Newtonsoft.Json;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// Everything the app knows about one presentation besides its content: ids, title, owner,
    /// dates, versions and hashes for syncing, privacy and flags. The stored form is the JSON of the
    /// members marked with JsonProperty; dates are kept in the server's local time (Budapest).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class LorvinoDescriptor : PropertyChangedBase
    {
        private static readonly TimeZoneInfo ServerTimeZone = FindServerTimeZone();

        private Lid lid;
        private Oid oid;
        private UserId ownerId;
        private string ownerFirstName;
        private string ownerLastName;
        private string title;
        private string description;
        private string thumbnailUrl;
        private string hash;
        private string uploadedHash;
        private uint onlineVersion;
        private uint? syncedVersion;
        private DateTime createdAt;
        private DateTime lastModifiedAt;
        private DateTime? lastModifiedAtOnline;
        private DesktopPrivacyLevel privacyLevel;
        private bool copyright;
        private bool canEdit;
        private bool isOnlineOnly;
        private bool isDownloaded;
        private bool isDownloadable;
        private bool isDeleted;
        private bool isRenamed;
        private bool forceSynchronization;
        private bool isLorvinoDescriptorDownloadedFromServer;
        private bool isTemplateChooserVisible;
        private string fid;

        public LorvinoDescriptor()
        {
            LorvinoState = new LorvinoState();
        }

        /// <summary>
        /// Local id; also the name of the presentation's folder.
        /// </summary>
        [JsonProperty]
        public Lid Lid
        {
            get { return lid; }
            set { Set(ref lid, value); }
        }

        /// <summary>
        /// Online id; null until the presentation has been uploaded.
        /// </summary>
        [JsonProperty]
        public Oid Oid
        {
            get { return oid; }
            set { Set(ref oid, value); }
        }

        [JsonProperty]
        public UserId OwnerId
        {
            get { return ownerId; }
            set { Set(ref ownerId, value); }
        }

        [JsonProperty]
        public string OwnerFirstName
        {
            get { return ownerFirstName; }
            set { Set(ref ownerFirstName, value); }
        }

        [JsonProperty]
        public string OwnerLastName
        {
            get { return ownerLastName; }
            set { Set(ref ownerLastName, value); }
        }

        [JsonProperty]
        public string Title
        {
            get { return title; }
            set { Set(ref title, value); }
        }

        [JsonProperty]
        public string Description
        {
            get { return description; }
            set { Set(ref description, value); }
        }

        [JsonProperty]
        public string ThumbnailUrl
        {
            get { return thumbnailUrl; }
            set { Set(ref thumbnailUrl, value); }
        }

        /// <summary>
        /// Hash of the local content; it changes with every local save.
        /// </summary>
        [JsonProperty]
        public string Hash
        {
            get { return hash; }
            set { Set(ref hash, value); }
        }

        /// <summary>
        /// Hash of the content last uploaded; equal to Hash when there are no local edits to upload.
        /// </summary>
        [JsonProperty]
        public string UploadedHash
        {
            get { return uploadedHash; }
            set { Set(ref uploadedHash, value); }
        }

        /// <summary>
        /// Newest version the server is known to have.
        /// </summary>
        [JsonProperty]
        public uint OnlineVersion
        {
            get { return onlineVersion; }
            set { Set(ref onlineVersion, value); }
        }

        /// <summary>
        /// Version the local copy was last synced to; null when it never was.
        /// </summary>
        [JsonProperty]
        public uint? SyncedVersion
        {
            get { return syncedVersion; }
            set { Set(ref syncedVersion, value); }
        }

        [JsonProperty]
        public DateTime CreatedAt
        {
            get { return createdAt; }
            set { Set(ref createdAt, value); }
        }

        [JsonProperty]
        public DateTime LastModifiedAt
        {
            get { return lastModifiedAt; }
            set
            {
                if (Set(ref lastModifiedAt, value))
                {
                    NotifyOfPropertyChange(nameof(LastModifiedAtUtc));
                }
            }
        }

        /// <summary>
        /// Last change of the online copy as the server reported it; null when unknown.
        /// </summary>
        [JsonProperty]
        public DateTime? LastModifiedAtOnline
        {
            get { return lastModifiedAtOnline; }
            set
            {
                if (Set(ref lastModifiedAtOnline, value))
                {
                    NotifyOfPropertyChange(nameof(LastModifiedAtOnlineUtc));
                }
            }
        }

        public DateTime LastModifiedAtUtc => ServerTimeToUtc(LastModifiedAt);

        public DateTime? LastModifiedAtOnlineUtc => LastModifiedAtOnline.HasValue ? ServerTimeToUtc(LastModifiedAtOnline.Value) : (DateTime?)null;

        [JsonProperty]
        public DesktopPrivacyLevel PrivacyLevel
        {
            get { return privacyLevel; }
            set { Set(ref privacyLevel, value); }
        }

        /// <summary>
        /// Whether others may reuse the presentation.
        /// </summary>
        [JsonProperty]
        public bool Copyright
        {
            get { return copyright; }
            set { Set(ref copyright, value); }
        }

        [JsonProperty]
        public bool CanEdit
        {
            get { return canEdit; }
            set { Set(ref canEdit, value); }
        }

        /// <summary>
        /// Set for a presentation that exists online and has no local copy.
        /// </summary>
        [JsonProperty]
        public bool IsOnlineOnly
        {
            get { return isOnlineOnly; }
            set { Set(ref isOnlineOnly, value); }
        }

        [JsonProperty]
        public bool IsDownloaded
        {
            get { return isDownloaded; }
            set { Set(ref isDownloaded, value); }
        }

        [JsonProperty]
        public bool IsDownloadable
        {
            get { return isDownloadable; }
            set { Set(ref isDownloadable, value); }
        }

        [JsonProperty]
        public bool IsDeleted
        {
            get { return isDeleted; }
            set { Set(ref isDeleted, value); }
        }

        /// <summary>
        /// Set when the title changed locally and the online copy still has the old one.
        /// </summary>
        [JsonProperty]
        public bool IsRenamed
        {
            get { return isRenamed; }
            set { Set(ref isRenamed, value); }
        }

        /// <summary>
        /// Makes the next sync run for this presentation even when nothing else asks for one.
        /// </summary>
        [JsonProperty]
        public bool ForceSynchronization
        {
            get { return forceSynchronization; }
            set { Set(ref forceSynchronization, value); }
        }

        [JsonProperty]
        public bool IsLorvinoDescriptorDownloadedFromServer
        {
            get { return isLorvinoDescriptorDownloadedFromServer; }
            set { Set(ref isLorvinoDescriptorDownloadedFromServer, value); }
        }

        /// <summary>
        /// Set for a new presentation until its first save.
        /// </summary>
        [JsonProperty]
        public bool IsTemplateChooserVisible
        {
            get { return isTemplateChooserVisible; }
            set { Set(ref isTemplateChooserVisible, value); }
        }

        /// <summary>
        /// The id of the folder the presentation is filed in; null when it is in none.
        /// </summary>
        [JsonProperty]
        public string Fid
        {
            get { return fid; }
            set { Set(ref fid, value); }
        }

        public LorvinoState LorvinoState { get; }

        /// <summary>
        /// A presentation that has no online copy and is not waiting to get one: it stays on this
        /// machine and never syncs.
        /// </summary>
        public bool IsLocal()
        {
            return IsCurrentlyLocal() && !ForceSynchronization;
        }

        /// <summary>
        /// A presentation that has no online copy at the moment.
        /// </summary>
        public bool IsCurrentlyLocal()
        {
            return !Oid.IsValid();
        }

        /// <summary>
        /// A presentation without an owner is the signed-in user's own.
        /// </summary>
        public bool IsOwnedBy(UserId userId)
        {
            return !OwnerId.IsValid() || OwnerId == userId;
        }

        public void UpdateLastModifiedAtFromOnlineIfExist()
        {
            if (LastModifiedAtOnline.HasValue)
            {
                LastModifiedAt = LastModifiedAtOnline.Value;
            }
        }

        /// <summary>
        /// Turns a descriptor copied along with its folder into the descriptor of the copy: it
        /// takes the folder's id and the given title, and loses the original's online identity, so
        /// the copy is a presentation of its own.
        /// </summary>
        public void FixInvalidMakeACopyResult(Lid newLid, string newTitle)
        {
            Lid = newLid;
            Title = newTitle;
            Oid = null;
            SyncedVersion = null;
            OnlineVersion = 0;
            UploadedHash = null;
            IsLorvinoDescriptorDownloadedFromServer = false;
        }

        /// <summary>
        /// Makes a descriptor read from a portable package the current user's: new local id, the
        /// user as owner with edit rights, and the title given when the package had none. Unless
        /// told to keep them, the hash becomes the one of the imported content and the sync
        /// versions are cleared, so the content counts as not yet uploaded.
        /// </summary>
        public void UpdateImportedLorvinoDescriptor(Lid newLid, UserId newOwnerId, string newOwnerFirstName, string newOwnerLastName, string contentHash, string fallbackTitle, bool keepHashAndVersion)
        {
            Lid = newLid;
            OwnerId = newOwnerId;
            OwnerFirstName = newOwnerFirstName;
            OwnerLastName = newOwnerLastName;
            CanEdit = true;
            IsOnlineOnly = false;

            if (string.IsNullOrWhiteSpace(Title))
            {
                Title = fallbackTitle;
            }

            if (!keepHashAndVersion || string.IsNullOrEmpty(Hash))
            {
                Hash = contentHash;
            }

            if (!keepHashAndVersion)
            {
                UploadedHash = null;
                SyncedVersion = null;
                OnlineVersion = 0;
            }
        }

        private static DateTime ServerTimeToUtc(DateTime serverTime)
        {
            if (serverTime.Kind == DateTimeKind.Utc)
            {
                return serverTime;
            }

            var unspecified = DateTime.SpecifyKind(serverTime, DateTimeKind.Unspecified);
            if (ServerTimeZone.IsInvalidTime(unspecified))
            {
                // A time skipped by the switch to summer time is read with the winter offset.
                return DateTime.SpecifyKind(unspecified - ServerTimeZone.BaseUtcOffset, DateTimeKind.Utc);
            }

            return TimeZoneInfo.ConvertTimeToUtc(unspecified, ServerTimeZone);
        }

        private static TimeZoneInfo FindServerTimeZone()
        {
            foreach (var id in new[] { "Europe/Budapest", "Central European Standard Time" })
            {
                try
                {
                    return TimeZoneInfo.FindSystemTimeZoneById(id);
                }
                catch (TimeZoneNotFoundException)
                {
                }
                catch (InvalidTimeZoneException)
                {
                }
            }

            return TimeZoneInfo.CreateCustomTimeZone("Budapest", TimeSpan.FromHours(1), "Budapest", "Budapest");
        }
    }
}
