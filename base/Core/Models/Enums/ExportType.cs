namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The kind of file a presentation is exported to.
    /// </summary>
    public enum ExportType
    {
        Pez,
        Portable
    }
}
