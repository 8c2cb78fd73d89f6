namespace JalleRio.Windows.Desktop.Interfaces
{
    /// <summary>
    /// A window of its own for a child view model (a presentation's editor, a followed presentation);
    /// implemented by windows.
    /// </summary>
    public interface ILorvinoWindow
    {
    }
}
