namespace JalleRio.Windows.Common.Logging.Models.Enums
{
    /// <summary>
    /// Features a context menu click on a presentation is logged for.
    /// </summary>
    public enum LorvinoFeatureName
    {
        AddToMyPrezis,
        MoveToDevice,
        Pez
    }
}
