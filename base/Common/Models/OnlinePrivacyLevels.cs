namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Who can view a presentation online: only its collaborators, anyone with the link, or anyone.
    /// </summary>
    public enum OnlinePrivacyLevels
    {
        Private,
        Hidden,
        Public
    }
}
