namespace JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum
{
    /// <summary>
    /// What an entry of the filter list is.
    /// </summary>
    public enum LorvinoFilterType
    {
        /// <summary>
        /// All presentations of a node.
        /// </summary>
        All,

        /// <summary>
        /// The synced presentations the signed-in user owns.
        /// </summary>
        OwnedByMe,

        /// <summary>
        /// The synced presentations others shared with the signed-in user.
        /// </summary>
        SharedWithMe,

        /// <summary>
        /// The synced presentations filed in one folder.
        /// </summary>
        Folder,

        /// <summary>
        /// The entry that makes a new folder.
        /// </summary>
        NewFolder,

        Separator
    }
}
