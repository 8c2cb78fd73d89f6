namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// The root namespace of the program's own types.
    /// </summary>
    public interface IBaseNamespaceProvider
    {
        string BaseNamespace { get; }
    }
}
