namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// What a collaborator may do with a presentation; the names are the ones the server uses.
    /// </summary>
    public enum ContributionType
    {
        viewer,
        commenter,
        editor
    }
}
