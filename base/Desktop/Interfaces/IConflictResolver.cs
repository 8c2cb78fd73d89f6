namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// Resolves a presentation that changed both here and online.
    /// </summary>
    public interface IConflictResolver
    {
    }
}
