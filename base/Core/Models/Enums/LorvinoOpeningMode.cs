namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// How the editor opens a presentation.
    /// </summary>
    public enum LorvinoOpeningMode
    {
        Edit,
        Present,

        /// <summary>
        /// Present to people watching online.
        /// </summary>
        RemotePresentation,

        /// <summary>
        /// Follow someone presenting online.
        /// </summary>
        JoinRemotePresentation
    }
}
