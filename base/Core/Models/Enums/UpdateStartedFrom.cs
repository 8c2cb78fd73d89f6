namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// What started an update check: the daily background check or the user on the settings page.
    /// </summary>
    public enum UpdateStartedFrom
    {
        Background,
        Settings
    }
}
