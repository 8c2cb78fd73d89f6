namespace JalleRio.Windows.Common.Services.Models.Share
{
    /// <summary>
    /// What an invited collaborator may do with a presentation.
    /// </summary>
    public class LorvinoSharePermissions
    {
        public bool CanEdit { get; set; }

        public bool CanView { get; set; }
    }
}
