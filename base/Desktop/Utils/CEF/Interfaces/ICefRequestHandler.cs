namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Receives the requests of one browser and hands them to its resource handler.
    /// </summary>
    public interface ICefRequestHandler
    {
    }
}
