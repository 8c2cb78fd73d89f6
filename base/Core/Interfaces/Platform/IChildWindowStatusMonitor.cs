namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Tells which child windows (editors, dialogs) are open.
    /// </summary>
    public interface IChildWindowStatusMonitor
    {
    }
}
