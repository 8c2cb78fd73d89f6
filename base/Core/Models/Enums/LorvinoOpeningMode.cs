namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// How the editor opens a presentation.
    /// </summary>
    public enum LorvinoOpeningMode
    {
        Edit,
        Present
    }
}
