using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models.Sync
{
    /// <summary>
    /// What a download has fetched so far.
    /// </summary>
    public class DownloadCommandState
    {
        public LorvinoXml LorvinoXml { get; set; }

        public MediaEntity[] MediaEntities { get; set; }
    }
}
