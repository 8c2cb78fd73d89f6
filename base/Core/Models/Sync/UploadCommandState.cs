using System.Collections.Generic;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// What an upload has found and done so far.
    /// </summary>
    public class UploadCommandState
    {
        public Oid Oid { get; set; }

        /// <summary>
        /// Set when the presentation has no online copy yet, so the upload creates one.
        /// </summary>
        public bool LorvinoNotExist { get; set; }

        public DesktopPrivacyLevel PrivacyLevel { get; set; }

        public string LorvinoXml { get; set; }

        public string LorvinoXmlHash { get; set; }

        public UploadMediaEntity[] MediaEntitiesToUpload { get; set; }

        /// <summary>
        /// The uploaded media, by the local URL they replace.
        /// </summary>
        public IDictionary<string, UploadMediaEntity> UploadedMediaEntities { get; } = new Dictionary<string, UploadMediaEntity>();

        public uint UploadedLorvinoVersion { get; set; }
    }
}
