namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Moves an editor between its states (downloading, editing, resolving a conflict ...).
    /// </summary>
    public interface IEditorStateMachine
    {
    }
}
