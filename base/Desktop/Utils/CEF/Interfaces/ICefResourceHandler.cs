namespace JalleRio.Windows.Desktop.Utils.CEF.Interfaces
{
    /// <summary>
    /// Answers the requests of one browser, through its ordered loaders.
    /// </summary>
    public interface ICefResourceHandler
    {
    }
}
