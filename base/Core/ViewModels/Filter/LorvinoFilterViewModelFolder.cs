using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum;

namespace JalleRio.Windows.Core.ViewModels.Filter
{
    /// <summary>
    /// The synced presentations filed in one folder.
    /// </summary>
    public class LorvinoFilterViewModelFolder : LorvinoFilterViewModel
    {
        private readonly string fid;

        public LorvinoFilterViewModelFolder(LorvinoFolder folder)
            : base(folder?.Name, LorvinoFilterType.Folder, LorvinoListView.SyncedPrezis)
        {
            this.fid = folder.Fid;
        }

        public override string Fid => this.fid;

        /// <summary>
        /// A presentation just made in the folder counts, though it is not online yet.
        /// </summary>
        public override bool Matches(LorvinoDescriptor lorvinoDescriptor, UserId userId)
        {
            return lorvinoDescriptor != null && !lorvinoDescriptor.IsDeleted && lorvinoDescriptor.Fid == this.fid;
        }
    }
}
