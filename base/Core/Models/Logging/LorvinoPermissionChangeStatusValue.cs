namespace JalleRio.Windows.Core.Models.Logging
{
    /// <summary>
    /// How an invite changed a presentation's permissions, as the log records it.
    /// </summary>
    public enum LorvinoPermissionChangeStatusValue
    {
        Create,
        Delete
    }
}
