namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// Save state the editor reports for an open presentation.
    /// </summary>
    public enum LorvinoSaveState
    {
        Saved,
        Dirty
    }
}
