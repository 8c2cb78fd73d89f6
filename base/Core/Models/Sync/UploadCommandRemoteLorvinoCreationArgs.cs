using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// How an upload creates the online copy of a presentation.
    /// </summary>
    public class UploadCommandRemoteLorvinoCreationArgs
    {
        public string SchemaVersion { get; set; }

        public DesktopPrivacyLevel PrivacyLevel { get; set; }
    }
}
