namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// Where an export or an import of a presentation is.
    /// </summary>
    public enum FunctionalityProgressState
    {
        None,
        Starting,
        InProgress,
        Success
    }
}
