namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Decides whether an editor may close, and saves its changes first when it may not yet.
    /// </summary>
    public interface IEditorClosingHandler
    {
        /// <summary>
        /// True when the editor may close now; otherwise the save is started and the editor closed
        /// once it is done.
        /// </summary>
        bool CanClose();
    }
}
