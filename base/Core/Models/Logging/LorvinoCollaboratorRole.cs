namespace JalleRio.Windows.Core.Models.Logging
{
    /// <summary>
    /// A collaborator's role as the log records it.
    /// </summary>
    public enum LorvinoCollaboratorRole
    {
        editor,
        viewer
    }
}
